/*
 * Static helpers for 2-, 3- and 4-component vector arithmetic and 4x4 matrix construction over
 * Unity's Vector and Matrix4x4 types. Vector results are computed component-wise as new values.
 * The matrix helpers build scale and axis-angle rotation matrices from identity and combine them
 * by right-multiplying the given matrix. Normalisation divides by the length, so a zero-length
 * input gives non-finite components.
 */
using System;
using UnityEngine;

// the GLKit vector and matrix functions of the original, over Unity's types
public static class VectorMathHelpers
{
	public static Vector2 Vector2Add(Vector2 a, Vector2 b)
	{
		return new Vector2(a.x + b.x, a.y + b.y);
	}

	public static Vector2 Vector2Subtract(Vector2 a, Vector2 b)
	{
		return new Vector2(a.x - b.x, a.y - b.y);
	}

	public static Vector2 Vector2DivideScalar(Vector2 v, float s)
	{
		return new Vector2(v.x / s, v.y / s);
	}

	private static float Vector2Length(Vector2 v)
	{
		return (float)Math.Sqrt(v.x * v.x + v.y * v.y);
	}

	public static Vector2 Vector2Normalize(Vector2 v)
	{
		float length = Vector2Length(v);
		return new Vector2(v.x / length, v.y / length);
	}

	public static float Vector2Distance(Vector2 a, Vector2 b)
	{
		// Distance is the length of b - a. For example, from (0,0) to (3,4) it is 5.
		return Vector2Length(Vector2Subtract(b, a));
	}

	public static float Vector3DotProduct(Vector3 a, Vector3 b)
	{
		return a.x * b.x + a.y * b.y + a.z * b.z;
	}

	public static Vector3 Vector3Normalize(Vector3 v)
	{
		float length = (float)Math.Sqrt(Vector3DotProduct(v, v));
		return new Vector3(v.x / length, v.y / length, v.z / length);
	}

	public static Vector4 Vector4Add(Vector4 a, Vector4 b)
	{
		return new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
	}

	public static Vector4 Vector4Subtract(Vector4 a, Vector4 b)
	{
		return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
	}

	public static Vector4 Vector4MultiplyScalar(Vector4 v, float s)
	{
		return new Vector4(v.x * s, v.y * s, v.z * s, v.w * s);
	}

	public static Vector4 Vector4DivideScalar(Vector4 v, float s)
	{
		return new Vector4(v.x / s, v.y / s, v.z / s, v.w / s);
	}

	public static float Vector4DotProduct(Vector4 a, Vector4 b)
	{
		return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	}

	// the cross product of the xyz parts; w is 0
	public static Vector4 Vector4CrossProduct(Vector4 a, Vector4 b)
	{
		// For example, (1,0,0) × (0,1,0) gives (0,0,1,0).
		return new Vector4(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x, 0.0f);
	}

	public static float Vector4Length(Vector4 v)
	{
		// w counts in the length, so (3,4,0,1) has length √26, not 5.
		return (float)Math.Sqrt(Vector4DotProduct(v, v));
	}

	public static Vector4 Vector4Normalize(Vector4 v)
	{
		return Vector4DivideScalar(v, Vector4Length(v));
	}

	public static float Vector4Distance(Vector4 a, Vector4 b)
	{
		return Vector4Length(Vector4Subtract(b, a));
	}

	public static Matrix4x4 Matrix4x4Multiply(Matrix4x4 lhs, Matrix4x4 rhs)
	{
		return lhs * rhs;
	}

	public static Vector4 Matrix4x4MultiplyVector4(Matrix4x4 m, Vector4 v)
	{
		return m * v;
	}

	public static Vector3 Matrix4x4MultiplyVector3WithTranslation(Matrix4x4 m, Vector3 v)
	{
		// MultiplyPoint3x4 treats v as a point, so translation is applied and the bottom row is
		// ignored.
		return m.MultiplyPoint3x4(v);
	}

	public static Matrix4x4 Matrix4x4MakeWithColumns(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
	{
		// A new Matrix4x4 starts as all zeros, and every column is then set in full.
		Matrix4x4 m = new Matrix4x4();
		m.SetColumn(0, column0);
		m.SetColumn(1, column1);
		m.SetColumn(2, column2);
		m.SetColumn(3, column3);
		return m;
	}

	public static Matrix4x4 Matrix4x4MakeScale(float sx, float sy, float sz)
	{
		Matrix4x4 m = Matrix4x4.identity;
		m[0, 0] = sx;
		m[1, 1] = sy;
		m[2, 2] = sz;
		return m;
	}

	// a rotation of radians about the axis (x, y, z)
	public static Matrix4x4 Matrix4x4MakeRotation(float radians, float x, float y, float z)
	{
		// The axis is normalised first, so any nonzero axis length gives the same rotation.
		float length = (float)Math.Sqrt(x * x + y * y + z * z);
		x /= length;
		y /= length;
		z /= length;

		float cos = (float)Math.Cos(radians);
		float cosp = 1.0f - cos;
		float sin = (float)Math.Sin(radians);

		Matrix4x4 m = Matrix4x4.identity;
		// The indexer is [row, column]. For the z axis and π/2, m[1,0] = 1 and m[0,1] = -1, so m *
		// (1,0,0) gives (0,1,0).
		m[0, 0] = cos + cosp * x * x;
		m[1, 0] = cosp * x * y + z * sin;
		m[2, 0] = cosp * x * z - y * sin;
		m[0, 1] = cosp * x * y - z * sin;
		m[1, 1] = cos + cosp * y * y;
		m[2, 1] = cosp * y * z + x * sin;
		m[0, 2] = cosp * x * z + y * sin;
		m[1, 2] = cosp * y * z - x * sin;
		m[2, 2] = cos + cosp * z * z;
		return m;
	}

	public static Matrix4x4 Matrix4x4Scale(Matrix4x4 m, float sx, float sy, float sz)
	{
		// The scale is on the right, so it acts on a vector before m does.
		return Matrix4x4Multiply(m, Matrix4x4MakeScale(sx, sy, sz));
	}

	public static Matrix4x4 Matrix4x4RotateZ(Matrix4x4 m, float radians)
	{
		// Rotates about the z axis only, applied before m in the same way.
		return Matrix4x4Multiply(m, Matrix4x4MakeRotation(radians, 0.0f, 0.0f, 1.0f));
	}
}

/*
 * Builds a room renderable from a dictionary holding packed vertex bytes and 16-bit index bytes,
 * turning them into a Unity Mesh on a new game object named Room. The shading values and the 2x2
 * rotation start at defaults and are only stored and returned here.
 */
using UnityEngine;

public class RenderableInstanceRoom : RenderableInstance
{
    private Vector3 m_lightDirection;
    private Mesh unityMesh;
	private float m_specularStrength;
	private float m_specularPower;
    private float m_causticStrength;
    private float m_normalStrength;
    private Matrix2x2 m_rotation = new Matrix2x2();

    public RenderableInstanceRoom(NSDictionary mesh) : base(MaterialType.eMaterialRoomUnexplored)
	{
        m_lightDirection = new Vector3(-0.2f, -0.2f, -1.0f);
        m_specularStrength = 1.0f;
        m_causticStrength = 0.0f;
        m_specularPower = 5.0f;
        m_normalStrength = 1.0f;

        int numVertices = mesh.objectForKey("vertcount").intValue();
        float[] vertices = new float[numVertices * 5];

        NSData nsVertices = (NSData)mesh.objectForKey("vertices");
        // When either byte buffer is null the constructor returns before building the mesh or the
        // game object, so unityMesh and unityGameObject stay unassigned.
        if (nsVertices.bytes == null)
        {
            return;
        }

        NSData nsIndices = (NSData)mesh.objectForKey("indices");
        if (nsIndices.bytes == null)
        {
            return;
        }

        unityMesh = new Mesh();

        System.Collections.Generic.List<Vector3> vList = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector2> uvList = new System.Collections.Generic.List<Vector2>();
        System.Collections.Generic.List<Vector3> nList = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector4> tList = new System.Collections.Generic.List<Vector4>();

        // Each vertex takes 20 bytes: five floats x, y, z, u, v read with BitConverter in the
        // machine's byte order. V is flipped as 1 - v, so a stored 0.25 becomes 0.75.
        for (int index = 0; index < nsVertices.bytes.Length; index = index + 20)
        {
            float x = System.BitConverter.ToSingle(nsVertices.bytes, index);
            float y = System.BitConverter.ToSingle(nsVertices.bytes, index + 4);
            float z = System.BitConverter.ToSingle(nsVertices.bytes, index + 8);
            float u = System.BitConverter.ToSingle(nsVertices.bytes, index + 12);
            float v = 1f - System.BitConverter.ToSingle(nsVertices.bytes, index + 16);

            vList.Add(new Vector3(x, y, z));
            uvList.Add(new Vector2(u, v));
            // The data carries no normals or tangents, so every vertex gets the normal (0, 0, 1)
            // and the tangent (1, 0, 0, 1).
            nList.Add(new Vector3(0, 0, 1));
            tList.Add(new Vector4(1, 0, 0, 1));
        }

        System.Collections.Generic.List<int> tris = new System.Collections.Generic.List<int>();

        // Indices are two bytes each, read as signed 16-bit values; each run of three forms one
        // triangle.
        for (int index = 0; index < nsIndices.bytes.Length; index = index + 2)
        {
            int indice = System.BitConverter.ToInt16(nsIndices.bytes, index);
            tris.Add(indice);
        }

        unityMesh.vertices = vList.ToArray();
        unityMesh.normals = nList.ToArray();
        unityMesh.tangents = tList.ToArray();
        unityMesh.uv = uvList.ToArray();
        unityMesh.triangles = tris.ToArray();

        MeshFilter mf = new GameObject().AddComponent<MeshFilter>();
        mf.name = "Room";
        mf.mesh = unityMesh;

        mf.gameObject.AddComponent<MeshRenderer>();

		// Only this flag is set here; no material is assigned to the MeshRenderer in this
		// constructor.
		materialSetupPending = true;

        unityGameObject = mf.gameObject;
        // The position comes from the fourth column of m_transform and the rotation from the same
        // matrix.
        unityGameObject.transform.localPosition = m_transform.GetColumn(3);
        unityGameObject.transform.localRotation = MathsUtils.QuaternionFromMatrix(m_transform);

        // m_rotation starts as the identity matrix until setRotationMatrix replaces it.
        m_rotation.m00 = m_rotation.m11 = 1.0f;
        m_rotation.m01 = m_rotation.m10 = 0.0f;
	}

    public override void Dispose()
    {
        base.Dispose();
    }

    public void setSpecularStrength(float strength)
    {
        m_specularStrength = strength;
    }

    public float getSpecularStrength()
    {
        return m_specularStrength;
    }

    public void setSpecularPower(float power)
    {
        m_specularPower = power;
    }

    public float getSpecularPower()
    {
        return m_specularPower;
    }

    public void setCausticStrength(float strength)
    {
        m_causticStrength = strength;
    }

    public float getCausticStrength()
    {
        return m_causticStrength;
    }

    public void setNormalStrength(float strength)
    {
        m_normalStrength = strength;
    }

    public float getNormalStrength()
    {
        return m_normalStrength;
    }

    public void setLightDirection(Vector3 lightDirection)
    {
        // Stored after passing through VectorMathHelpers.Vector3Normalize, so the getter returns
        // that result.
        m_lightDirection = VectorMathHelpers.Vector3Normalize(lightDirection);
    }

    public Vector3 getLightDirection()
    {
        return m_lightDirection;
    }

    public void setRotationMatrix(Matrix2x2 matrix)
    {
        m_rotation = matrix;
    }

    public Matrix2x2 getRoomRotationMatrix()
    {
        return m_rotation;
    }
}

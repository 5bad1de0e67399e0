/*
 * Keeps fixed arrays of 16384 vertices per sheet, plus a used flag for each. allocateVertices
 * hands out contiguous runs by first fit, and freeVertices releases them, zeroing position and
 * colour so a freed quad collapses to a transparent point. draw builds a Mesh the first time it is
 * called, with an index buffer that turns every four vertices into two triangles. On every call it
 * uploads only the streams whose dirty flags are set.
 */
using System;
using UnityEngine;

// the vertices of every effect instance drawn with one texture; instances own a run of them
public class EffectSheet
{
	/// <summary>
	/// 16384 vertices make room for 4096 quads per sheet.
	/// </summary>
	private const int kMaxVertices = 16384;

	public bool dirtyPositions;
	public bool dirtyTexcoords;
	public bool dirtyColours;

	private string m_textureName;
	private Vector3[] m_positions = new Vector3[kMaxVertices];
	private Vector2[] m_texcoords = new Vector2[kMaxVertices];
	private Color[] m_colours = new Color[kMaxVertices];
	private Vector4[] m_tangents = new Vector4[kMaxVertices];
	private bool[] m_used = new bool[kMaxVertices];
	private Mesh m_mesh;

	public EffectSheet(string textureName)
	{
		m_textureName = textureName;
		m_mesh = null;
	}

	public string getTextureName()
	{
		return m_textureName;
	}

	public Vector3[] getVertexPositions()
	{
		return m_positions;
	}

	public Vector2[] getVertexTexcoords()
	{
		return m_texcoords;
	}

	public Color[] getVertexColours()
	{
		return m_colours;
	}

	public Vector4[] getVertexTangents()
	{
		return m_tangents;
	}

	// the first free run of count vertices, or -1 when the sheet is full
	public int allocateVertices(int count)
	{
		int run = 0;
		for (int i = 0; i < kMaxVertices; ++i)
		{
			// A used slot resets the run. For example, with count 4 and only slot 2 in use, the
			// run reaches 4 at i = 6, and slots 3 to 6 are returned.
			run = m_used[i] ? 0 : run + 1;
			if (run == count)
			{
				int start = i - count + 1;
				for (int j = start; j <= i; ++j)
				{
					m_used[j] = true;
				}
				return start;
			}
		}

		return -1;
	}

	public void freeVertices(int offset, int count)
	{
		// The bound on i keeps an offset near the end from writing past the arrays.
		for (int i = offset; i < offset + count && i < kMaxVertices; ++i)
		{
			m_used[i] = false;
			m_positions[i] = Vector3.zero;
			m_colours[i] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		}

		dirtyPositions = true;
		dirtyColours = true;
	}

	// hands the changed vertex streams to the sheet's mesh
	public void draw()
	{
		if (m_mesh == null)
		{
			m_mesh = new Mesh();
			m_mesh.name = m_textureName;
			m_mesh.vertices = m_positions;
			// Each quad gets six indices: triangles (0, 1, 2) and (2, 1, 3) of its four vertices.
			int[] triangles = new int[kMaxVertices / 4 * 6];
			for (int quad = 0; quad < kMaxVertices / 4; ++quad)
			{
				triangles[quad * 6 + 0] = quad * 4 + 0;
				triangles[quad * 6 + 1] = quad * 4 + 1;
				triangles[quad * 6 + 2] = quad * 4 + 2;
				triangles[quad * 6 + 3] = quad * 4 + 2;
				triangles[quad * 6 + 4] = quad * 4 + 1;
				triangles[quad * 6 + 5] = quad * 4 + 3;
			}
			m_mesh.triangles = triangles;
			// A new mesh has no uv or colour data yet, so every stream is flagged and uploaded
			// below.
			dirtyPositions = dirtyTexcoords = dirtyColours = true;
		}

		if (dirtyPositions)
		{
			m_mesh.vertices = m_positions;
			m_mesh.tangents = m_tangents;
			dirtyPositions = false;
		}
		if (dirtyTexcoords)
		{
			m_mesh.uv = m_texcoords;
			dirtyTexcoords = false;
		}
		if (dirtyColours)
		{
			m_mesh.colors = m_colours;
			dirtyColours = false;
		}
	}
}

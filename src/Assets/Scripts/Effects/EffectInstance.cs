/*
 * Represents one placed copy of an Effect, holding its transform, its play time and a run of
 * vertices it owns on the effect's sheet. The constructor allocates that run, and Dispose frees it
 * and sets the offset to -1, so a second Dispose does nothing. update advances the time and marks
 * the instance dirty when the frame changes; writeVertices rewrites the quad only while it is
 * dirty and flags the sheet's streams for its next draw. The temporary flag and owner unit are
 * read by EffectManager when it removes finished instances.
 */
using UnityEngine;

public class EffectInstance
{
	/// <summary>
	/// Follows the effect's sheet; setEffect replaces it when it switches to an effect on another
	/// sheet.
	/// </summary>
	public EffectSheet m_sheet;

	private Effect m_effect;
	private Matrix4x4 m_transform;
	private int m_vertexOffset;
	private float m_time;
	private bool m_temporary;
	private Unit m_owner;
	private bool m_dirty;

	public EffectInstance(Effect effect, Matrix4x4 transform)
	{
		m_effect = effect;
		m_sheet = effect.getSheet();
		m_transform = transform;
		// The offset is -1 when the sheet has no free run; writeVertices then skips the instance
		// and Dispose frees nothing.
		m_vertexOffset = m_sheet.allocateVertices(effect.getVertexCount());
		m_time = 0.0f;
		m_temporary = false;
		m_owner = null;
		m_dirty = true;
	}

	public virtual void Dispose()
	{
		if (m_vertexOffset >= 0)
		{
			m_sheet.freeVertices(m_vertexOffset, m_effect.getVertexCount());
			m_vertexOffset = -1;
		}
	}

	public Effect getEffect()
	{
		return m_effect;
	}

	// switches to another effect of the same sheet, keeping the place and the vertices
	public void setEffect(Effect effect)
	{
		// Dispose must run before m_effect is replaced, because it frees using the old effect's
		// vertex count.
		if (effect.getSheet() != m_sheet || effect.getVertexCount() != m_effect.getVertexCount())
		{
			Dispose();
			m_sheet = effect.getSheet();
			m_vertexOffset = m_sheet.allocateVertices(effect.getVertexCount());
		}

		m_effect = effect;
		// Time restarts, so the new effect plays from its first frame.
		m_time = 0.0f;
		m_dirty = true;
	}

	public Matrix4x4 getTransform()
	{
		return m_transform;
	}

	public void setTransform(Matrix4x4 transform)
	{
		m_transform = transform;
		m_dirty = true;
	}

	public Vector4 getColour()
	{
		return m_effect.getColour();
	}

	public int getVertexOffset()
	{
		return m_vertexOffset;
	}

	public bool isEffectFinished()
	{
		return m_effect.isFinishedAtTime(m_time);
	}

	public bool isTemporary()
	{
		return m_temporary;
	}

	public void setTemporary(bool temporary, Unit owner)
	{
		m_temporary = temporary;
		m_owner = owner;
	}

	public Unit getOwner()
	{
		return m_owner;
	}

	public void update(float timeStep)
	{
		int frame = m_effect.getFrameAtTime(m_time);
		// Frames are compared before and after the step. For example, at 10 frames a second, time
		// 0.09 plus a step of 0.02 moves from frame 0 to frame 1 and sets m_dirty.
		m_time += timeStep;
		if (m_effect.getFrameAtTime(m_time) != frame)
		{
			m_dirty = true;
		}
	}

	// writes the quad of a four-vertex effect into the sheet; other effects are drawn by their owners
	public void writeVertices()
	{
		if (!m_dirty || m_vertexOffset < 0 || m_effect.getVertexCount() != 4)
		{
			return;
		}

		Vector2 halfSize = m_effect.getSize() * 0.5f;
		Vector4 uv = m_effect.getUVAtFrame(m_effect.getFrameAtTime(m_time));
		Vector4 colour = m_effect.getColour();
		// Corners are ordered bottom-left, bottom-right, top-left, top-right to fit the sheet's
		// triangles (0,1,2) and (2,1,3). The bottom corners take v from uv.w and the top corners
		// from uv.y.
		float[] xs = { -halfSize.x, halfSize.x, -halfSize.x, halfSize.x };
		float[] ys = { -halfSize.y, -halfSize.y, halfSize.y, halfSize.y };
		float[] us = { uv.x, uv.z, uv.x, uv.z };
		float[] vs = { uv.w, uv.w, uv.y, uv.y };

		for (int i = 0; i < 4; ++i)
		{
			m_sheet.getVertexPositions()[m_vertexOffset + i] = VectorMathHelpers.Matrix4x4MultiplyVector3WithTranslation(m_transform, new Vector3(xs[i], ys[i], 0.0f));
			m_sheet.getVertexTexcoords()[m_vertexOffset + i] = new Vector2(us[i], vs[i]);
			m_sheet.getVertexColours()[m_vertexOffset + i] = new Color(colour.x, colour.y, colour.z, colour.w);
		}

		// These flags tell the sheet's next draw to upload the changed streams to its mesh.
		m_sheet.dirtyPositions = true;
		m_sheet.dirtyTexcoords = true;
		m_sheet.dirtyColours = true;
		m_dirty = false;
	}
}

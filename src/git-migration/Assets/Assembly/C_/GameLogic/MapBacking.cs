/*
 * Draws one map-desaturation renderable, scaled 32 in x and y, into the "MapBacking" render layer
 * on each game update, and skips the frame when that layer is missing. Dispose can be called more
 * than once.
 */
using UnityEngine;

// the desaturated map drawn under the revealed regions
public class MapBacking
{
	public MapBacking()
	{
		m_backingInstance = new RenderableInstance(MaterialType.eMaterialMapDesat);
		m_backingInstance.setTransform(VectorMathHelpers.Matrix4x4MakeScale(32f, 32f, 1f));
	}

	public virtual void Dispose()
	{
		if (m_backingInstance != null)
		{
			m_backingInstance.Dispose();
			m_backingInstance = null;
		}
	}

	public void gameUpdate(float timeDelta)
	{
		RenderableLayer backingLayer = RenderableManager.it().getLayer("MapBacking");
		if (backingLayer != null)
		{
			m_backingInstance.submit(backingLayer, 0, 0);
		}
	}

	RenderableInstance m_backingInstance;
}

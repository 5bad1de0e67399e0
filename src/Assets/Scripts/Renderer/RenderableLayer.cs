/*
 * Holds one named layer: a per-frame list of entries, depth and blend modes kept per
 * RenderingMode, and a fixed draw order. Callers take entries from getFreeRenderableListEntry and
 * fill them in. renderLayer sorts the list by each entry's draw order and then renders every entry
 * in that order, and reset empties the list.
 */
using System;
using UnityEngine;
using ELROREL;

// RenderableLayer HEADER ---------------------------------------------------------------------------------

public class RenderableLayer
{
    private string m_name;
    private int mDrawOrder;
    /// <summary>
    /// Each array has one slot per RenderingMode, all filled from the constructor's arguments; the
    /// setGBuffer methods overwrite only the GBuffer slot.
    /// </summary>
    private DepthMode[] m_depthMode = new DepthMode[(int)RenderingMode.eRenderingModeLast];
    private BlendMode[] m_blendMode = new BlendMode[(int)RenderingMode.eRenderingModeLast];

    private ListHelper<RenderableListEntry> m_renderableList = new ListHelper<RenderableListEntry>();

    public RenderableLayer(string name, DepthMode depthMode, BlendMode blendMode, int drawOrder)
    {
        for (int a = 0; a < (int)RenderingMode.eRenderingModeLast; ++a)
        {
            m_depthMode[a] = depthMode;
            m_blendMode[a] = blendMode;
        }

        m_name = StringFunctions.initWithString(name);

        mDrawOrder = drawOrder;
    }

    public virtual void Dispose()
    {
    }

    public string getName()
    {
        return m_name;
    }

    public void reset()
    {
        m_renderableList.Clear();
    }

    public void clearLayer()
    {
        foreach (var a in m_renderableList)
        {
            // Entries stay in the list; this only pushes their draw order far below ordinary
            // values, so the next sort moves them to the front.
            a.setDrawOrder(-5000000);
        }
    }

    public RenderableListEntry getFreeRenderableListEntry()
    {
        // Every call allocates and appends a fresh entry, so the list keeps growing until reset is
        // called.
        RenderableListEntry entry = new RenderableListEntry();

        m_renderableList.Add(entry);

        entry.reset();

        return entry;
    }

    public void setGBufferDepthMode(DepthMode depthMode)
    {
        m_depthMode[(int)RenderingMode.eRenderingModeGBuffer] = depthMode;
    }

    public void setGBufferBlendMode(BlendMode blendMode)
    {
        m_blendMode[(int)RenderingMode.eRenderingModeGBuffer] = blendMode;
    }

    public void renderLayer(RenderingMode mode)
    {
        preRender(mode);
        render(mode);
        postRender();
    }

    private void preRender(RenderingMode mode)
    {
        m_renderableList.Sort(RenderableListEntrySort.Compare);
    }

    private void render(RenderingMode mode)
    {
        foreach (var a in m_renderableList)
        {
            a.render(mode);
        }
    }

    private void postRender()
    {
    }


    public BlendMode getBlendMode(RenderingMode mode)
    {
        return m_blendMode[(int)mode];
    }

    public int getDrawOrder()
    {
        return mDrawOrder;
    }
}

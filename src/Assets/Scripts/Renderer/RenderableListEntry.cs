/*
 * One drawable item queued on a layer: an instance, the material taken from it, a draw order used
 * for sorting, and a depth passed through to the material.
 */
using UnityEngine;
using ELROREL;
using Material = ELROREL.Material;

// RenderableListEntry HEADER -----------------------------------------------------------------------------

public class RenderableListEntry
{
    private RenderableInstance m_renderableInstance;
    private Material m_material;

    private int m_drawOrder;
    private int m_depth;

    public RenderableListEntry()
    {
        m_renderableInstance = null;
        m_drawOrder = 0;
        m_depth = 0;
    }

    public void setup(RenderableInstance instance, int drawOrder, int depth)
    {
        m_renderableInstance = instance;
        // The material is read only here, so if the instance's material is replaced later, this
        // entry keeps the old one until setup runs again.
        m_material = m_renderableInstance.getMaterial();
        m_drawOrder = drawOrder;
        m_depth = depth;
    }

    public void reset()
    {
        m_renderableInstance = null;
        m_material = null;
        m_drawOrder = 0;
        m_depth = 0;
    }

    public void setDrawOrder(int order)
    {
        m_drawOrder = order;
    }

    public int getDrawOrder()
    {
        return m_drawOrder;
    }

    public void render(RenderingMode mode)
    {
        // render if it's allowed ...
        if (m_renderableInstance.getDrawInMode(mode))
        {
            // Default mode calls render and GBuffer mode calls renderGBuffer; any other mode draws
            // nothing. Call this only after setup, because reset leaves the instance null.
            if (mode == RenderingMode.eRenderingModeDefault)
            {
                m_material.render(m_renderableInstance, m_depth);
            }
            else if (mode == RenderingMode.eRenderingModeGBuffer)
            {
                m_material.renderGBuffer(m_renderableInstance, m_depth);
            }
        }
    }
};

/*
 * Named, ordered list of layers. render draws each layer in the order it was added, and a layer
 * added twice is drawn twice.
 */
using UnityEngine;
using ELROREL;

// RenderableLayerSet HEADER ------------------------------------------------------------------------------

public class RenderableLayerSet
{
    private string m_name;

    private ListHelper<RenderableLayer> m_layerList = new ListHelper<RenderableLayer>();

    // Constructors -------------------------------------------------------------------------------------------

    public RenderableLayerSet(string name)
    {
        m_name = StringFunctions.initWithString(name);
    }

    public string getName()
    {
        return m_name;
    }

    // Add a pre-created layer ...

    public void addRenderableLayer(RenderableLayer layer)
    {
        m_layerList.Add(layer);
    }

    // Add a layer by lookup ...

    public void addRenderableLayer(string layerName)
    {
        // Needs the RenderableManager singleton. A name with no matching layer is ignored without
        // error.
        RenderableLayer layer = RenderableManager.it().getLayer(layerName);

        if (layer == null)
            return;

        addRenderableLayer(layer);
    }

    // Render all layers in set to render mode ...

    public void render(RenderingMode mode)
    {
        foreach (var a in m_layerList)
        {
            // Each layer sorts and renders its own entries for the given mode.
            a.renderLayer(mode);
        }
    }
};

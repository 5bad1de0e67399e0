/*
 * Reference-counted singleton that owns the renderer's named layers and layer sets, a material
 * table indexed by MaterialType, and frame and render buffer ID tables indexed by their enums.
 * initialiseRenderer takes a QuadRenderer reference, creates the materials, loads layers and then
 * layer sets from one XML file through the helper, and caches the set named drawall.
 * destroyRenderer drops all of these and releases the QuadRenderer reference. Drawing runs from a
 * set to its layers and then to each layer's entries.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using ELROREL;
using Material = ELROREL.Material;

// RenderableManager HEADER -------------------------------------------------------------------------------

public class RenderableManager
{
    public static int s_refCount;

    /// <summary>
    /// Filled by initialiseRenderer from the set named drawall. The parameterless render(mode)
    /// calls into it, so it is null until then or if the file defines no drawall set.
    /// </summary>
    private RenderableLayerSet m_defaultDrawAllSet;

    // SAVED FRAME BUFFERS
    private uint[] m_frameBuffers = Arrays.InitializeWithDefaultInstances<uint>((int)FrameBuffer.eFrameLast);

    // RENDER BUFFERS
    private uint[] m_renderBuffers = Arrays.InitializeWithDefaultInstances<uint>((int)RenderBuffer.eRenderLast);

    private RenderableLayerMap m_renderableLayerMap = new RenderableLayerMap();
    private RenderableLayerSetMap m_renderableLayerSetMap = new RenderableLayerSetMap();

    private Material[] m_materials = new Material[(int)MaterialType.eMaterialTypeLast];

    /// <summary>
    /// Zeroes both buffer ID tables, so every buffer reads 0 until setFrameBuffer or
    /// setRenderBuffer stores an ID.
    /// </summary>
    public RenderableManager()
    {
        m_defaultDrawAllSet = null;
		
		int a;
		for (a = 0; a < (int)RenderBuffer.eRenderLast; ++a)
		{
			m_renderBuffers[a] = 0;
		}
		
		for (a = 0; a < (int)FrameBuffer.eFrameLast; ++a)
		{
			m_frameBuffers[a] = 0;
		}
	}

    // STATIC Singleton Methods.

    // m_singleton ...

    private static RenderableManager s_singleton = null;

    public static RenderableManager initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new RenderableManager();
        }

        s_singleton.addReference();

        return s_singleton;
    }

    /// <summary>
    /// Example: two initialise calls leave the count at 2. The first destroy drops it to 1 and
    /// keeps the instance; the second drops it to 0, disposes it and clears s_singleton.
    /// s_singleton must be non-null on entry.
    /// </summary>
    public static new void destroy(int forced = 0)
    {
        s_singleton.removeReference();

        if (s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            if (s_singleton != null)
                s_singleton.Dispose();
            s_singleton = null;
        }
    }

    public static RenderableManager it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return s_singleton != null;
    }

    // Instanced Reference Counting ...

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }

    /// <summary>
    /// Layers must load before layer sets, because the set loader finds each entry through getLayer
    /// and skips names that don't exist yet. width and height are passed only to the buffer loader.
    /// </summary>
    public void initialiseRenderer(string filename, float width, float height)
    {
        QuadRenderer.initialise();

        createMaterials();

        GlobalMembersRendererHelper.loadLayersFromFile(filename);
        GlobalMembersRendererHelper.loadLayerSetsFromFile(filename);

        m_defaultDrawAllSet = getLayerSet("drawall");
        GlobalMembersRendererHelper.loadBuffersFromFile(filename, width, height);
    }


    /// <summary>
    /// Removing the default set first takes it out of the set map; the buffers, remaining sets,
    /// layers and materials follow, and QuadRenderer.destroy releases the reference taken in
    /// initialiseRenderer.
    /// </summary>
    public void destroyRenderer()
    {
        destroyLayerSet(m_defaultDrawAllSet);

        destroyBuffers();

        destroyAllLayerSets();
        destroyAllLayers();
        destroyMaterials();

        QuadRenderer.destroy();
    }


    public void render(RenderableLayerSet set, RenderingMode mode = RenderingMode.eRenderingModeDefault)
    {
        set.render(mode);
    }

    /// <summary>
    /// A name with no matching set draws nothing and does not throw.
    /// </summary>
    public void render(string setName, RenderingMode mode = RenderingMode.eRenderingModeDefault)
    {
        RenderableLayerSet set = getLayerSet(setName);
        if (set != null)
        {
            render(set, mode);
        }
    }

    // Shortcut to render the default set ...
    public void render(RenderingMode mode = RenderingMode.eRenderingModeDefault)
    {
        m_defaultDrawAllSet.render(mode);
    }

    /// <summary>
    /// Entries stay in each layer's list; clearLayer only lowers their draw order, and
    /// RenderableLayer.reset is what empties a list.
    /// </summary>
    public void clearSceneGraph()
    {
        foreach (var layer in m_renderableLayerMap.Values)
        {
            layer.clearLayer();
        }
    }

    // Materials ...
    public Material getMaterial(MaterialType materialType)
    {
        return m_materials[(int)materialType];
    }

    public RenderableLayer getLayer(string name)
    {
        if (m_renderableLayerMap.ContainsKey(name) == false)
        {
            return null;
        }

        return m_renderableLayerMap[name];
    }

    /// <summary>
    /// If the name already exists, the existing layer is returned unchanged and the new depth,
    /// blend and draw order are ignored.
    /// </summary>
    public RenderableLayer createLayer(string name, DepthMode depthMode, BlendMode blendMode, int drawOrder)
    {
        if (m_renderableLayerMap.ContainsKey(name))
        {
            return m_renderableLayerMap[name];
        }

        RenderableLayer layer = new RenderableLayer(name, depthMode, blendMode, drawOrder);

        m_renderableLayerMap[name] = layer;

        return layer;
    }

    public void destroyLayer(RenderableLayer layer)
    {
        if (layer != null)
        {
            destroyLayer(layer.getName());
        }
    }

    /// <summary>
    /// Only removes the name from the map. A set that already added this layer keeps its reference
    /// and still draws it.
    /// </summary>
    public void destroyLayer(string name)
    {
        if (m_renderableLayerMap.ContainsKey(name))
        {
            m_renderableLayerMap.Remove(name);
        }
    }

    public RenderableLayerSet getLayerSet(string name)
    {
        if (m_renderableLayerSetMap.ContainsKey(name) == false)
        {
            return null;
        }

        return m_renderableLayerSetMap[name];
    }

    /// <summary>
    /// Unlike createLayer, an existing name yields null rather than the existing set, so callers
    /// must check the result.
    /// </summary>
    public RenderableLayerSet createLayerSet(string name)
    {
        RenderableLayerSet set = getLayerSet(name);

        // Already exists ...
        if (set != null)
            return null;

        set = new RenderableLayerSet(name);

        m_renderableLayerSetMap[name] = set;

        return set;
    }

    public void destroyLayerSet(RenderableLayerSet set)
    {
        if (set != null)
        {
            m_renderableLayerSetMap.Remove(set.getName());
        }
    }

    public void destroyLayerSet(string name)
    {
        if (m_renderableLayerSetMap.ContainsKey(name))
        {
            destroyLayerSet(m_renderableLayerSetMap[name]);
        }
    }

    /// <summary>
    /// The ID is stored as given. The buffer value must be below eFrameLast to index the table, and
    /// setRenderBuffer likewise needs a value below eRenderLast.
    /// </summary>
    public void setFrameBuffer(FrameBuffer buffer, uint ID)
    {
        m_frameBuffers[(int)buffer] = ID;
    }

    public void setRenderBuffer(RenderBuffer buffer, uint ID)
    {
        m_renderBuffers[(int)buffer] = ID;
    }

    public uint getFrameBuffer(FrameBuffer buffer)
    {
        return m_frameBuffers[(int)buffer];
    }

    public uint getRenderBuffer(RenderBuffer buffer)
    {
        return m_renderBuffers[(int)buffer];
    }

    /// <summary>
    /// The method only asks the AssetManager singleton to run its low-memory handling; layers, sets
    /// and materials are released by destroyRenderer.
    /// </summary>
    public virtual void Dispose()
    {
        AssetManager.it().onReceivedLowMemoryWarning();
    }

    // PRIVATE Methods.


    // INTERNAL Methods.

    private void createMaterials()
    {
        // Default Materials
        this.m_materials[(int)MaterialType.eMaterialDefault] = new Material("default", "default", null, true);
        // Each of these slots gets its own Material instance, built from the same arguments.
        this.m_materials[(int)MaterialType.eMaterialNormal] = new Material("default", "default", null, true);
        this.m_materials[(int)MaterialType.eMaterialMesh] = new Material("default", "default", null, true);
        this.m_materials[(int)MaterialType.eMaterialMeshSkinned] = new Material("default", "default", null, true);


        this.m_materials[(int)MaterialType.eMaterialRoom] = new MaterialRoom();
        this.m_materials[(int)MaterialType.eMaterialRoomUnexplored] = new MaterialRoomUnexplored();
        // eMaterialRoomTest and eMaterialWater stay null, so getMaterial returns null for them.
        this.m_materials[(int)MaterialType.eMaterialRoomTest] = null;
        this.m_materials[(int)MaterialType.eMaterialPointLight] = new Material("default", "default", null, true);
        this.m_materials[(int)MaterialType.eMaterialShadow] = new MaterialShadow();
        this.m_materials[(int)MaterialType.eMaterialWater] = null;
        this.m_materials[(int)MaterialType.eMaterialLava] = new MaterialLava();
        this.m_materials[(int)MaterialType.eMaterialLavaUnexplored] = new MaterialLavaUnexplored();
        
        this.m_materials[(int)MaterialType.eMaterialEffect] = new MaterialEffect();
        this.m_materials[(int)MaterialType.eMaterialEffectLight] = new MaterialEffectLight("effect_light");
        this.m_materials[(int)MaterialType.eMaterialMapDesat] = new MaterialMap();
        this.m_materials[(int)MaterialType.eMaterialMapPaint] = new MaterialMapPaint();
    }

    private void destroyMaterials()
    {
        // Disposes every non-null slot and then nulls it, so a second call finds nothing to
        // dispose.
        for (int a = 0; a < (int)MaterialType.eMaterialTypeLast; ++a)
        {
            if (m_materials[a] != null)
            {
                if (m_materials[a] != null)
                    m_materials[a].Dispose();
                m_materials[a] = null;
            }
        }
    }

    private void destroyAllLayers()
    {
        m_renderableLayerMap.Clear();
    }

    private void destroyAllLayerSets()
    {
        m_renderableLayerSetMap.Clear();
    }

    private void destroyBuffers()
    {
        
    }
};

/*
 * Builds each mesh asset's skeleton node list from static tables shared by all instances, and
 * requests the reference mesh prefab from AssetManager. The tables are filled from per-family XML
 * mesh specs. For a "_base" name the constructor loads the family spec once through loadMeshSpec,
 * which records animation mappings and splits the reference mesh's nodes between kit parts and a
 * base list; without a spec it reads the nodes straight from the reference file. Names remapped to
 * another family's base get that base list plus their own nodes. Textures, colour shift and
 * specular strength are plain per-instance state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;
	
public class MeshAsset : Asset
{
    /// <summary>
    /// Parsed spec per family name; a null value marks a family with no spec file, so the
    /// constructor does not try loading it again.
    /// </summary>
    public static Dictionary<String, NSDictionary> meshSpecs = new Dictionary<string, NSDictionary>();
    /// <summary>
    /// Normalised reference mesh name to the spec name that declared it.
    /// </summary>
    public static Dictionary<String, String> refMeshToMeshSpecLookup = new Dictionary<String, String>();
    /// <summary>
    /// Node name lists keyed by kit part name or by "&lt;family&gt;_base"; the base entry holds the
    /// nodes no kit part claimed.
    /// </summary>
    private static Dictionary<String, List<String>> kitPartNodes = new Dictionary<string, List<String>>();
    /// <summary>
    /// Asset or kit part name to the reference mesh file passed to getOrLoadMesh.
    /// </summary>
    private static Dictionary<string, string> referenceMeshes = new Dictionary<string, string>();
    public static Dictionary<string, string> animationToRefMeshLookup = new Dictionary<string, string>();
    /// <summary>
    /// Animation name to clip name: the spec's input value when given, otherwise the animation's
    /// own name.
    /// </summary>
    public static Dictionary<string, string> animationClipName = new Dictionary<string, string>();

    public GameObject unityMeshPrefab;
    public List<String> mNodeNames;

	private String m_name;
	private MeshStream m_meshStream;
    private MeshSkeleton m_meshSkeleton;
    /// <summary>
    /// Four texture slots; addTextureToList and getTexture accept indexes 0 to 3 only.
    /// </summary>
    private TextureHandle[] m_textureList = Arrays.InitializeWithDefaultInstances<TextureHandle>(4);
    private Vector4 m_colourShift;
	private float m_specularStrength;

	public MeshAsset( AssetInit init)
		: base(init)
	{
        // A colour shift of (1,1,1,0) and zero specular strength are the defaults until set.
        m_colourShift = new Vector4(1f, 1f, 1f, 0f);
		m_specularStrength = 0f;

		m_name = init.getFilename().initWithString();

        String refMeshName = m_name;
        // Exception: the big orc mesh uses the savage orc reference mesh
        if (m_name == "so_bigun_base")
        {
            refMeshName = "savage_orc_base";
        }

        // Exception: Trollslayer hair is actually a standalone mesh
        if (m_name == "dwts_hair_01")
            refMeshName = "dwarf_trollslayer_base";

        // Only "_base" names not yet registered start a load; for example "savage_orc_base" strips
        // the suffix to the spec name "savage_orc".
        if (!kitPartNodes.ContainsKey(m_name) && refMeshName.EndsWith("_base", StringComparison.OrdinalIgnoreCase))
        {
            String refFile = refMeshName.Substring(0, refMeshName.LastIndexOf("_base", StringComparison.OrdinalIgnoreCase));
            // loadMeshSpec fills the tables on success; if it fails, the null entry stops later
            // retries and the nodes are read straight from the reference file instead.
            if (!meshSpecs.ContainsKey(refFile) && !loadMeshSpec(refFile))
            {
                meshSpecs[refFile] = null;
                referenceMeshes[m_name] = refFile;
                // extract nodes from the reference file
                List<String> nodes = new List<string>();
                // getMeshNodesForFile returns a flat list of pairs; only the second entry of each
                // pair is kept as a node name.
                Boolean buildNode = false;
                String meshName = null;
                foreach (String data in AssetManager.it().getMeshNodesForFile(refFile))
                {
                    if (buildNode)
                    {
                        nodes.Add(data);
                        buildNode = false;
                    }
                    else
                    {
                        meshName = data;
                        buildNode = true;
                    }
                }
                kitPartNodes[refMeshName] = nodes;
            }
        }

        // refMeshName must already be registered, either by loadMeshSpec or by the fallback above,
        // or this lookup throws.
        mNodeNames = kitPartNodes[refMeshName];
		// Only for the remapped names above: the reference base list is copied before this mesh's
		// own nodes are appended, so the shared static entry is not changed.
		if (m_name != refMeshName && kitPartNodes.ContainsKey(m_name) && kitPartNodes[m_name] != null)
        {
            // remove any nodes that would be duplicated
            mNodeNames = new List<string>(mNodeNames);
            mNodeNames.AddRange(kitPartNodes[m_name]);
            foreach (String node in kitPartNodes[m_name])
            {
                // Example: a node "sobig_arm" removes "so_arm 1" from the merged list.
                if (node.StartsWith("sobig_"))
                {
                    // big orc nodes replace their savage orc equivalents in the skeleton
                    mNodeNames.Remove(node.Replace("sobig_", "so_") + " 1");
                }
            }
        }

        // One skeleton node per name, in list order.
        m_meshSkeleton = new MeshSkeleton();

        foreach (String nodeName in mNodeNames)
        {
            m_meshSkeleton.addNode(nodeName);
        }

        // referenceMeshes must hold m_name; unityMeshPrefab stays null until AssetManager invokes
        // the callback.
        AssetManager.it().getOrLoadMesh(referenceMeshes[m_name],
            delegate(GameObject meshPrefab)
        {
            unityMeshPrefab = meshPrefab;
        }
        );
    }

    public override void Dispose()
    {
        unityMeshPrefab = null;
        m_name.release();
        if (m_meshStream != null)
        {
            m_meshStream.Dispose();
        }

        if (m_meshSkeleton != null)
        {
            m_meshSkeleton.Dispose();
        }

        base.Dispose();
    }

    /// <summary>
    /// Lowercases and splits on underscores. Names starting with 1h or 2h return unchanged;
    /// otherwise at least two parts are expected. Example: "orc_1h_sword" gives "orc_1h",
    /// "goblin_boss_a" gives "goblin_boss", "ne_x_01" gives "nec".
    /// </summary>
    public static String getCoreMeshName(String name)
    {
        var splitName = name.ToLower().Split("_".ToCharArray());

        if (splitName[0] == "1h" || splitName[0] == "2h")
        {
            return name;
        }

        if (splitName[0] == "ne")
        {
            splitName[0] = "nec";
        }

        if (splitName[1] == "1h" || splitName[1] == "2h" || splitName[1] == "bow" || splitName[1].EndsWith("boss") || splitName[1] == "warlord")
        {
            return splitName[0] + "_" + splitName[1];
        }

        return splitName[0];
    }

    /// <summary>
    /// Tries the core name, then the same name with 1h and 2h swapped, and finally the name with
    /// both stripped. Example: if "orc_1h" and "orc_2h" are both unknown, the result is "orc",
    /// returned whether known or not.
    /// </summary>
    public static String getRefMeshName(String originalRefMeshName)
    {
        String refMeshName = MeshAsset.getCoreMeshName(originalRefMeshName);

        if (AssetManager.it().meshNodeNames.ContainsKey(refMeshName))
        {
            return refMeshName;
        }

        if (refMeshName.EndsWith("_1h"))
        {
            refMeshName = refMeshName.Replace("_1h", "_2h");
        }
        else if (refMeshName.EndsWith("_2h"))
        {
            refMeshName = refMeshName.Replace("_2h", "_1h");
        }

        if (AssetManager.it().meshNodeNames.ContainsKey(refMeshName))
        {
            return refMeshName;
        }

        refMeshName = refMeshName.Replace("_1h", String.Empty).Replace("_2h", String.Empty);

        return refMeshName;
    }

    /// <summary>
    /// Reads MeshSpecs/&lt;lowercase name&gt;.xml from the cached file path; returns false without
    /// touching any table when the file is absent.
    /// </summary>
    public static bool loadMeshSpec(string name)
    {
        String filename = AssetManager.GetCachedFilePath("MeshSpecs/" + name.ToLower() + ".xml");

        if (File.Exists(filename))
        {
            meshSpecs[name] = NSDictionary.dictionaryWithContentsOfFile(filename);
            String refMeshName = meshSpecs[name].objectForKey("referenceMesh").stringValue();
            // The spec's referenceMesh is normalised so that lookups share one key per mesh
            // family.
            refMeshName = getRefMeshName(refMeshName);

            refMeshToMeshSpecLookup[refMeshName] = name;

            if (meshSpecs[name].ContainsKey("animations"))
            {
                foreach (NSDictionary animation in ((NSArray)(meshSpecs[name].objectForKey("animations"))))
                {
                    if (animation.ContainsKey("name"))
                    {
                        animationToRefMeshLookup[(String)animation["name"]] = refMeshName;

                        if (animation.ContainsKey("input"))
                        {
                            animationClipName[(String)animation["name"]] = (String)animation["input"];
                        }
                        else
                        {
                            animationClipName[(String)animation["name"]] = (String)animation["name"];
                        }
                    }
                }
            }

            // extract nodes from the reference file
            NSArray nodes;
            // Nodes come from the normalised name when AssetManager knows it, otherwise from the
            // raw referenceMesh value.
            if (AssetManager.it().meshNodeNames.ContainsKey(refMeshName))
            {
                nodes = AssetManager.it().getMeshNodesForFile(refMeshName);
            }
            else
            {
                nodes = AssetManager.it().getMeshNodesForFile(meshSpecs[name].objectForKey("referenceMesh").stringValue());
            }

            Boolean buildNode = false;
            String meshName = String.Empty;
            // Maps the first entry of each node pair to the second.
            Dictionary<String, String> nodeLookup = new Dictionary<String, String>();
            foreach (String data in nodes)
            {
                if (buildNode)
                {
                    nodeLookup[meshName] = data;
                    buildNode = false;
                }
                else
                {
                    meshName = data;
                    buildNode = true;
                }
            }

            List<String> claimedNodes = new List<string>();

            // parse kitsets
            String kitSetName;
            String kitNodeName;
            NSArray kItSets = (NSArray)meshSpecs[name].objectForKey("kitSets").pointerValue();
            if (kItSets != null)
            {
                foreach (NSDictionary kitSet in kItSets)
                {
                    kitSetName = (String)kitSet.objectForKey("name");
                    foreach (NSDictionary kitPart in ((NSArray)kitSet.objectForKey("kit_part_array").pointerValue()))
                    {
                        kitNodeName = kitPart.objectForKey("kit_part_name").stringValue();
                        List<String> nodeStream = new List<string>();
                        // Every listed node is claimed, even one missing from nodeLookup, so it is
                        // kept out of the base list but adds nothing to the part.
                        foreach (String nodeName in (NSArray)kitPart.objectForKey("kit_part_nodes").pointerValue())
                        {
                            if (nodeLookup.ContainsKey(nodeName))
                            {
                                nodeStream.Add(nodeLookup[nodeName]);
                            }

                            claimedNodes.Add(nodeName);
                        }

                        kitPartNodes[kitNodeName] = nodeStream;
                        referenceMeshes[kitNodeName] = refMeshName;
                    }
                }
            }

            // this is also a valid node name
            referenceMeshes[name + "_base"] = refMeshName;

            // The base list is every unclaimed node's value, in the dictionary's enumeration
            // order.
            List<String> nodeStreamList = new List<String>();
            foreach (KeyValuePair<string, string> generalNode in nodeLookup)
            {
                if (!claimedNodes.Contains(generalNode.Key))
                {
                    nodeStreamList.Add(generalNode.Value);
                }
            }

            kitPartNodes[name + "_base"] = nodeStreamList;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Null when this mesh's name was never registered in referenceMeshes.
    /// </summary>
    public String getRefMeshName()
    {
        if (!referenceMeshes.ContainsKey(m_name))
        {
            return null;
        }

        return referenceMeshes[m_name];
    }

	public String getMeshName()
	{
		return m_name;
	}
	
	public MeshStream getMeshStream()
	{
		return m_meshStream;
	}
	
    public MeshSkeleton getMeshSkeleton()
    {
        return m_meshSkeleton;
    }
	
	public void addTextureToList(int i, TextureHandle handle)
	{
		m_textureList[i] = handle;
	}
	
	public TextureHandle getTexture(int i)
	{
		return m_textureList[i];
	}
    
    public void setColourShift(Vector4 colourShift)
    {
        m_colourShift = colourShift;
    }

    public Vector4 getColourShift()
    {
        return m_colourShift;
    }
		
	public void setSpecularStrength(float specularStrength)
	{
		m_specularStrength = specularStrength;
	}
	
	public float getSpecularStrength()
	{
		return m_specularStrength;
	}
}

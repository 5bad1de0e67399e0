/*
 * Wraps a mesh asset as a renderable. It holds per-instance shading values, builds a Unity object
 * hierarchy from the asset's prefab when it is first needed, and drives that hierarchy's Animation
 * components. Work is lazy: setAnimation and requestTextureChange only record requests while no
 * Unity object exists, and submit builds the hierarchy, plays any deferred clip, swaps requested
 * textures and then calls the base submit. The hierarchy is a root, then a child named
 * RotateToZUp, then the prefab instance, and submit changes the RotateToZUp rotation depending on
 * whether the root has a parent. Prefabs whose names start with wp_2h get a second Animation
 * component that plays every clip except the idle one.
 */
using UnityEngine;

public class RenderableInstanceMesh : RenderableInstance
{
    private Vector3 m_lightDirection;
	private Vector4 m_colourShift;
	private Vector4 m_dynamicLightPosition;
	private Vector4 m_dynamicLightColour;
    /// <summary>
    /// Set by requestTextureChange and cleared by submit once the mesh instance exists; the three
    /// names below are the requested diffuse, normal and specular texture names.
    /// </summary>
    private bool textureChangeRequested = false;
    private string textureNameRequested = null;
    private string normalTextureNameRequested = null;
    private string specularTextureNameRequested = null;
    /// <summary>
    /// True while RotateToZUp holds the unparented (90, 180, 0) rotation; submit uses it to rewrite
    /// the rotation only when the root's parent state changes.
    /// </summary>
    private bool flipDone = false;
    private float m_specularStrength;
	private float m_specularPower;
    private float m_causticStrength;
    private float m_normalStrength;
    private float m_fresnelPower;
    private float m_dynamicLightStrength;
	/// <summary>
	/// Handle to the current mesh asset; setMesh replaces it only when the given handle resolves to
	/// a MeshAsset.
	/// </summary>
	private AssetHandle m_mesh = new AssetHandle();
    /// <summary>
    /// Clip requested by setAnimation before the Unity instance existed; submit plays it and then
    /// clears it.
    /// </summary>
    private AnimationAsset deferredSetAnimation = null;

    /// <summary>
    /// Prefab instance created by createUnityMeshInstance; it stays null until the hierarchy is
    /// built, and animation and texture work wait on it.
    /// </summary>
    public GameObject unityMeshInstanceObject = null;
    /// <summary>
    /// Extra Animation component on the wp_base child, present only for prefabs whose names start
    /// with wp_2h and null otherwise.
    /// </summary>
    public Animation unityAlternateAnimationObject = null;

    public RenderableInstanceMesh(MaterialType material, AssetHandle meshAssetHandle = null) : base(material)
	{
        // These defaults hold when no mesh is given or setMesh rejects the handle; a successful
        // setMesh then overwrites the colour shift and specular strength from the asset.
        m_specularStrength = 0.0f;
        m_causticStrength = 0.0f;
        m_specularPower = 5.0f;
        m_normalStrength = 1.0f;
        m_fresnelPower = 1.0f;
        m_lightDirection = new Vector3(0.0f, 0.0f, -1.0f);
		m_dynamicLightPosition = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
		m_dynamicLightStrength = 0.0f;
		m_dynamicLightColour = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		
		m_colourShift = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);

        drawOrderShift = false;
        // Only the two mesh material types load a mesh here; any other material type, or a null
        // handle, leaves the default empty handle in place.
        if (material != MaterialType.eMaterialMesh && material != MaterialType.eMaterialMeshSkinned)
            return;
        if (meshAssetHandle == null)
            return;
        setMesh(meshAssetHandle);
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

    public void setFresnelPower(float power)
    {
        m_fresnelPower = power;
    }

    public float getFresnelPower()
    {
        return m_fresnelPower;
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
        // that result rather than the caller's vector.
        m_lightDirection = VectorMathHelpers.Vector3Normalize(lightDirection);
    }

    public Vector3 getLightDirection()
    {
        return m_lightDirection;
    }

	public void setDynamicLightPosition(Vector4 lightPosition)
	{
		m_dynamicLightPosition = lightPosition;
	}
	
	public Vector4 getDynamicLightPosition()
	{
		return m_dynamicLightPosition;
	}

	public void setDynamicLightStrength(float strength)
	{
		m_dynamicLightStrength = strength;
	}
	
	public float getDynamicLightStrength()
	{
		return m_dynamicLightStrength;
	}

	public void setDynamicLightColour(Vector4 colour)
	{
		m_dynamicLightColour = colour;
	}
	
	public Vector4 getDynamicLightColour()
	{
		return m_dynamicLightColour;
	}

    public void setColourShift(Vector4 colour)
    {
        m_colourShift = colour;
    }

    public Vector4 getColourShift()
    {
        return m_colourShift;
    }

    /// <summary>
    /// Returns without change when the handle is invalid or does not hold a MeshAsset, so a failed
    /// load keeps the previous mesh, textures and shading values.
    /// </summary>
    public void setMesh(AssetHandle meshAssetHandle)
    {
        if (!meshAssetHandle.isValid())
            return;
        MeshAsset mesh = meshAssetHandle.getAsset<MeshAsset>();
        if (mesh == null)
            return;
        // Keeps a new handle wrapping the asset rather than the caller's handle, then copies
        // texture slots 0 to 3, the colour shift and the specular strength from the asset,
        // replacing any values set earlier through the setters.
        m_mesh = new AssetHandle(mesh);
        m_textures[0] = mesh.getTexture(0);
        m_textures[1] = mesh.getTexture(1);
        m_textures[2] = mesh.getTexture(2);
        m_textures[3] = mesh.getTexture(3);
        m_colourShift = mesh.getColourShift();
        m_specularStrength = mesh.getSpecularStrength();
    }

    public AssetHandle getMeshHandle()
    {
        return m_mesh;
    }

    /// <summary>
    /// Reads the stream from the current mesh asset; subclasses override this to supply a stream of
    /// their own.
    /// </summary>
    public virtual MeshStream getMeshStream()
    {
        MeshAsset meshAsset = m_mesh.getAsset<MeshAsset>();
        MeshStream meshStream = meshAsset.getMeshStream();
        return meshStream;
    }

    public virtual MeshSkeleton getMeshSkeleton()
    {
        MeshAsset meshAsset = m_mesh.getAsset<MeshAsset>();
        MeshSkeleton meshSkeleton = meshAsset.getMeshSkeleton();
        return meshSkeleton;
    }

    /// <summary>
    /// -1 marks that no speed has been applied yet, so the first call with any other speed reaches
    /// the Animation components.
    /// </summary>
    private float previousSpeed = -1.0f;
    public void setAnimationSpeed(float speed)
    {
        // Repeated calls with the same speed are skipped. Calls made before the instance exists
        // are dropped and not remembered, so the speed has to be set again once the hierarchy is
        // built.
        if (unityMeshInstanceObject != null && speed != previousSpeed)
        {
            if (unityMeshInstanceObject.animation != null)
            {
                // The speed is written to every clip state on both components, so it holds
                // whichever component ends up playing.
                foreach (AnimationState state in unityMeshInstanceObject.animation)
                {
                    state.speed = speed;
                }
            }
            if (unityAlternateAnimationObject != null)
            {
                foreach (AnimationState state in unityAlternateAnimationObject)
                {
                    state.speed = speed;
                }
            }
            previousSpeed = speed;
        }
    }

    /// <summary>
    /// Routes a clip to the root or the alternate Animation component and plays it, or stores it
    /// for submit when the instance does not exist yet.
    /// </summary>
    public void setAnimation(AssetHandle animation, bool rewindIfSame)
    {
        if (animation == null)
        {
            Debug.LogError("null animation");
            return;
        }

        // Without an instance the clip is only stored and submit plays it later; the rewind flag
        // has no effect on that deferred play.
        if (unityMeshInstanceObject == null)
        {
            deferredSetAnimation = (AnimationAsset)animation.Dereference();
            return;
        }
        
        // The root component is rewound here only when there is no alternate component; otherwise
        // each branch below rewinds the component it uses.
        if (rewindIfSame && unityAlternateAnimationObject == null)
            unityMeshInstanceObject.animation.Rewind();

        // A handle whose asset or Unity clip is missing logs the filename and also cancels any
        // pending deferred clip.
        if (animation.Dereference() == null || ((AnimationAsset)animation.Dereference()).unityClip == null )
        {
            Debug.LogError("Missing animation " + animation.getAssetInit().getFilename());
            deferredSetAnimation = null;
            return;
        }

        string clipname = ((AnimationAsset)animation.Dereference()).unityClip.name;

        // The wp_2h_idle clip, compared case-insensitively, plays on the root component while the
        // alternate one is stopped and disabled. Any other clip goes to the alternate component
        // when one exists, otherwise to the root. PlayMode.StopAll stops the other clips on the
        // chosen component.
        if (clipname.ToLower() == "wp_2h_idle")
        {
            unityMeshInstanceObject.animation.enabled = true;
            if (unityAlternateAnimationObject.enabled)
                unityAlternateAnimationObject.Stop();
            unityAlternateAnimationObject.enabled = false;
            if (rewindIfSame)
                unityMeshInstanceObject.animation.Rewind();
            unityMeshInstanceObject.animation.Play(clipname, PlayMode.StopAll);
        }
        else if (unityAlternateAnimationObject != null)
        {
            // The root component is stopped and disabled so only the alternate component animates
            // while a non-idle clip plays.
            if (unityMeshInstanceObject.animation.enabled)
                unityMeshInstanceObject.animation.Stop();
            unityMeshInstanceObject.animation.enabled = false;
            unityAlternateAnimationObject.enabled = true;
            if (rewindIfSame)
                unityAlternateAnimationObject.Rewind();
            unityAlternateAnimationObject.Play(clipname, PlayMode.StopAll);
        }
        else
        {
            unityMeshInstanceObject.animation.Play(clipname, PlayMode.StopAll);
        }

        // Clears any clip stored by an earlier deferred call, so submit does not replay it over
        // this one.
        deferredSetAnimation = null;
    }

	/// <summary>
	/// Reports the alternate component while it is enabled, since the root component is disabled
	/// during those clips; returns false before the instance exists.
	/// </summary>
	public bool isAnimating()
    {
        if (unityMeshInstanceObject != null)
        {
            if (unityAlternateAnimationObject != null && unityAlternateAnimationObject.enabled)
                return unityAlternateAnimationObject.isPlaying;
            return unityMeshInstanceObject.animation.isPlaying;
        }
        return false;
    }

    /// <summary>
    /// Depth-first, pre-order search that tests the start node itself and then each child by name
    /// before descending into it; returns the first match, or null.
    /// </summary>
    private Transform findChildRecursive(Transform parent, string name)
    {
        if (parent.name == name)
            return parent;

        foreach(Transform child in parent)
        {
            if (child.name == name)
                return child;

            Transform found = findChildRecursive(child, name);
            if (found != null)
                return found;
        }

        return null;
    }

    protected GameObject createUnityMeshInstance(Transform parentTransform, GameObject meshPrefab)
    {
        unityMeshInstanceObject = (GameObject)GameObject.Instantiate(meshPrefab);
        Vector3 position = Vector3.zero;
        // The prefab's local rotation is saved before reparenting and restored afterwards, because
        // assigning transform.parent keeps the world pose and would otherwise rewrite the local
        // rotation. The position is reset to the parent's origin.
        Quaternion rotation = unityMeshInstanceObject.transform.localRotation;
        unityMeshInstanceObject.transform.parent = parentTransform;
        unityMeshInstanceObject.transform.localPosition = position;
        unityMeshInstanceObject.transform.localRotation = rotation;
        // Autoplay is turned off so nothing plays until setAnimation or submit starts a clip.
        unityMeshInstanceObject.animation.playAutomatically = false;
        // Remove Animation components from child nodes
        foreach(Animation anim in unityMeshInstanceObject.GetComponentsInChildren<Animation>())
        {
            // Only the component on the instance root stays, so it is the one setAnimation,
            // setAnimationSpeed and isAnimating work with.
            if (anim.gameObject != unityMeshInstanceObject)
            {
                GameObject.Destroy(anim);
            }
        }
        // The check is a case-insensitive prefix match, so an instantiated name with a suffix such
        // as Unity's (Clone) still qualifies.
        if (unityMeshInstanceObject.name.ToLower().StartsWith("wp_2h"))
        {
            // Add another animation component for two-handed attack animations
            unityAlternateAnimationObject = unityMeshInstanceObject.transform.FindChild("wp_base").gameObject.AddComponent<Animation>();
            unityAlternateAnimationObject.playAutomatically = false;
            // Every clip on the root component is copied onto the alternate one under the same
            // name, so setAnimation can play a clip by name on either component.
            foreach (AnimationState state in unityMeshInstanceObject.animation)
            {
                unityAlternateAnimationObject.AddClip(state.clip, state.clip.name);
            }
        }
        else
        {
            unityAlternateAnimationObject = null;
        }
        return unityMeshInstanceObject;
    }

    /// <summary>
    /// True once the asset's prefab is available; submit and getNodeTransform use this to put off
    /// building the hierarchy.
    /// </summary>
    public virtual bool hasMeshLoaded()
    {
        return ((MeshAsset)m_mesh.Dereference()).unityMeshPrefab != null;
    }

    /// <summary>
    /// Builds a root, a RotateToZUp child and the prefab instance under that child; submit relies
    /// on RotateToZUp being child 0 of the root when it adjusts the rotation.
    /// </summary>
    public virtual void createUnityObjects()
    {
        unityGameObject = new GameObject();

        GameObject zup = new GameObject();
        zup.transform.parent = unityGameObject.transform;
        zup.name = "RotateToZUp";

        createUnityMeshInstance(zup.transform, ((MeshAsset)m_mesh.Dereference()).unityMeshPrefab);
        
        unityGameObject.name = "RenderableInstanceMesh";
        // The 90-degree X rotation is set on the intermediate node after the instance is parented,
        // so the instance keeps its own local pose beneath it.
        zup.transform.rotation = Quaternion.Euler(90, 0, 0);
    }

    /// <summary>
    /// Builds the hierarchy on demand so nodes can be looked up before the first submit; returns
    /// null while the prefab is not loaded or when no node has the name.
    /// </summary>
    public Transform getNodeTransform(string nodeName)
    {
        if (unityGameObject == null)
        {
            if (hasMeshLoaded() == false)
                return null;

            createUnityObjects();
        }
        
         return findChildRecursive(unityGameObject.transform,  nodeName);
    }

    /// <summary>
    /// Deactivates descendants recursively, but skips children whose names contain
    /// RenderableInstance or equal attach_lefthand_extra; those stay active together with
    /// everything below them, because the recursion does not enter them.
    /// </summary>
    public void DisableNodesBelow(Transform transform)
    {
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.Contains("RenderableInstance") || childTransform.name == "attach_lefthand_extra")
                continue;
            childTransform.gameObject.SetActive(false);
            DisableNodesBelow(childTransform);
        }
    }

    public void DisableAllNodes()
    {
        // Works on the mesh instance, so it needs createUnityMeshInstance to have run; the
        // instance root itself stays active.
        DisableNodesBelow(unityMeshInstanceObject.transform);
    }

    /// <summary>
    /// Reactivates each node whose name appears in the mesh asset's node list, plus every ancestor
    /// up to but not including the instance root, undoing DisableAllNodes for this mesh's parts.
    /// Inactive transforms are included in the search; nothing happens when the handle is invalid.
    /// </summary>
    public void EnableNodes()
    {
        MeshAsset ma = null;
        if (m_mesh != null && m_mesh.isValid())
            ma = (MeshAsset)m_mesh.Dereference();

        if (ma != null)
        {
            Transform[] transformList = unityMeshInstanceObject.GetComponentsInChildren<Transform>(true);
            for (int index = 0; index < transformList.Length; ++index)
            {
                if (ma.mNodeNames.Contains(transformList[index].name))
                {
                    transformList[index].gameObject.SetActive(true);
                    Transform parentNode = transformList[index].parent;
                    while (parentNode != unityMeshInstanceObject.transform && parentNode != null)
                    {
                        parentNode.gameObject.SetActive(true);
                        parentNode = parentNode.parent;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only records the names. The swap happens on the next submit after the mesh instance exists,
    /// and a later request made before then overwrites an earlier one.
    /// </summary>
    public void requestTextureChange(string textureName, string normalTextureName, string specularTextureName)
    {
        textureChangeRequested = true;
        textureNameRequested = textureName;
        normalTextureNameRequested = normalTextureName;
        specularTextureNameRequested = specularTextureName;
    }

    /// <summary>
    /// Looks up the requested name first. On a miss, when both names contain _0 followed by a
    /// digit, it takes the digit after the first _0 in each and rewrites the current name with the
    /// requested digit. Example: requested cloak_02 with current cloak_01_trim gives cloak_02_trim,
    /// which is then looked up. No second lookup happens when the digits are equal. Returns null
    /// when nothing is found.
    /// </summary>
    private Texture FindAlternateTexture(MeshAsset ma, string textureNameRequested, string currentTextureName)
    {
        Texture texture = AssetManager.it().findTextureForMesh(ma, textureNameRequested);

        // If there's no match, see if changing the red channel to the one used in the current texture gets us a match
        int redChannelRequested;
        int redChannelCurrently;
        if (texture == null
            && textureNameRequested.Contains("_0")
            && !string.IsNullOrEmpty(currentTextureName)
            && currentTextureName.Contains("_0")
            && int.TryParse(textureNameRequested.Substring(textureNameRequested.IndexOf("_0") + 2, 1), out redChannelRequested)
            && int.TryParse(currentTextureName.Substring(currentTextureName.IndexOf("_0") + 2, 1), out redChannelCurrently))
        {
            string alternateTexture = currentTextureName.Replace("_0" + redChannelCurrently, "_0" + redChannelRequested);
            if (alternateTexture != currentTextureName)
            {
                texture = AssetManager.it().findTextureForMesh(ma, alternateTexture);
            }
        }
        return texture;
    }

    public override void submit(RenderableLayer renderableLayer, int drawOrder = 0, int depth = 0)
    {
        // Builds the hierarchy on the first submit after the prefab loads; until then the method
        // returns early and the base submit is skipped.
        if (unityGameObject == null)
        {
            if (hasMeshLoaded() == false)
                return;

            createUnityObjects();
        }

        // Plays a clip stored by setAnimation before the instance existed, using the same idle and
        // alternate routing as setAnimation but without rewinding.
        if (deferredSetAnimation != null && unityMeshInstanceObject != null && deferredSetAnimation.unityClip != null)
        {
            if (deferredSetAnimation.unityClip.name.ToLower() == "wp_2h_idle")
            {
                unityMeshInstanceObject.animation.enabled = true;
                unityAlternateAnimationObject.enabled = false;
                unityMeshInstanceObject.animation.Play(deferredSetAnimation.unityClip.name, PlayMode.StopAll);
            }
            else if (unityAlternateAnimationObject != null)
            {
                unityMeshInstanceObject.animation.enabled = false;
                unityAlternateAnimationObject.enabled = true;
                unityAlternateAnimationObject.Play(deferredSetAnimation.unityClip.name, PlayMode.StopAll);
            }
            else
            {
                unityMeshInstanceObject.animation.Play(deferredSetAnimation.unityClip.name, PlayMode.StopAll);
            }
            deferredSetAnimation = null;
        }

        if (textureChangeRequested && unityMeshInstanceObject != null)
        {
            // The request flag is cleared only once the instance exists, so a request made earlier
            // waits for it.
            textureChangeRequested = false;
            MeshAsset ma = null;
            if (m_mesh != null && m_mesh.isValid())
                ma = (MeshAsset)m_mesh.Dereference();

            if (ma != null)
            {
                MeshRenderer[] meshRendererList = unityMeshInstanceObject.GetComponentsInChildren<MeshRenderer>(true);
                for (int index = 0; index < meshRendererList.Length; ++index)
                {
                    // Only renderers named in this mesh asset's node list are retextured.
                    if (ma.mNodeNames.Contains(meshRendererList[index].name))
                    {
                        // A lookup happens only when the slot is empty or its name differs
                        // case-insensitively from the requested one; a failed lookup leaves the
                        // current texture in place.
                        if (meshRendererList[index].sharedMaterial.mainTexture == null || meshRendererList[index].sharedMaterial.mainTexture.name.ToLower() != textureNameRequested.ToLower())
                        {
                            Texture currentTexture = meshRendererList[index].sharedMaterial.mainTexture;
                            Texture texture = FindAlternateTexture(ma, textureNameRequested, currentTexture != null ? currentTexture.name : null);
                            if (texture != null)
                            {
                                // Instantiate a new material here to avoid ALL renderable instances of this mesh changing its texture
                                meshRendererList[index].material.mainTexture = texture;
                            }
                        }
                        // Normal and specular maps follow the same steps, but only on materials
                        // that expose _BumpMap or _SpecularMap.
                        if (meshRendererList[index].sharedMaterial.HasProperty("_BumpMap"))
                        {
                            if (meshRendererList[index].sharedMaterial.GetTexture("_BumpMap") == null || meshRendererList[index].sharedMaterial.GetTexture("_BumpMap").name.ToLower() != normalTextureNameRequested.ToLower())
                            {
                                Texture currentTexture = meshRendererList[index].sharedMaterial.GetTexture("_BumpMap");
                                Texture texture = FindAlternateTexture(ma, normalTextureNameRequested, currentTexture != null ? currentTexture.name : null);
                                if (texture != null)
                                {
                                    meshRendererList[index].material.SetTexture("_BumpMap", texture);
                                }
                            }
                        }
                        if (meshRendererList[index].sharedMaterial.HasProperty("_SpecularMap"))
                        {
                            if (meshRendererList[index].sharedMaterial.GetTexture("_SpecularMap") == null || meshRendererList[index].sharedMaterial.GetTexture("_SpecularMap").name.ToLower() != specularTextureNameRequested.ToLower())
                            {
                                Texture currentTexture = meshRendererList[index].sharedMaterial.GetTexture("_SpecularMap");
                                Texture texture = FindAlternateTexture(ma, specularTextureNameRequested, currentTexture != null ? currentTexture.name : null);
                                if (texture != null)
                                {
                                    meshRendererList[index].material.SetTexture("_SpecularMap", texture);
                                }
                            }
                        }
                    }
                }
            }
        }

        base.submit(renderableLayer, drawOrder, depth);

        // With no parent, RotateToZUp gets an extra 180-degree Y turn; once parented it goes back
        // to the plain 90-degree X rotation. flipDone limits the rotation writes to changes of
        // parent state.
        if (unityGameObject.transform.parent == null)
        {
            if (flipDone == false)
            {
                // The name check confirms that child 0 is the node made by createUnityObjects
                // before its rotation is touched.
                if (unityGameObject.transform.GetChild(0).name == "RotateToZUp")
                {
                    unityGameObject.transform.GetChild(0).transform.localRotation = Quaternion.Euler(90, 180, 0);
                }
                flipDone = true;
            }
        }
        else
        {
            if (flipDone == true)
            {
                if (unityGameObject.transform.GetChild(0).name == "RotateToZUp")
                {
                    unityGameObject.transform.GetChild(0).transform.localRotation = Quaternion.Euler(90, 0, 0);
                }
                flipDone = false;
            }
        }
    }
}

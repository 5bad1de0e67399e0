/*
 * Wraps one drawable object as a Unity GameObject that is built lazily and kept in step with the
 * state set through the setters. The setters for transform, tint, alpha and textures store values
 * and mark them dirty. On first use, submit creates the GameObject and resolves its Unity material
 * from the layer's blend mode; it then reparents the object to any attachment, applies whatever is
 * dirty and activates it. Every instance is registered in a static list, so disabledUnsubmitted
 * can hide objects not submitted since its previous call, which means it has to run after a
 * frame's submits. Each instance is counted against its material through onInstanceCreated and
 * onInstanceDestroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class RenderableInstance
{
    public GameObject unityGameObject;
    /// <summary>
    /// Shared material wrapper; whether it has a Unity material decides whether the GameObject gets
    /// a MeshRenderer and whether setupMaterial runs.
    /// </summary>
    protected ELROREL.Material m_material;
    /// <summary>
    /// Set when the Unity material must be resolved again on the next submit, for example after
    /// changeToMaterial.
    /// </summary>
    protected bool materialSetupPending;

    protected int m_framesWide;
    protected int m_framesHigh;

    /// <summary>
    /// Optional hook that submit calls to pick the parent in place of m_attachment; it is only
    /// consulted when m_attachment is non-null.
    /// </summary>
    public delegate Transform AlternateAttachmentCheck(RenderableInstance ri);
    public AlternateAttachmentCheck alternateAttachmentCheck;
    protected Transform m_attachment;

    /// <summary>
    /// Cached result of isReady; setTexture clears it so the texture assets are checked again.
    /// </summary>
    bool m_isReady;

    public bool flipXScale;
    /// <summary>
    /// Set by submit or setWasSubmittedThisFrame and cleared by disabledUnsubmitted, which hides
    /// objects whose flag is still false.
    /// </summary>
    protected bool mSubmittedThisFrame;

    /// <summary>
    /// Texture slots: 0 is the main texture, 1 the bump map and 2 the specular map; isReady checks
    /// all four slots.
    /// </summary>
    protected TextureHandle[] m_textures = Arrays.InitializeWithDefaultInstances<TextureHandle>( 4 );
    protected Matrix4x4 m_transform = new Matrix4x4();
    protected Vector4 m_tint = new Vector4();
    /// <summary>
    /// Starts true so the first submit writes the initial transform.
    /// </summary>
    protected bool mDirtyTransform = true;
    private bool tintDirty = true;
    /// <summary>
    /// When true, submit pushes the object along z by the layer draw order, so setTransform must
    /// leave transform updates to submit.
    /// </summary>
    public bool drawOrderShift = true;

    protected static ListHelper<RenderableInstance> mInstances = new ListHelper<RenderableInstance>();

    /// <summary>
    /// Indexed by RenderingMode cast to int, so only modes whose value is 0 or 1 fit.
    /// </summary>
    private bool[] m_drawInMode = new bool[2];

    /// <summary>
    /// Looks up the material by type and counts this instance on it only when one is found; by
    /// default the instance draws in standard mode and not in selectable picking.
    /// </summary>
    public RenderableInstance( MaterialType materialType )
    {
	m_transform = Matrix4x4.identity;
	m_tint = new Vector4( 1, 1, 1, 1 );
	tintDirty = true;
        m_framesWide = 1;
        m_framesHigh = 1;
	m_attachment = null;
	m_isReady = false;

        m_material = RenderableManager.it().getMaterial(materialType);
        if( m_material != null )
        {
	    m_material.onInstanceCreated();
        }

        m_drawInMode[(int)RenderingMode.eRenderingModeStandard] = true;
        m_drawInMode[(int)RenderingMode.eRenderingModeSelectablePicking] = false;

        RenderableInstance.mInstances.Add(this);
    }

    /// <summary>
    /// Uses the same defaults as the type-based constructor, but material is counted without a null
    /// check, so it must be non-null.
    /// </summary>
    public RenderableInstance(ELROREL.Material material)
    {
        m_material = material;

	m_transform = Matrix4x4.identity;
	m_tint = new Vector4( 1, 1, 1, 1 );
	tintDirty = true;
        m_framesWide = 1;
        m_framesHigh = 1;
	m_attachment = null;
	m_isReady = false;

        material.onInstanceCreated();

        m_drawInMode[(int)RenderingMode.eRenderingModeStandard] = true;
        m_drawInMode[(int)RenderingMode.eRenderingModeSelectablePicking] = false;

        RenderableInstance.mInstances.Add(this);
    }

    /// <summary>
    /// Undoes the constructor: releases the material count, destroys the GameObject and unregisters
    /// the instance so disabledUnsubmitted no longer visits it.
    /// </summary>
    public virtual void Dispose()
    {
        if( m_material != null ) m_material.onInstanceDestroyed();
        UnityEngine.Object.Destroy(unityGameObject);
        RenderableInstance.mInstances.Remove(this);
    }

    /// <summary>
    /// Moves the instance count from the old material to the new one; setup is only flagged when
    /// the new material has a Unity material, and the existing GameObject keeps its mesh.
    /// </summary>
    public void changeToMaterial( MaterialType materialType )
    {
        if( m_material != null ) m_material.onInstanceDestroyed();
        m_material = RenderableManager.it().getMaterial( materialType );
        if( m_material != null )
        {
    	    m_material.onInstanceCreated();
            if( m_material.unityMaterial != null )
            {
                materialSetupPending = true;
            }
        }
    }

    /// <summary>
    /// Builds a Resources material name from the base name plus suffixes, then binds that material
    /// and the textures to the renderer. For example, base "effect" on a layer with draw order 9
    /// and additive-alpha blending gives "effect-overlay-additive", which becomes
    /// "effect-overlay-additive-split" if a material of that name exists under Materials.
    /// </summary>
    protected void setupMaterial(RenderableLayer renderableLayer, bool forceUnderlayMaterial = false)
    {
        string materialName = m_material.unityMaterial.name;

        if (unityGameObject == null)
        {
            return;
        }

        // Effect materials on layers with a draw order above 8 switch to their overlay variant.
        if (materialName.StartsWith("effect") && renderableLayer.getDrawOrder() > 8)
        {
            materialName += "-overlay";
        }

        switch ( renderableLayer.getBlendMode( RenderingMode.eRenderingModeStandard ) )
        {
        case BlendMode.eBlendAlpha:
            materialName += "-alpha";
            break;
        case BlendMode.eBlendAdditiveAlpha:
            materialName += "-additive";
            break;
        case BlendMode.eBlendPremultipliedAlpha:
            materialName += "-premul";
            break;
        }
        // The underlay swap only matches this exact name, so it never applies once an overlay
        // suffix is present.
        if (forceUnderlayMaterial && materialName == "effect-alpha")
	{
    	    materialName = "effect-underlay-alpha";
    	}
        // Look for split material
        if( renderableLayer.getBlendMode( RenderingMode.eRenderingModeStandard ) != BlendMode.eBlendNone )
        {
            UnityEngine.Material splitMaterial = Resources.Load("Materials/" + materialName + "-split") as UnityEngine.Material;
            if( splitMaterial != null )
            {
                materialName = materialName + "-split";
            }
        }
        // An unchanged name means no variant was chosen, so the shared Unity material is used
        // directly instead of a Resources load.
        if (materialName == m_material.unityMaterial.name)
        {
            unityGameObject.GetComponent<MeshRenderer>().material = m_material.unityMaterial;
        }
        else
        {
            UnityEngine.Material matResource = Resources.Load("Materials/" + materialName) as UnityEngine.Material;
            // A failed load is logged, but the null material is still assigned.
            if (matResource == null)
            {
                Debug.LogError("Failed to load material: " + materialName);
            }
            unityGameObject.GetComponent<MeshRenderer>().material = matResource;
        }

	if( m_textures[0] != null && m_textures[0].isValid() )
        {
            unityGameObject.renderer.material.mainTexture = m_textures[0].Dereference().texture;
            if( unityGameObject.renderer.material.mainTexture != null )
            {
                string textureName = m_textures[0].Dereference().texture.name;

                // Attach the alpha texture if it exists
                if( materialName.EndsWith("-split") )
                {
                    Texture2D alphaTextureResource = Resources.Load<Texture2D>( "AlphaTextures/DungeonTilesA/" + textureName + "_alphachan" );
                    if( alphaTextureResource != null )
                    {
                       alphaTextureResource.wrapMode = TextureWrapMode.Clamp;
                    }
                    if( alphaTextureResource == null )
        	    {
        		    alphaTextureResource = Resources.Load<Texture2D>("AlphaTextures/DungeonTilesB/" + textureName + "_alphachan");
                if( alphaTextureResource != null )
                {
                   alphaTextureResource.wrapMode = TextureWrapMode.Clamp;
                }
        	    }
        	    if( alphaTextureResource == null )
        	    {
        		    alphaTextureResource = Resources.Load<Texture2D>("AlphaTextures/Effects/" + textureName + "_alphachan");
         	    }
                    if( alphaTextureResource == null )
                    {
                        alphaTextureResource = Resources.Load<Texture2D>("AlphaTextures/UI/" + textureName + "_alphachan");
                    }
                    if( alphaTextureResource == null )
        	    {
        		    alphaTextureResource = Resources.Load<Texture2D>("AlphaTextures/" + textureName + "_alphachan");
        	    }
                    if( alphaTextureResource != null )
        	    {
                        unityGameObject.renderer.material.SetTexture("_AlphaTex", alphaTextureResource);
        	    }
                    else
                    {
                        unityGameObject.renderer.material.SetTexture("_AlphaTex", m_textures[0].Dereference().texture);
                    }
            	}
            }
        }

        // Bump and specular slots are reapplied through setTexture only when slot 1 is filled, and
        // this also clears the cached ready flag.
        if( m_textures[1] != null )
        {
            setTexture( m_textures[1], 1 );
            setTexture( m_textures[2], 2 );
        }
    }

    /// <summary>
    /// A MeshRenderer is added only when the material has a Unity material; the name is set through
    /// the MeshFilter on the new object.
    /// </summary>
    public GameObject createUnityGameObject(string name, Mesh mesh)
    {
	MeshFilter mf = new GameObject().AddComponent<MeshFilter>();
        mf.name = name;
	mf.mesh = mesh;

        if (m_material.unityMaterial != null)
        {
	        mf.gameObject.AddComponent<MeshRenderer>();
        }
        return mf.gameObject;
    }

    /// <summary>
    /// Does nothing until isReady passes. Otherwise it creates the object first, because every
    /// later step uses unityGameObject, then applies pending setup and the dirty state. The
    /// drawOrder and depth arguments are not read here; the z shift uses the layer's draw order.
    /// </summary>
    public virtual void submit(RenderableLayer renderableLayer, int drawOrder = 0, int depth = 0)
    {
        if(isReady())
        {
            // Create Unity mesh object based on WQ Mesh object
            if (unityGameObject == null)
            {
                unityGameObject = createUnityGameObject("RenderableInstance", m_material.getMeshStream());
		        materialSetupPending = m_material.unityMaterial != null;
            }

            if (materialSetupPending)
            {
	            setupMaterial(renderableLayer, false);
                materialSetupPending = false;
            }
            
	        // Manage attachment
	        if( m_attachment != null )
	        {
	            Transform attachment = m_attachment;
                if (alternateAttachmentCheck != null)
                {
                    attachment = alternateAttachmentCheck(this);
                }
	            // Assigning transform.parent keeps the world pose, so the local position, rotation
	            // and scale are saved and restored to keep the same offset under the new parent.
	            if (unityGameObject.transform.parent != attachment)
		        {
		            Vector3 pos = unityGameObject.transform.localPosition;
		            Quaternion rot = unityGameObject.transform.localRotation;
		            Vector3 scale = unityGameObject.transform.localScale;
		            unityGameObject.transform.parent = attachment;
		            unityGameObject.transform.localPosition = pos;
		            unityGameObject.transform.localRotation = rot;
		            unityGameObject.transform.localScale = scale;
	            }
	        }

            if (mDirtyTransform)
            {
                unityGameObject.transform.localRotation = MathsUtils.QuaternionFromMatrix( m_transform );

                // Scale is the length of each basis column; a matrix that scales x by 2 has a
                // first column of magnitude 2.
                unityGameObject.transform.localScale = new Vector3( m_transform.GetColumn(0).magnitude, m_transform.GetColumn(1).magnitude, m_transform.GetColumn(2).magnitude );
                if (flipXScale)
                {
                    unityGameObject.transform.localScale = Vector3.Scale(unityGameObject.transform.localScale, new Vector3(-1f, 1f, 1f));
                }
                mDirtyTransform = false;
                Vector3 loc = m_transform.GetColumn(3);
                if( drawOrderShift )
                {
                    // Vector3.back is (0,0,-1), so a layer with draw order 5 moves the object 0.05
                    // toward negative z.
                    loc += Vector3.back * renderableLayer.getDrawOrder() * 0.01f;
                }
                unityGameObject.transform.localPosition = loc;
            }

            if (tintDirty)
            {
                Color color = new Color( m_tint.x, m_tint.y, m_tint.z, m_tint.w );
                // The tint goes to every renderer under the object, inactive ones included.
                Renderer[] componentsInChildren = unityGameObject.GetComponentsInChildren<Renderer>(true);
                foreach( Renderer render in componentsInChildren)
                {
                    render.material.color = color;
                }
                tintDirty = false;
            }

            // Re-activates an object that disabledUnsubmitted hid in an earlier frame.
            if (!unityGameObject.activeSelf)
            {
                unityGameObject.SetActive(true);
            }

            mSubmittedThisFrame = true;
        }
    }

    /// <summary>
    /// Bypasses the GameObject path and has the material draw this instance at once.
    /// </summary>
    public void renderImmediately(int depth = 0)
    {
        m_material.render(this, depth);
    }

    public void setTransform( Matrix4x4 transform )
    {
        // Set the rotation and scale immediately if they don't affect the render order
        // and the other dirty stuff can wait
        if( (unityGameObject != null) && 
            (drawOrderShift == false) )
        {
            unityGameObject.transform.localPosition = transform.GetColumn(3);
            unityGameObject.transform.localRotation = MathsUtils.QuaternionFromMatrix( transform );
            unityGameObject.transform.localScale = new Vector3( transform.GetColumn(0).magnitude, transform.GetColumn(1).magnitude, transform.GetColumn(2).magnitude );
            if( flipXScale )
            {
                unityGameObject.transform.localScale = Vector3.Scale(unityGameObject.transform.localScale, new Vector3(-1f, 1f, 1f));
            }
            mDirtyTransform = false;
        }
        else
        {
            mDirtyTransform = true;
        }
        // The matrix is stored in both branches, so getTransform and a later submit see it.
        m_transform = transform;
    }

    public void setTint(Vector4 tint)
    {
        m_tint = tint;
        tintDirty = true;
    }

    public void setAlpha(float alpha)
    {
	    // Alpha marks the tint dirty only when it actually changes, whereas setTint always does.
	    if (m_tint.w != alpha)
	    {
	       tintDirty = true;
	    }
        m_tint.w = alpha;
    }

    public void setTexture(AssetHandle texture, int slot)
    {
        // The handle is stored even when it is invalid or before the GameObject exists, and
        // setupMaterial applies stored slots later; slot 3 is stored but not bound here.
        m_textures[slot] = (TextureHandle)texture;
        if ((unityGameObject != null) && texture.isValid()) 
        {
            if (slot == 0)
            {
                unityGameObject.renderer.material.mainTexture = ((TextureHandle)texture).Dereference().texture;
            } 
            else if (slot == 1)
            {
                unityGameObject.renderer.material.SetTexture("_BumpMap", ((TextureHandle)texture).Dereference().texture);
            }
            else if( slot == 2 )
            {
                unityGameObject.renderer.material.SetTexture("_SpecularMap", ((TextureHandle)texture).Dereference().texture);
            }
        }

        // Any texture change makes isReady recheck every slot.
        m_isReady = false;
    }

    public void setFramesWide(int framesWide)
    {
        m_framesWide = framesWide;
    }

    public void setFramesHigh(int framesHigh)
    {
        m_framesHigh = framesHigh;
    }

    public ELROREL.Material getMaterial()
    {
        return m_material;
    }

    public Matrix4x4 getTransform()
    {
        return m_transform;
    }

    public Vector4 getTint()
    {
        return m_tint;
    }

    public float getAlpha()
    {
        return m_tint.w;
    }

    public AssetHandle getTexture(int slot)
    {
        return m_textures[slot];
    }

    public int getFramesWide()
    {
        return m_framesWide;
    }

    public int getFramesHigh()
    {
        return m_framesHigh;
    }

    public void setDrawInMode( RenderingMode mode, Boolean on )
    {
        m_drawInMode[(int)mode] = on;
    }

    public Boolean getDrawInMode( RenderingMode mode )
    {
        return m_drawInMode[( int )mode];
    }

    public void setAttachmentTransform(Transform transform)
    {
	m_attachment = transform;
    }

    public Transform getAttachmentTransform()
    {
	return m_attachment;
    }

    /// <summary>
    /// Invalid handles count as ready, so empty slots never block; once every valid texture asset
    /// is ready, the result is cached until setTexture clears it.
    /// </summary>
    public bool isReady()
    {
        if( m_isReady )
        {
            return true;
        }

        for(int idx = 0; idx < m_textures.Length; idx++)
        {
            if( m_textures[idx].isValid() && !m_textures[idx].getAsset<TextureAsset>().isReady() )
            {
                return false;
            }
        }

        m_isReady = true;

        return true;
    }

    /// <summary>
    /// Call once per frame after all submits: it deactivates each registered object that was not
    /// submitted since the last call, then resets every flag for the next frame.
    /// </summary>
    public static void disabledUnsubmitted()
    {
        foreach( RenderableInstance ri in mInstances )
        {

		    if( (!ri.mSubmittedThisFrame) && (ri.unityGameObject != null) )
		    {
			    ri.unityGameObject.SetActive(false);
    		}

		    ri.mSubmittedThisFrame = false;
        }
    }

    /// <summary>
    /// Lets a caller keep an object visible for a frame without going through submit.
    /// </summary>
    public void setWasSubmittedThisFrame()
    {
        mSubmittedThisFrame = true;
    }
}

/*
 * Builds, animates and draws the visual model of one unit. The constructor assembles mesh pieces
 * from a kit asset, either for an explicit item list or as a random set. It can add a shadow on a
 * skeleton node, then loads the animation set and starts its idle clip. Each update advances the
 * clip time, passes the animation events crossed in that step to the Choreographer with the owning
 * unit, and moves on to the queued next clip when a looping clip ends. The first entry of
 * m_meshList is the root: animation, skeleton lookups and attachment transforms all go through it.
 * Moving the model sets m_updateColour, so the next draw resamples the dungeon colour and the
 * lighting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ExtensionMethods;

public class Mini
{
	/// <summary>
	/// Reads the keys turnspeed, meshes, kit, shadow, shadowscalex, shadowscaley, shadowalpha,
	/// animationset and projectilenode. The animation set file must exist and contain an idle
	/// entry, because m_currentAnimationSet is dereferenced further down without a check.
	/// </summary>
	public Mini(Unit owner, NSDictionary dict)
	{
		m_owner = owner;
		m_transform = Matrix4x4.identity;
		m_colour = new Vector4(1, 1, 1, 1);
		m_layer = RenderableManager.it().getLayer("Object-1");
		m_animTime = 0;
		m_framerateMultiplier = 1.0f;
		m_turnSpeed = dict.objectForKey("turnspeed").floatValue();
		m_dictionary = dict;
		m_currentAnimationSet = null;
		m_kitName = ( string )dict.objectForKey("kit");
		m_projectileNode = null;
		m_staticLit = false;
		m_dynamicLit = false;
		m_updateColour = false;
		
		// A missing or zero turnspeed falls back to Math.PI.
		if (m_turnSpeed == 0.0f)
		{
			m_turnSpeed = (float)Math.PI;
		}
		
		NSMutableArray modelNames = ( NSMutableArray )dict.objectForKey("meshes");
		
		// With a meshes array the item-based path is taken. It leaves m_meshList empty when the
		// owner has no metadata, and the root mesh is then needed by any attachment below.
		if( modelNames != null )
		{
			generateMeshesFromItemArray(modelNames);
		}
		else
		{
			m_kitName = ( string )dict.objectForKey("kit");
			
			AssetInit assetInit = new AssetInit(eAssetType.eAssetTypeKit);
			assetInit.setFilename(m_kitName);
			assetInit.setExtension("kit");
			
			AssetHandle assetHandle = AssetManager.it().getAsset(assetInit);
			
			KitAsset kitAsset = assetHandle.getAsset<KitAsset>();
			
			NSMutableArray meshList = new NSMutableArray();
			
			// we need to randomly generate a VALID armour/clothing/weapon set for this unit
			// load default models
			kitAsset.generateRandomMini(ref meshList);
			
			// Each NSValue wraps a mesh object. Every piece gets the same light direction and
			// specular settings that generateMeshesFromItemArray applies.
			foreach ( NSValue meshObj in meshList )
			{
				RenderableInstanceMesh renderableMesh = (RenderableInstanceMesh)(meshObj.pointerValue());
				renderableMesh.setLightDirection(s_specDir);
				renderableMesh.setSpecularStrength(3.0f);
				renderableMesh.setSpecularPower(8.0f);
				m_meshList.Add(renderableMesh);
			}
		}
		
		
		// set up a shadow. this doesn't really belong in Mini, but it can live here for now
		string shadowFilename = (string)dict.objectForKey("shadow");

		// The shadow is a separate renderable attached to the skeleton node attach_shadow on the
		// Underlay layer. If the root skeleton has no such node, nothing is attached.
		if (shadowFilename != null)
		{
			RenderableInstance renderableShadow = new RenderableInstance(MaterialType.eMaterialShadow);
			AssetInit shadowInit = new AssetInit(eAssetType.eAssetTypeTexture);
			shadowInit.setFilename(shadowFilename);
			
				shadowInit.setExtension("pvr.zip");
			
			renderableShadow.setTexture(AssetManager.it().getAsset(shadowInit), 0);
			DictionaryValueItem scaleXItem = dict.objectForKey("shadowscalex");
			DictionaryValueItem scaleYItem = dict.objectForKey("shadowscaley");
			
			// Both scale keys are needed; with either one missing, the shadow only gets the
			// rotation of pi about the z axis.
			if (scaleXItem != null && scaleYItem != null)
			{
				renderableShadow.setTransform(
					VectorMathHelpers.Matrix4x4Scale(
						VectorMathHelpers.Matrix4x4MakeRotation((float)Math.PI, 0, 0, 1),
						scaleXItem.floatValue(),
						scaleYItem.floatValue(),
						1
					)
				);
			}
			else
			{
				renderableShadow.setTransform(VectorMathHelpers.Matrix4x4MakeRotation((float)Math.PI, 0, 0, 1));
			}
			
			renderableShadow.flipXScale = true;
			
			float shadowAlpha = dict.objectForKey("shadowalpha").floatValue();
			// A missing or zero shadowalpha becomes 0.8, so an alpha of exactly 0 cannot be set
			// from the dictionary.
			if (shadowAlpha == 0) shadowAlpha = 0.8f;
			renderableShadow.setAlpha(shadowAlpha);
			
			renderableShadow.drawOrderShift = false;
			attachRenderableToNode("attach_shadow", renderableShadow, RenderableManager.it().getLayer("Underlay"));
		}
		
		string animationSetName = ( string )dict.objectForKey("animationset");
		
		setAnimationSet(animationSetName);
		
		string idleName = ( string )m_currentAnimationSet.objectForKey("idle");
		
		AssetInit idleInit = new AssetInit(eAssetType.eAssetTypeAnimation);
		idleInit.setFilename(idleName);
		// The idle clip loads without blocking, so its handle may not be ready yet; update and
		// isAnimating check Dereference before using it.
		idleInit.setWaitForCreation(false);
		
		AnimationHandle idleAnimation = (AnimationHandle)AssetManager.it().getAsset(idleInit);
		
		// setAnimation also queues the idle clip's follow-up animation into m_nextAnimation.
		setAnimation(idleAnimation, 1.0f);
		
		// Must come after setAnimation, which clears this flag. It makes the first update start
		// the idle at a random point of the clip.
		randomiseAnimTimeOnUpdate = true;
		
		m_projectileNode = ( string )dict.objectForKey("projectilenode");
	}

	virtual public void Dispose()
	{
		
		foreach( RenderableInstanceMesh renderableMesh in m_meshList )
		{
			renderableMesh.Dispose();
		}
		
		m_meshList.Clear();
		
		foreach( MiniAttachment attachment in m_attachmentList )
		{
			attachment.Dispose();
		}
		
		m_kitName.release();
		m_projectileNode.release();
		
		m_dictionary.release();
	}

	/// <summary>
	/// Called from updateColour with the colour sampled from the dungeon, and applied to every mesh
	/// piece and every attachment.
	/// </summary>
	public void setTint(Vector4 tint)
	{
	        foreach( RenderableInstanceMesh renderableMesh in m_meshList )
		{
			renderableMesh.setTint(tint);
		}
		
	        foreach( MiniAttachment attachment in m_attachmentList )
		{
			attachment.setTint(tint);
		}
	}


	/// <summary>
	/// Only the root mesh gets the animation speed. Example: with a clip length of 2.0, m_animTime
	/// 1.9, a step of 0.3 and a multiplier of 1, time becomes 2.2 and events between 1.9 and 2.2
	/// are requested. The clip is looping, so 0.2 remains, setAnimation switches to m_nextAnimation
	/// and resets the time, and update(0.2) runs on the new clip.
	/// </summary>
	virtual public void update(float timeStep)
	{
		if ((m_currentAnimation.Dereference() != null) && ( m_currentAnimation.Dereference().unityClip != null ))
		{
			// should give a better result due to actually having started to render
			
			if( m_meshList.Count > 0 )
			{
				// A zero time step pauses the mesh animation; any other step uses the game speed
				// multiplier.
				m_meshList[0].setAnimationSpeed(timeStep == 0 ? 0 : GameControl.it().getSpeedMultiplier());
			}
			
			if (randomiseAnimTimeOnUpdate)
			{
				// Picks a start fraction in steps of a thousandth. For example, a number whose
				// remainder modulo 1000 is 437 starts at 0.437 of the clip length.
				m_animTime = (RandomNumbers.NextNumber() % 1000 / 1000.0f) * m_currentAnimation.Dereference().unityClip.length;
				randomiseAnimTimeOnUpdate = false;
			}
			
			double startTime = m_animTime;
			// A stopping clip that has reached its end no longer advances, so its events are not
			// requested again.
			if (!m_currentAnimation.Dereference().getStops() || m_animTime < m_currentAnimation.Dereference().unityClip.length)
			{
				m_animTime += timeStep * m_framerateMultiplier;
				
				int eventCount = 0;
				AnimationEvent[] animEventArray = m_currentAnimation.Dereference().getAnimationEventsInRange((float)startTime, (float) m_animTime, ref eventCount);
				
				for (int event_it = 0; event_it < eventCount; ++event_it)
				{
		            Choreographer.it().requestAnimationEvent(animEventArray[event_it], m_owner);
				}
			}
			
			if( m_animTime >= m_currentAnimation.Dereference().unityClip.length )
			{
				
				if( m_currentAnimation.Dereference().getStops() == false )
				{
					m_animTime -= m_currentAnimation.Dereference().unityClip.length;
					setAnimation(m_nextAnimation, 1.0f);
					// calling setAnimation(..) evidently clobbers our value, so store and re-set it
					double extraTime = m_animTime; 
					m_animTime = 0;
					
					update((float)extraTime);
				}
				else
				{
					// Clamping holds the last frame, and isAnimating then returns false for this
					// clip.
					m_animTime = m_currentAnimation.Dereference().unityClip.length;
				}
			}
			else
			{
				// In the wrapping branch the refresh is left to the recursive update call.
				updateMeshTransformAndFrame(false);
			}
		}
		else
		{
			updateMeshTransformAndFrame(false);
		}
	}

	/// <summary>
	/// Resamples colour first if the model moved. Then it culls against the active camera, performs
	/// a one-time sharing of Unity objects between mesh pieces, and submits attachments and meshes.
	/// </summary>
	public void draw()
	{
		if (m_updateColour)
		{
			updateColour();
		}
		
		// create a temporary cutout of the camera frustum to see if it will intersect
		
		ELROREL.Camera camera = ELROREL.Camera.getActiveCamera();
		
		Vector4 unitVector = VectorMathHelpers.Vector4Subtract(getPosition(), camera.getPosition());
		
		// Projects the camera-to-unit offset onto the camera's first view axis. Example: with a
		// width of 10 and a projected offset of 11.2, 11.2 >= 11, so nothing is drawn. The pieces
		// are still marked as submitted for this frame.
		float distToCamX = Mathf.Abs(VectorMathHelpers.Vector4DotProduct(unitVector, camera.getViewInverse ().GetColumn (0)));
		if (distToCamX >= camera.getWidth() + 1)
		{
			foreach ( RenderableInstanceMesh meshObj in m_meshList )
			{
				meshObj.setWasSubmittedThisFrame();
			}
			
			return;
		}

		float distToCamY = Mathf.Abs(VectorMathHelpers.Vector4DotProduct(unitVector, camera.getViewInverse ().GetColumn (1)));
		if (distToCamY >= camera.getHeight() + 1)
		{
			foreach ( RenderableInstanceMesh meshObj in m_meshList )
			{
				meshObj.setWasSubmittedThisFrame();
			}
			
			return;
		}

		// run backwards so that we only have to rebind the root node.
		for (int i = m_attachmentList.Count - 1; i >= 0; i--)
		{
			m_attachmentList[i].draw();
		}
		
		
		// The root's Unity objects are created lazily, on the first draw after its mesh has
		// loaded.
		if (m_meshList[0].unityGameObject == null && m_meshList[0].hasMeshLoaded())
		{
			m_meshList[0].createUnityObjects();
		}
		
		if( m_meshList[0].hasMeshLoaded() && !hasInitialisedMeshes )
		{
			// Runs once after loading, and not for combined meshes. The root's nodes are disabled,
			// every other piece takes over the root's game object and mesh instance, and then each
			// piece, root included, enables its own nodes.
			if (!(m_meshList[0] is RenderableInstanceMeshCombined))
			{
				// disable the nodes in the other kit shadows, so we don't end up with 5
				// copies of each limb. doubt this matters as they're so small, but it will
				// appeas fill rate on the pervasive platforms
				// can't actually call geometries to null as we need them next frame
				// (we can't just re-draw them when they're first 'turned on' - FPS dips on iOS)
				m_meshList[0].DisableAllNodes();
				
				
				foreach ( RenderableInstanceMesh meshObj in m_meshList )
				{
					if (meshObj != m_meshList[0])
					{
						meshObj.unityGameObject = m_meshList[0].unityGameObject;
						meshObj.unityMeshInstanceObject = m_meshList[0].unityMeshInstanceObject;
					}
					
					meshObj.EnableNodes();
				}
			}
			
			
			hasInitialisedMeshes = true;
		}
		
		foreach (RenderableInstanceMesh meshObj in m_meshList)
		{
			meshObj.submit(m_layer, 0, 0);
		}
	}

	/// <summary>
	/// Writes only the translation column, leaving rotation and scale as they were, then pushes the
	/// whole transform to every mesh piece.
	/// </summary>
	public void setPosition(Vector4 position)
	{
		m_transform.SetColumn(3, position);
		updateMeshTransformAndFrame(true);
		m_updateColour = true;
	}
	
	public void setTransform(Matrix4x4 transform)
	{
		m_transform = transform;
		updateMeshTransformAndFrame(true);
		m_updateColour = true;
	}

	public Matrix4x4 getTransform()
	{
		return m_transform;
	}

	public Vector4 getPosition()
	{
		return m_transform.GetColumn(3);
	}

	public NSDictionary getDictionary()
	{
		return m_dictionary;
	}

	public AnimationHandle getCurrentAnimation()
	{
		return m_currentAnimation;
	}

	/// <summary>
	/// Looks the name up in the current animation set. An immediate request waits for the load and
	/// switches now. Otherwise the clip is only queued, and it is applied at once only if it is
	/// already loaded and marked as interrupting. If not, update applies it when the current
	/// looping clip ends. setAnimation reassigns m_nextAnimation, so after a switch here the
	/// returned handle is the follow-up clip it queued.
	/// </summary>
	public AnimationHandle requestAnimation(string animName, bool immediate, float speedMultiplier = 1)
	{
		string filename = ( string )m_currentAnimationSet.objectForKey(animName);
		
		AssetInit animInit = new AssetInit(eAssetType.eAssetTypeAnimation);
		animInit.setFilename(filename);
		animInit.setWaitForCreation(immediate);
		
		// could be null, but only if we're not waiting for creation
		m_nextAnimation = (AnimationHandle)AssetManager.it().getAsset(animInit);
		
		// if the animation is already prepared
		if (immediate || (m_nextAnimation.Dereference() != null && m_nextAnimation.Dereference().getInterrupts()))
		{
			setAnimation(m_nextAnimation, speedMultiplier, true);
			updateMeshTransformAndFrame(false);
		}
		
		return m_nextAnimation;
	}
	
	/// <summary>
	/// Starts a non-blocking load so that a later requestAnimation of the same name finds the asset
	/// ready. A name missing from the set is logged and ignored, and asset manager exceptions are
	/// logged rather than thrown.
	/// </summary>
	public void cacheAnimation(string animName)
	{
		string filename = ( string )m_currentAnimationSet.objectForKey(animName);
		if (filename == null)
		{
			Debug.LogError("Cannot find animation file for " + animName);
			return;
		}

		AssetInit animInit = new AssetInit(eAssetType.eAssetTypeAnimation);
		animInit.setFilename(filename);
		animInit.setWaitForCreation(false);
		
		try {
			AssetManager.it().getAsset(animInit);
		} catch (Exception e) {
			Debug.LogError("Exception when caching animation " + animName + " : " + e.ToString());
		}
	}

	public void setAnimationSet(string setName)
	{
		// Replaces the whole set with the dictionary read from the .animset file, so later name
		// lookups see only the new set.
		string setPath = AssetManager.getFilePath(setName, "animset");
		
		m_currentAnimationSet = NSDictionary.dictionaryWithContentsOfFile(setPath);
	}

	public void setAnimationFrame(double frame)
	{
		// don't need to call update on the first frame, it'll so basically nothing
		m_animTime = frame;
		// Cleared so that the first update does not overwrite the chosen frame with a random one.
		randomiseAnimTimeOnUpdate = false;
		updateMeshTransformAndFrame(false);
	}

	/// <summary>
	/// A looping clip always counts as animating, and a stopping clip counts until its time reaches
	/// the clip length. With no loaded clip, the answer comes from the root mesh.
	/// </summary>
	public bool isAnimating()
	{
		if (m_currentAnimation != null && m_currentAnimation.Dereference() != null)
		{
			if (!m_currentAnimation.Dereference().getStops())
			{
				return true;
			}
			
			return (m_animTime < m_currentAnimation.Dereference().unityClip.length);
		}
		else
		{
			return m_meshList[0].isAnimating();
		}
	}

	public bool hasAnimation(string animName)
	{
		string filename = ( string )m_currentAnimationSet.objectForKey(animName);
		// An empty filename in the set counts as no animation.
		return (filename != null) && (filename.Length > 0);
	}

	public float getTurnSpeed()
	{
		return m_turnSpeed;
	}
	
	/// <summary>
	/// Returns the world position of the named node on the root mesh. With no projectilenode key,
	/// it returns the model's own position.
	/// </summary>
	public Vector4 getProjectileNodePosition()
	{
		// if we don't explicitly need this, then let's use it as the root node
		if (m_projectileNode == null)
		{
			return m_transform.GetColumn(3);
		}
		
		RenderableInstanceMesh root = m_meshList.front();
		Transform node = root.getNodeTransform(m_projectileNode);
		return node.position;
	}

	/// <summary>
	/// The node is looked up on the root skeleton, and an unknown name adds nothing. The attachment
	/// transform is not set here: updateMeshTransformAndFrame binds it on the next update, and
	/// MiniAttachment.draw skips drawing until then. The attachment is drawn into the GBuffer only
	/// while the model is lit.
	/// </summary>
	public void attachRenderableToNode(string nodeName, RenderableInstance renderableInstance, RenderableLayer layer = null)
	{
		if (layer == null)
		{
			layer = m_layer;
		}
	        // we send on the root node - the renderable instance will take care of the specifics
		RenderableInstanceMesh root = m_meshList[0];
	        MeshNode node = root.getMeshSkeleton().getNode(nodeName);
		if (node != null)
		{
	            MiniAttachment attachment = new MiniAttachment(nodeName, node, renderableInstance, layer);
			
		    m_attachmentList.Add(attachment);
		        attachment.setDrawInMode(RenderingMode.eRenderingModeGBuffer, m_staticLit || m_dynamicLit);
		}
		
		m_updateColour = true;
	}
	
	/// <summary>
	/// Unlike the plain-renderable overload, this binds the node transform immediately. For the kit
	/// named marauder, compared without case, it also installs FixMarauderLeftHand as the
	/// attachment check.
	/// </summary>
	public void attachRenderableToNode(string nodeName, RenderableInstanceMesh renderableInstance, RenderableLayer layer = null)
	{
		if (layer == null)
		{
			layer = m_layer;
		}
	        // we send on the root node - the renderable instance will take care of the specifics
		RenderableInstanceMesh root = m_meshList[0];
	        MeshNode node = root.getMeshSkeleton().getNode(nodeName);
		if (node != null)
		{
	            MiniAttachment attachment = new MiniAttachment(nodeName, node, renderableInstance, layer);
			
		    m_attachmentList.Add(attachment);
		    attachment.setDrawInMode(RenderingMode.eRenderingModeGBuffer, m_staticLit || m_dynamicLit);
			
			renderableInstance.setAttachmentTransform(root.getNodeTransform(attachment.getMeshNode().getName()));
			
			if (m_kitName.ToLower() == "marauder")
			{
				renderableInstance.alternateAttachmentCheck = FixMarauderLeftHand;
			}
		}
		
		
		m_updateColour = true;
	}
	
	/// <summary>
	/// Replaces the transform only while the clip named ma_2h_idle plays and the attachment is
	/// bound to attach_lefthand. In that case it returns a child of the forearm bone with a fixed
	/// local offset, rotation and negated scale. In every other case the normal attachment
	/// transform is returned.
	/// </summary>
	private Transform FixMarauderLeftHand(RenderableInstance ri)
	{
		if (m_currentAnimation != null && m_currentAnimation.Dereference() != null && m_currentAnimation.Dereference().unityClip != null)
		{
			if (m_currentAnimation.Dereference().unityClip.name == "ma_2h_idle" && ((Transform)ri.getAttachmentTransform()).name == "attach_lefthand")
			{
				if (m_meshList[0] != null)
				{
					// get the tip of the sword hilt
					
					
					Transform forearm = m_meshList[0].unityMeshInstanceObject.transform.Find(
						"ma_groin/ma_torso/ma_left_bicep/ma_left_forearm"
						);
					
					if (forearm != null)
					{
						// The extra child is created only once per forearm; later calls find it by
						// name.
						if (forearm.FindChild("attach_lefthand_extra") == null)
						{
							GameObject extraTransform = new GameObject("attach_lefthand_extra");
							extraTransform.transform.parent = forearm;
							extraTransform.transform.localPosition = new Vector3(0.0907f, -0.0619f, -0.2386f);
							extraTransform.transform.localRotation = Quaternion.Euler(-75.84f, 179.4f, -15.36f);
							extraTransform.transform.localScale = -Vector3.one;
						}
						
						return forearm.FindChild("attach_lefthand_extra");
					}
				}
			}
		}
		
		return ri.getAttachmentTransform();
	}

	public void destroyMeshAtNode(string nodeName)
	{
		// List.Find returns only the first attachment on that node. With no match, nothing
		// happens.
		MiniAttachment meshNode = m_attachmentList.Find(
				delegate (MiniAttachment attachment)
				{
					return (attachment.getAttachmentNode() == nodeName);
				}
			);

		if (meshNode != null)
		{
			m_attachmentList.Remove(meshNode);
			meshNode.Dispose();
		}
	}
	/// <summary>
	/// Disposes and rebuilds every mesh piece from the kit, using the owner's warrior type and the
	/// given items. Each new piece copies the current animation handle and transform so that it
	/// matches the model at once.
	/// </summary>
	public void generateMeshesFromItemArray(NSMutableArray meshItemArray)
	{
		foreach ( RenderableInstanceMesh renderableMesh in m_meshList )
		{
			renderableMesh.Dispose();
		}
		
		m_meshList.clear();
		
		UnitMetadata owner = m_owner.getMetadata();
		if (owner == null)
		{
			return;
		}
		
		WQWarriorType warriorType = owner.getWarriorTypeID();
		
		AssetInit assetInit = new AssetInit(eAssetType.eAssetTypeKit);
		assetInit.setFilename(m_kitName);
		assetInit.setExtension("kit");
		
		AssetHandle assetHandle = AssetManager.it().getAsset(assetInit);
		
		KitAsset kitAsset = assetHandle.getAsset<KitAsset>();
		
		NSMutableArray meshList = new NSMutableArray();
		
		kitAsset.generateHeroMini( ref meshList, warriorType, meshItemArray);
		
		foreach ( NSValue meshObj in meshList )
		{
			RenderableInstanceMesh renderableMesh = (RenderableInstanceMesh)(meshObj.pointerValue());
			renderableMesh.setLightDirection(generateMeshesFromItemArray_s_specDir);
			renderableMesh.setSpecularStrength(3.0f);
			renderableMesh.setSpecularPower(8.0f);
			renderableMesh.setAnimation(new AnimationHandle(m_currentAnimation), false);
			renderableMesh.setTransform(m_transform);
			m_meshList.Add(renderableMesh);
		}
		
		// Both lit flags are cleared so that updateLighting compares against an unlit state. The
		// new pieces are then switched into the GBuffer if the position is lit.
		m_dynamicLit = false;
		m_staticLit = false;
		
		updateLighting();
	}

	public bool doesMeshRequireRegenerationOnSlotChange(WQEquipType equipType)
	{
		
		AssetInit assetInit = new AssetInit(eAssetType.eAssetTypeKit);
		assetInit.setFilename(m_kitName);
		assetInit.setExtension("kit");
		
		AssetHandle assetHandle = AssetManager.it().getAsset(assetInit);
		
		KitAsset kitAsset = assetHandle.getAsset<KitAsset>();

		// Maps the equip type to an item slot through the database table. The result is true only
		// when the kit has a non-empty default mesh array for that slot.
		WQItemSlot slot = (WQItemSlot)Database.it().getItem(WQCachedTables.eWQTableEquipTypeSlot1, (int)equipType).intValue();

		NSArray defaultArray = kitAsset.getDefaultMeshArrayForSlot(slot);
		if (defaultArray != null)
		{
			return defaultArray.count() > 0;
		}

		return false;
	}

	private void setAnimation(AnimationHandle animHandle, float speedMultiplier = 1.0f, bool rewindIfSame = false)
	{
		// Every switch restarts at time zero with the given speed and cancels the pending random
		// start.
		m_animTime = 0;
		randomiseAnimTimeOnUpdate = false;
		m_framerateMultiplier = speedMultiplier;

		// CopyFrom keeps the same handle object, while the root mesh receives a separate copy.
		m_currentAnimation.CopyFrom(animHandle);
		
		if( m_meshList.Count > 0 )
		{
			RenderableInstanceMesh mesh = m_meshList[0];
			mesh.setAnimation(new AnimationHandle(m_currentAnimation), rewindIfSame); 
		}
		
		// An invalid or unloaded handle is logged and m_nextAnimation is left unchanged. Otherwise
		// the new clip's follow-up is queued without blocking.
		if (!animHandle.isValid() || animHandle.Dereference() == null)
		{
		        Debug.LogError("Failed to request next anim " + ((animHandle.getAssetInit() != null) ? animHandle.getAssetInit().getFilename() : string.Empty));
		}
		else
		{
		        requestAnimation(animHandle.Dereference().getNextAnimationName(), false, 1.0f);
		}
	}
	
	private void updateMeshTransformAndFrame(bool transformDirty)
	{
		if (transformDirty)
		{
			foreach ( RenderableInstanceMesh renderableMesh in m_meshList)
			{
				renderableMesh.setTransform(m_transform);
			}
		}

		// An attachment is rebound when it has no transform, or when its transform's name differs
		// from its mesh node's name.
		RenderableInstanceMesh root = m_meshList[0];
				
		foreach (MiniAttachment attachment in m_attachmentList)
		{
			RenderableInstance ri = attachment.getRenderableInstance();
			if (ri.getAttachmentTransform() == null || attachment.getMeshNode().getName() != ((Transform)ri.getAttachmentTransform()).name)
			{
				// this would bail if we had two of the same attachment node!
				// I would assume the things that will end up here won't duplicate any mesh ancestry though (inc. the mesh itself)
				ri.setAttachmentTransform(root.getNodeTransform(attachment.getMeshNode().getName()));
			
				if (m_kitName.ToLower() == "marauder")
				{
					ri.alternateAttachmentCheck = FixMarauderLeftHand;
				}
			}
		}
	}
	
	/// <summary>
	/// Samples dynamic and static light within 0.5 of the position; the user feature flag forces
	/// the static lit state. Draw modes change only when the combined lit state flips. Because it
	/// flipped, not oldLit is the new state.
	/// </summary>
	private void updateLighting()
	{
		bool oldLit = m_dynamicLit || m_staticLit;
		
		m_dynamicLit = LightManager.it().isDynamicLit(getPosition(), 0.5f, eLightingFlags.eLightUnitComplex);
		
		m_staticLit = LightManager.it().isStaticLit(getPosition(), 0.5f, eLightingFlags.eLightUnitComplex) || GameSettings.it().getFeature(eFeature.eFeatureUserControlledLast);
		
		if (((m_dynamicLit || m_staticLit) != oldLit))
		{
			bool lit = (oldLit == false);
			foreach ( RenderableInstanceMesh renderableMesh in m_meshList )
			{
				renderableMesh.setDrawInMode(RenderingMode.eRenderingModeGBuffer, lit);
			}
			
			foreach ( MiniAttachment attachment in m_attachmentList )
			{
				attachment.setDrawInMode(RenderingMode.eRenderingModeGBuffer, lit);
			}
		}
		
		if (m_dynamicLit || m_staticLit)
		{
	        	updateLightHolders();
		}
	}

	/// <summary>
	/// Keeps up to maxLights holders, ordered from strongest to weakest. The limit comes from the
	/// LOD setting and indexes the four-entry holder array.
	/// </summary>
	private void updateLightHolders()
	{
		LightList lightList = LightManager.it().getCharacterLightList();
		
		// set the light holders to followers
		int maxLights = (int)GameSettings.it().getLODQuality(LODQuality.eLODDynamicSpecularUnitLights);
		
		if (maxLights == 0)
		{
			return;
		}

		int count;
		
		// count becomes the number of leading holders that hold a light, stopping at the first
		// empty one.
		for (count = 0; count < maxLights; ++count)
		{
			if (m_lightHolders[count].getLight() == null)
			{
				break;
			}
		}
		
		// refresh current holders and remove any that are no longer appropriate
		for (int i = 0; i < count; ++i)
		{
			ELROREL.Light l = m_lightHolders[i].getLight();
			float d = VectorMathHelpers.Vector4Distance(l.getTransform().GetColumn(3), getPosition());

			// Lights out of range are released. The others store their distance as a fraction of
			// the radius; for example, a distance of 3 with a radius of 12 gives 0.25.
			if (d > l.getRadius())
			{
				m_lightHolders[i].setLight(null);
			}
			else
			{
				m_lightHolders[i].setUnitDistance(d / l.getRadius());
			}
		}
		
		// Exchange sort by strength, from strongest to weakest, over at most four holders.
		for (int i = 0; i < count; ++i)
		{	
			for (int j = i + 1; j < count; ++j)
			{
				if (m_lightHolders[i].getStrength() < m_lightHolders[j].getStrength())
				{
					LightHolder swap = m_lightHolders[i];
					m_lightHolders[i] = m_lightHolders[j];
					m_lightHolders[j] = swap;
				}
			}
		}
		
		float threshold = 0;
		// Once all slots are full, a new light must be stronger than the weakest holder to get in.
		if (count == maxLights)
		{
			threshold = m_lightHolders[maxLights - 1].getStrength();
		}
		
		foreach ( ELROREL.Light lightObj in lightList)
		{
		        ELROREL.Light light = lightObj;
			for (int i = 0; i < count; ++i)
			{
				// Lights already held are skipped.
				if (light == m_lightHolders[i].getLight())
				{
					light = null;
					break;
				}
			}
			
			if (light == null)
			{
				continue;
			}
			
			float distance = VectorMathHelpers.Vector4Distance(light.getTransform().GetColumn (3), getPosition());
			if (distance >= light.getRadius())
			{
				continue;
			}
			
			LightHolder testH = new LightHolder();
			testH.setLight(light);
			
			// A temporary holder computes the strength without touching the existing holders.
			float strength = testH.getStrengthAtDistance(distance);
			if (strength <= threshold)
			{
				continue;
			}

			int index;
			for (index = 0; index < count; ++index)
			{
				if (m_lightHolders[index].getStrength() < strength)
				{
					break;
				}
			}
			
			for (int i = index; i < count - 1; ++i)
			{
				m_lightHolders[i + 1] = m_lightHolders[i];
			}
			
			if (count < maxLights)
			{
				count++;
			}
			
			m_lightHolders[index].switchLight(light);
			m_lightHolders[index].setUnitDistance(distance / light.getRadius());
			
			if (count == maxLights)
			{
				threshold = m_lightHolders[index].getStrength();
			}
			
		}
	}

	/// <summary>
	/// Called only from draw while m_updateColour is set. It stores the sampled colour in m_colour,
	/// applies it as a tint, refreshes the lighting and clears the flag.
	/// </summary>
	private void updateColour()
	{
		Dungeon.it().getColourAtWorldPosition(getPosition(), ref m_colour);
		setTint(m_colour);
		updateLighting();
		m_updateColour = false;
	}

	private RenderableLayer m_layer;

	/// <summary>
	/// A fixed pool of four holders, filled and reordered in place by updateLightHolders.
	/// </summary>
	private LightHolder[] m_lightHolders = new LightHolder[4] { new LightHolder(), new LightHolder(), new LightHolder(), new LightHolder() };

	/// <summary>
	/// Index 0 is the root mesh that skeleton, animation and attachment lookups rely on.
	/// </summary>
	private ListHelper<RenderableInstanceMesh> m_meshList = new ListHelper<RenderableInstanceMesh>();
	private ListHelper<MiniAttachment> m_attachmentList = new ListHelper<MiniAttachment>();

	private AnimationHandle m_currentAnimation = new AnimationHandle();
	private Unit m_owner;
	private Matrix4x4 m_transform;
	/// <summary>
	/// Time in the current clip, in the same units as unityClip.length.
	/// </summary>
	private double m_animTime;
	private Vector4 m_colour;
	private float m_framerateMultiplier;
	private float m_turnSpeed;
	private NSDictionary m_dictionary;
	private NSDictionary m_currentAnimationSet;
	private string m_kitName;
	private string m_projectileNode;
	private Vector3 s_specDir = new Vector3(0, 0, -1);
	private Vector3 generateMeshesFromItemArray_s_specDir = new Vector3(0, 0, -1);
	private bool m_staticLit;
	private bool m_dynamicLit;
	private bool m_updateColour;
	/// <summary>
	/// Set by requestAnimation and applied by update when a looping clip ends.
	/// </summary>
	private AnimationHandle m_nextAnimation = new AnimationHandle();
	
	
	private bool randomiseAnimTimeOnUpdate;
	/// <summary>
	/// Set after the one-time node sharing in draw.
	/// </summary>
	private bool hasInitialisedMeshes;
}

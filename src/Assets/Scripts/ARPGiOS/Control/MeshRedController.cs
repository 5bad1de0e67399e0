/*
 * Shows one axe mesh as two copies: a static mesh instance and a dynamic one loaded from the same
 * file, both with the same three textures. loadGameView sets the screen scale and the "meshred"
 * mesh shader, creates the renderer, loads the assets, picks a layer and makes an orthographic
 * camera active. gameUpdate spins both copies each frame and submits them to the layer.
 * unloadGameView disposes them and tears the renderer down, and both load and unload end by
 * reporting to GameControl.
 */
using System;
using System.Runtime;
using ExtensionMethods;

using UnityEngine;

    public class MeshRedController : OpenGLViewController
    {
        private RenderableInstanceMesh m_sourceInstance;
        private RenderableInstanceMeshDynamic m_adjustedInstance;
        private RenderableLayer m_layer;
        private ELROREL.Camera m_camera = null;
        
        public MeshRedController()
        {
        }

        public override void dealloc()
        {
            base.dealloc();
        }

        public override void loadGameView()
        {
            // The screen scale and shader are set before initialiseRenderer creates the renderer.
            DeviceSettings.it().setScreenScale(GameSettings.it().getLODQuality(LODQuality.eLODScaleFactorDungeon));
            GameSettings.it().setShader(eShader.eShaderMesh, "meshred");

            initialiseRenderer("default_renderer");
            
            m_sourceInstance = new RenderableInstanceMesh(MaterialType.eMaterialMesh, null);
            m_adjustedInstance = new RenderableInstanceMeshDynamic(MaterialType.eMaterialMesh, null);

            AssetInit init = new AssetInit(eAssetType.eAssetTypeMesh);
            init.setFilename("dw_greataxe_01_base");
            init.setExtension("mesh");
            AssetHandle meshAsset = AssetManager.it().getAsset(init);
            // The static instance takes a new handle built from the asset manager's handle, while
            // the dynamic copy loads the mesh by name itself.
            m_sourceInstance.setMesh(new AssetHandle(meshAsset)); 
            m_adjustedInstance.loadMesh("dw_greataxe_01_base");
            
            string[] names = {"dw_greataxe_01_d", "default_normal", "dw_greataxe_01_s" };
            // Both instances receive the three named textures in array order, in slots 0, 1 and 2.
            for (int i = 0; i < 3; ++i)
            {
                AssetInit initt = new AssetInit(eAssetType.eAssetTypeTexture);
                initt.setFilename(names[i]);
                initt.setExtension("pvr.zip");
                m_sourceInstance.setTexture(AssetManager.it().getAsset(initt), i);
                m_adjustedInstance.setTexture(AssetManager.it().getAsset(initt), i);
            }
            // Both copies are drawn in the G-buffer and the standard rendering modes.
            m_sourceInstance.setDrawInMode(RenderingMode.eRenderingModeGBuffer, true);
            m_sourceInstance.setDrawInMode(RenderingMode.eRenderingModeStandard, true);
            m_adjustedInstance.setDrawInMode(RenderingMode.eRenderingModeGBuffer, true);
            m_adjustedInstance.setDrawInMode(RenderingMode.eRenderingModeStandard, true);
            
            m_layer = RenderableManager.it().getLayer("Object-1");
            
            // The aspect ratio is screen width over screen height, and the camera is bound to this
            // view and made the active camera.
            m_camera = new ELROREL.Camera(1.0f, DeviceSettings.it().getScreenWidth() / DeviceSettings.it().getScreenHeight(),
                                  4.0f, eCameraFlags.eCameraFlagsAllMovement);
            m_camera.setAsOrthographic(1.0f);
            m_camera.setView(this.view);
            ELROREL.Camera.setActiveCamera(m_camera);

            GameControl.it().onGameViewFinishedLoad();
        }

        public override void unloadGameView()
        {
            // The instances are disposed before the renderer is destroyed, and Unity assets are
            // freed before GameControl hears that the unload has finished.
            if (m_sourceInstance != null)
                m_sourceInstance.Dispose();
            if (m_adjustedInstance != null)
                m_adjustedInstance.Dispose();
            destroyRenderer();

		    // this is required because we have destroyed the render target
			AssetManager.it().freeUnityAssets();
			
            GameControl.it().onGameViewFinishedUnload();
        }
	
		public override void onOrientationChanged(GameOrientation orientation)
		{
		}

        private float gameUpdate_s_time = 0.0f; // cos there's no global free functions, make static member var instead
        public override void gameUpdate(float timeDelta)
        {
            OverlayManager.it().showComponent(OverlayComponentType.eOverlayMainMenuButton);
            gameUpdate_s_time += timeDelta;
            // Each frame combines a quarter-turn about Y (1.5707964 is pi/2) with a turn about Z
            // whose angle is the elapsed seconds, so both copies keep spinning.
            UnityEngine.Matrix4x4 transform = VectorMathHelpers.Matrix4x4MakeRotation(1.5707964f, 0.0f, 1.0f, 0.0f);
            transform = VectorMathHelpers.Matrix4x4Multiply(transform, VectorMathHelpers.Matrix4x4MakeRotation(gameUpdate_s_time, 0.0f, 0.0f, 1.0f));
            m_adjustedInstance.setTransform(transform);
            // The two transforms differ only in element m03, which is set to -1 for the static
            // copy, so it is displaced from the dynamic one while sharing its rotation.
            transform.m03 = -1.0f;
            m_sourceInstance.setTransform(transform);

            m_sourceInstance.submit(m_layer, 0, 0);
            m_adjustedInstance.submit(m_layer, 0, 0);
            
            base.gameUpdate(timeDelta);
        }
	}

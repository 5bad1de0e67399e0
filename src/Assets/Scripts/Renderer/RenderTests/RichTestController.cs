/*
 * Rendering test that builds randomly assembled orc minis from the test_orc kit and draws them in
 * a row. loadGameView sets up an orthographic camera matched to the screen's aspect ratio. It
 * builds 20 orcs plus three more held in their own arrays, gives every mesh part the test_orc_idle
 * animation, then reports that loading has finished. Each gameUpdate places the first 12 of the 20
 * orcs one unit apart along x and submits their meshes to the Object-1 layer. unloadGameView drops
 * the three extra orcs, destroys the renderer and reports the unload.
 */
using System;
using UnityEngine;
using ELROREL;

public class RichTestController : OpenGLViewController {
    /// <summary>
    /// Orc count; the two arrays below are sized with the same literal 20, so they must change
    /// together.
    /// </summary>
    internal const int kNumOrcs = 20;
    /// <summary>
    /// One array of mesh parts per orc; the number of parts varies with each random mini.
    /// </summary>
    private RenderableInstanceMesh[][] m_randomOrcs = new RenderableInstanceMesh[20][];
    /// <summary>
    /// Part count for each orc, used as the inner loop bound when submitting.
    /// </summary>
    private int[] m_numMeshes = new int[20];
    private RenderableInstanceMesh[] m_randomOrc;
    private int m_numMeshes1;
    private RenderableInstanceMesh[] m_randomOrc2;
    private int m_numMeshes2;
    private RenderableInstanceMesh[] m_randomOrc3;
    private int m_numMeshes3;
    private ELROREL.Camera m_camera;
    private KitAsset m_orcKit;
    private int m_frame;
    private int m_counter;
    private int m_orcCount;

    public RichTestController() {
    }

    public override void dealloc() {
        base.dealloc();
    }

    public override void loadGameView() {
        float num = 0f;
        float num2 = 0f;
        DeviceSettings.it().getScreenDimensions(ref num, ref num2);
        // The aspect ratio is width over height, e.g. 1024 by 768 gives 1.333.
        m_camera = new ELROREL.Camera(1f, num / num2, 4f, eCameraFlags.eCameraFlagsAllMovement);
        m_camera.setAsOrthographic(5f);
        m_camera.setView(view);
        ELROREL.Camera.setActiveCamera(m_camera);
        m_frame = 0;
        AssetInit assetInit = new AssetInit(eAssetType.eAssetTypeKit);
        assetInit.setFilename("test_orc");
        assetInit.setExtension("kit");
        AssetHandle asset = AssetManager.it().getAsset(assetInit);
        m_orcKit = asset.getAsset<KitAsset>();
        for (int i = 0; i < 20; i++) {
            // Each generateRandomMini call fills a fresh array with NSValues wrapping the
            // AssetHandles of one random mini's parts.
            NSMutableArray nSMutableArray = new NSMutableArray().initWithCapacity(0);
            m_orcKit.generateRandomMini(ref nSMutableArray);
            m_numMeshes[i] = nSMutableArray.count();
            m_randomOrcs[i] = new RenderableInstanceMesh[m_numMeshes[i]];
            int num3 = 0;
            foreach (NSValue item in nSMutableArray) {
                // Unwraps the part's AssetHandle so a skinned mesh can be built from it.
                AssetHandle assetHandle = (AssetHandle)item.pointerValue();
                m_randomOrcs[i][num3] = new RenderableInstanceMesh(MaterialType.eMaterialMeshSkinned, assetHandle);
                AssetInit assetInit2 = new AssetInit(eAssetType.eAssetTypeAnimation);
                assetInit2.setFilename("test_orc_idle");
                assetInit2.setExtension("anim");
                AssetHandle asset2 = AssetManager.it().getAsset(assetInit2);
                // Each part's animation is set from a new AssetHandle constructed around the idle
                // animation asset.
                m_randomOrcs[i][num3].setAnimation(new AssetHandle(asset2), false);
                num3++;
                // The unwrapped part handle is disposed once its mesh has been created.
                if (assetHandle != (AssetHandle)null) {
                    assetHandle.Dispose();
                }
            }
        }
        // Three more minis are built the same way into their own arrays; gameUpdate does not draw
        // them.
        NSMutableArray nSMutableArray2 = new NSMutableArray().initWithCapacity(0);
        m_orcKit.generateRandomMini(ref nSMutableArray2);
        m_numMeshes1 = nSMutableArray2.count();
        m_randomOrc = new RenderableInstanceMesh[m_numMeshes1];
        int num4 = 0;
        foreach (NSValue item2 in nSMutableArray2) {
            AssetHandle assetHandle2 = (AssetHandle)item2.pointerValue();
            m_randomOrc[num4] = new RenderableInstanceMesh(MaterialType.eMaterialMeshSkinned, assetHandle2);
            AssetInit assetInit3 = new AssetInit(eAssetType.eAssetTypeAnimation);
            assetInit3.setFilename("test_orc_idle");
            assetInit3.setExtension("anim");
            AssetHandle asset3 = AssetManager.it().getAsset(assetInit3);
            m_randomOrc[num4].setAnimation(new AssetHandle(asset3), false);
            num4++;
            if (assetHandle2 != (AssetHandle)null) {
                assetHandle2.Dispose();
            }
        }
        NSMutableArray nSMutableArray3 = new NSMutableArray().initWithCapacity(0);
        m_orcKit.generateRandomMini(ref nSMutableArray3);
        m_numMeshes2 = nSMutableArray3.count();
        m_randomOrc2 = new RenderableInstanceMesh[m_numMeshes2];
        int num5 = 0;
        foreach (NSValue item3 in nSMutableArray3) {
            AssetHandle assetHandle3 = (AssetHandle)item3.pointerValue();
            m_randomOrc2[num5] = new RenderableInstanceMesh(MaterialType.eMaterialMeshSkinned, assetHandle3);
            AssetInit assetInit4 = new AssetInit(eAssetType.eAssetTypeAnimation);
            assetInit4.setFilename("test_orc_idle");
            assetInit4.setExtension("anim");
            AssetHandle asset4 = AssetManager.it().getAsset(assetInit4);
            m_randomOrc2[num5].setAnimation(new AssetHandle(asset4), false);
            num5++;
            if (assetHandle3 != (AssetHandle)null) {
                assetHandle3.Dispose();
            }
        }
        NSMutableArray nSMutableArray4 = new NSMutableArray().initWithCapacity(0);
        m_orcKit.generateRandomMini(ref nSMutableArray4);
        m_numMeshes3 = nSMutableArray4.count();
        m_randomOrc3 = new RenderableInstanceMesh[m_numMeshes3];
        int num6 = 0;
        foreach (NSValue item4 in nSMutableArray4) {
            AssetHandle assetHandle4 = (AssetHandle)item4.pointerValue();
            m_randomOrc3[num6] = new RenderableInstanceMesh(MaterialType.eMaterialMeshSkinned, assetHandle4);
            AssetInit assetInit5 = new AssetInit(eAssetType.eAssetTypeAnimation);
            assetInit5.setFilename("test_orc_idle");
            assetInit5.setExtension("anim");
            AssetHandle asset5 = AssetManager.it().getAsset(assetInit5);
            m_randomOrc3[num6].setAnimation(new AssetHandle(asset5), false);
            num6++;
            if (assetHandle4 != (AssetHandle)null) {
                assetHandle4.Dispose();
            }
        }
        // Signals GameControl that the view has finished loading, once all meshes exist.
        GameControl.it().onGameViewFinishedLoad();
        // gameUpdate overwrites this with 12 on every update.
        m_orcCount = 3;
        m_counter = 0;
    }

    public override void unloadGameView() {
        // Clears each part of the three extra orcs, then the arrays themselves.
        for (int i = 0; i < m_numMeshes1; i++) {
            m_randomOrc[i] = null;
        }
        m_randomOrc = null;
        for (int j = 0; j < m_numMeshes2; j++) {
            m_randomOrc2[j] = null;
        }
        m_randomOrc2 = null;
        for (int k = 0; k < m_numMeshes3; k++) {
            m_randomOrc3[k] = null;
        }
        m_randomOrc3 = null;
        // The renderer is destroyed before GameControl is told that the unload has finished.
        destroyRenderer();
        GameControl.it().onGameViewFinishedUnload();
    }

    public override void systemUpdate(float timeDelta) {
    }

    public override void gameUpdate(float timeDelta) {
        // m_frame cycles from 0 to 298, since 298 + 1 wraps to 0.
        m_frame = (m_frame + 1) % 299;
        m_counter++;
        // m_counter runs from 0 to 30 and resets when it reaches 31.
        if (m_counter > 30) {
            m_counter = 0;
        }
        // This must not exceed kNumOrcs, since it indexes m_randomOrcs.
        m_orcCount = 12;
        RenderableLayer values = RenderableManager.it().getLayer("Object-1");
        for (int i = 0; i < m_orcCount; i++) {
            // Orc i sits at x = i, e.g. orc 3 at (3, 0, 0); all its parts share that translation.
            UnityEngine.Matrix4x4 matrix4x = MathsUtils.Matrix4x4MakeTranslation((float)i, 0f, 0f);
            for (int j = 0; j < m_numMeshes[i]; j++) {
                m_randomOrcs[i][j].setTransform(matrix4x);
                // Every part is resubmitted to the Object-1 layer on each update.
                m_randomOrcs[i][j].submit(values, 0, 0);
            }
        }
    }
}

/*
 * Test scene for viewing kits one at a time. Awake brings up the game singletons in a fixed order,
 * loads the WarhammerQuest database, starts a test game, sets up the renderer at screen size and
 * lists every .kit file under the kit folder in streaming assets. In Update, Space steps to the
 * next kit and Return reloads the current one; either key generates a random mini and collects its
 * meshes. Every frame it then processes pending asset loads, builds Unity objects for the first
 * mesh once it has loaded, shares them with the other parts, and submits all parts to Object-1.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class KitLoadTest : MonoBehaviour {
    private List<RenderableInstanceMesh> m_meshList;
    private bool hasInitialisedMeshes;
    private string[] kitNames;
    private int currentIndex;
    public UILabel label;

    public KitLoadTest() {
    }

    public static bool forceRandomHeroMini = false;

    private void OnDestroy() {
        // Tears down only Database and Dungeon; the other singletons set up in Awake stay up.
        Database.destroy(0);
        Dungeon.destroy(0);
    }

    private void Awake() {
        // The flag is static, so it is reset on each Awake.
        forceRandomHeroMini = false;
        // GameControl is given a bare view controller with a new UIView.
        GameControl.createGameControl(new UIViewController() { view = new UIView() });
        GameSettings.initialise();
        AssetManager.initialise();
        EventManager.initialise();
        Database.initialise();
        Database.it().loadDatabase("WarhammerQuest");
        CloudManager.initialize();
        ItemManager.initialise();
        NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
        // Minimal new-game settings: a team name and difficulty 0.
        nSMutableDictionary.setObjectforKey("TestTeam", "name");
        nSMutableDictionary.setObjectforKey(NSNumber.numberWithInt(0), "difficulty");
        AchievementManager.initialise();
        AchievementManager.it().createNewGame(nSMutableDictionary);
        Adventure.initialise();
        Adventure.it().initialiseDependencies();
        DeviceSettings.initialise();
        DeviceSettings.it().setScreenScale(2f);
        AssetManager.initialise();
        RenderableManager.initialise();
        RenderableManager.it().initialiseRenderer("default_renderer", Screen.width, Screen.height);
        DiceMaths.initialise();
        // Full paths of every .kit file, searched recursively.
        kitNames = Directory.GetFiles(Application.streamingAssetsPath + "/kit", "*.kit", SearchOption.AllDirectories);
        // Starts at 120, so the first Space shows kit 121 and the first Return shows kit 120.
        currentIndex = 121;
        currentIndex--;
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) {
            if (Input.GetKeyDown(KeyCode.Space)) {
                currentIndex++;
            }
            // Wraps past the end, e.g. with 50 kits index 50 becomes 0.
            if (currentIndex == kitNames.Length) {
                currentIndex = 0;
            }
            // Meshes of the previous kit are disposed before the list is replaced.
            if (m_meshList != null) {
                foreach (RenderableInstanceMesh m_mesh in m_meshList) {
                    m_mesh.Dispose();
                }
            }
            AssetInit assetInit = new AssetInit(eAssetType.eAssetTypeKit);
            assetInit.setFilename(Path.GetFileNameWithoutExtension(kitNames[currentIndex]));
            label.text = currentIndex.ToString() + " / " + kitNames.Length.ToString() + " : " + assetInit.getFilename();
            assetInit.setExtension("kit");
            AssetHandle asset = AssetManager.it().getAsset(assetInit);
            KitAsset asset2 = asset.getAsset<KitAsset>();
            NSMutableArray nSMutableArray = new NSMutableArray();
            asset2.generateRandomMini(ref nSMutableArray);
            m_meshList = new List<RenderableInstanceMesh>();
            // Reset so that the first mesh's Unity objects are shared again for the new kit.
            hasInitialisedMeshes = false;
            foreach (NSValue item in nSMutableArray) {
                // Here each NSValue wraps a RenderableInstanceMesh directly.
                RenderableInstanceMesh renderableInstanceMesh = (RenderableInstanceMesh)item.pointerValue();
                m_meshList.Add(renderableInstanceMesh);
            }
        }
        if (m_meshList != null) {
            // Processing pending loads lets hasMeshLoaded become true on a later frame.
            AssetManager.it().checkPendingLoads();
            // Unity objects are created once, and for the first mesh only.
            if (m_meshList[0].unityGameObject == null && m_meshList[0].hasMeshLoaded()) {
                m_meshList[0].createUnityObjects();
            }
            if (m_meshList[0].hasMeshLoaded() && !hasInitialisedMeshes) {
                // For non-combined meshes, all nodes of the first mesh are disabled, then each
                // part takes the first mesh's Unity objects and calls EnableNodes; combined meshes
                // skip this step.
                if (!(m_meshList[0] is RenderableInstanceMeshCombined)) {
                    m_meshList[0].DisableAllNodes();
                    foreach (RenderableInstanceMesh m_mesh2 in m_meshList) {
                        if (m_mesh2 != m_meshList[0]) {
                            m_mesh2.unityGameObject = m_meshList[0].unityGameObject;
                            m_mesh2.unityMeshInstanceObject = m_meshList[0].unityMeshInstanceObject;
                        }
                        m_mesh2.EnableNodes();
                    }
                }
                hasInitialisedMeshes = true;
            }
            // All parts are submitted every frame, without checking whether they have loaded.
            foreach (RenderableInstanceMesh m_mesh3 in m_meshList) {
                m_mesh3.submit(RenderableManager.it().getLayer("Object-1"), 0, 0);
            }
        }
    }
}

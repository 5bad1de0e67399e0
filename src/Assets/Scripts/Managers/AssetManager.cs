/*
 * Keeps a single reference-counted manager that hands out asset handles from a fixed table of 512
 * slots, resolves device-specific resource paths, and streams mesh asset bundles. getAsset reuses
 * a stored handle for a matching init or builds one by asset type, and stores most kinds in the
 * table through addAsset; textures, UI images and board colours are created and returned without
 * being stored. The graphics lifecycle calls walk the table to create or destroy handles in
 * asset-type order. The low-memory pass empties slots whose handle count is one. Mesh requests
 * that are not cached are queued, and checkPendingLoads must be called repeatedly to download one
 * bundle at a time and fire the queued callbacks.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

public class AssetManager
{
    /// <summary>
    /// Loaded bundles keyed by mesh name; PendingLoadMesh.Complete fills this, and freeUnityAssets
    /// unloads and clears it.
    /// </summary>
    public Dictionary<string, AssetBundle> meshBundles;
    /// <summary>
    /// Prefabs already pulled from a bundle, checked first by getOrLoadMesh.
    /// </summary>
    public Dictionary<string, GameObject> meshPrefabs;
    public NSMutableDictionary meshNodeNames;

    private static AssetManager s_singleton = null;
    /// <summary>
    /// In-flight loads keyed by "Mesh:" plus the name, so repeat requests join one load rather than
    /// queueing another.
    /// </summary>
    private Dictionary<string, PendingLoad> pendingLoads;
    /// <summary>
    /// FIFO of the same loads; only the head is downloaded, and it leaves both this list and
    /// pendingLoads once its download finishes.
    /// </summary>
    private List<PendingLoad> pendingLoadQueue;
    /// <summary>
    /// Download for the queue head, or null when none has been started.
    /// </summary>
    private WWW currentPendingLoadWWW;

    // asset handle storage

    private AssetHandle[] m_assets;
    /// <summary>
    /// One past the highest slot index in use; the scans over the table stop here instead of at
    /// 512.
    /// </summary>
    private int m_maxAssetIndex;
    /// <summary>
    /// Guard that makes a nested call to onReceivedLowMemoryWarning return at once.
    /// </summary>
    private bool m_reactingToLowMemory;

    public AssetManager()
    {
        meshBundles = new Dictionary<string, AssetBundle>();
        meshPrefabs = new Dictionary<string, GameObject>();
        meshNodeNames = new NSMutableDictionary();
        pendingLoads = new Dictionary<string, PendingLoad>();
        pendingLoadQueue = new List<PendingLoad>();
        // Every slot starts as an empty handle, so the scans can call isValid on any slot without
        // a null check.
        m_assets = new AssetHandle[(int)AnonymousEnum7.eMaxAssets];
        for (int i = 0; i < m_assets.Length; ++i)
        {
            m_assets[i] = new AssetHandle();
        }
    }

    /// <summary>
    /// Base for a queued bundle download; version is handed to the bundle cache with the url, and
    /// checkPendingLoads calls Complete once the download yields a bundle.
    /// </summary>
    private abstract class PendingLoad
    {
        public string key;
        public string url;
        public int version = 1;

        public abstract void Complete(AssetBundle bundle);
    }

    private class PendingLoadMesh : PendingLoad
    {
        public string assetName;
        public List<MeshLoadedCompletionCallback> completionCallbacks = new List<MeshLoadedCompletionCallback>();

        /// <summary>
        /// Stores the bundle under the asset name first, so it stays reachable through meshBundles
        /// even if the prefab lookup fails; on failure the error is logged and none of the
        /// callbacks run.
        /// </summary>
        public override void Complete(AssetBundle bundle)
        {
            AssetManager.it().meshBundles[assetName] = bundle;
            var assetObj = bundle.Load(assetName, typeof(GameObject));
            if (assetObj == null || !(assetObj is GameObject))
            {
                Debug.LogError("Failed to load mesh " + assetName + " from asset bundle " + url);
                return;
            }

            var mesh = (GameObject)assetObj;
            // Callbacks run in the order they were added, so the caching callback from
            // getOrLoadMesh runs before any caller's callback.
            foreach (var cb in completionCallbacks)
            {
                cb(mesh);
            }
        }
    }

    enum AnonymousEnum7
    {
        eMaxAssets = 512
    };


    /// <summary>
    /// Every call adds one reference, including the call that creates the instance, so each
    /// initialise needs a matching destroy.
    /// </summary>
    public static AssetManager initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new AssetManager();
        }

        s_singleton.addReference();
        return s_singleton;
    }

    /// <summary>
    /// Drops one reference and disposes the instance when the count reaches zero or when forced is
    /// non-zero; e.g. with three references a forced call disposes and leaves the count at two.
    /// </summary>
    public static void destroy(int forced = 0)
    {
        s_singleton.removeReference();

        if (s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            if (s_singleton != null)
            {
                s_singleton.Dispose();
            }
            s_singleton = null;
        }
    }

    /// <summary>
    /// Returns null before initialise and after the final destroy.
    /// </summary>
    public static AssetManager it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return !(s_singleton == null);
    }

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
    /// Builds a path under the persistent data folder; with a null extension the filename is used
    /// as given.
    /// </summary>
    public string getSavePath(string filename, string extension)
    {
        string targetPath = Application.persistentDataPath;

        // was a suffix supplied?
        if (extension != null)
        {
            return Path.Combine(targetPath, NSString.stringWithFormat("%.%", new object[] { filename, extension }));
        }

        return Path.Combine(targetPath, filename);
    }

    /// <summary>
    /// Reads the lowercased name plus ".xml" through its local cache copy; DTDs are parsed, but
    /// with no resolver nothing external is fetched, and no validation is done.
    /// </summary>
    public static XmlReader LoadXmlFile(string filename)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ProhibitDtd = false;
        settings.XmlResolver = null;
        settings.ValidationType = ValidationType.None;

        string path = GetCachedFilePath(filename.ToLower() + ".xml");
        return XmlReader.Create(path, settings);
    }

    /// <summary>
    /// Returns the path in the temporary cache, copying the file there from StreamingAssets on
    /// first use.
    /// </summary>
    public static string GetCachedFilePath(string path)
    {
        string cachedPath = Path.Combine(Application.temporaryCachePath, path);

        if (!File.Exists(cachedPath))
        {
            // copy from StreamingAssets to local cache
            string inputPath = Path.Combine(Application.streamingAssetsPath, path);

            // The loop below spins until the request finishes, so this call blocks the caller for
            // the whole read.
            WWW www = new WWW(inputPath);

            if (string.IsNullOrEmpty(www.error))
            {
                while (!www.isDone) { }
            }

            // When the read fails nothing is written, yet the cache path is still returned;
            // getFilePath tests File.Exists before using it.
            if (string.IsNullOrEmpty(www.error))
            {
                // Creates the matching subfolder, e.g. "xml" for "xml/foo.xml", before writing.
                string subdir = Path.Combine(Application.temporaryCachePath, Path.GetDirectoryName(path));
                if (!Directory.Exists(subdir))
                {
                    Directory.CreateDirectory(subdir);
                }
                File.WriteAllBytes(cachedPath, www.bytes);
            }
        }

        return cachedPath;
    }

    // file operations

    public static string getDeviceFilename(string filename, string extension)
    {
        // Reduces the resolved path to its bare name; a null path yields null.
        string path = getFilePath(filename, extension);
        return Path.GetFileNameWithoutExtension(path);
    }

    public static bool isScreenSmallOrDistant()
    {
        // Height over dpi is the screen height in inches; e.g. 1080 pixels at 400 dpi gives 2.7,
        // under 3, so the screen counts as small. A dpi of zero skips that test.
        return GameStartup.tvMode || Screen.height < 768 || (Screen.dpi > 0 && Screen.height / Screen.dpi < 3);
    }

    public static bool shouldUsePhoneUI()
    {
        return GameStartup.androidSystemFont || isScreenSmallOrDistant();
    }

    /// <summary>
    /// Tries the device suffixes in dims order and returns the first match in the folders for the
    /// extension, or null.
    /// </summary>
    public static string getFilePath(string filename, string extension)
    {
        // Pads try "@2x~ipad" or "~ipad", then "~ipad", then no suffix. Phones with an aspect
        // ratio above 1.6 try "~ipwide", "~iphone", then none. Other phones try "~iphone", then
        // none, then reach the null entry, which ends the search with null.
        string[] dims =
        {
            (DeviceSettings.it().getInterfaceIdiom() == eUserInterfaceIdiom.PAD) ? (DeviceSettings.it().getScreenScale() > 1.9f) ? "@2x~ipad" : "~ipad" : (DeviceSettings.it().getAspectRatio() > 1.6f) ? "~ipwide" : "~iphone",
            (DeviceSettings.it().getInterfaceIdiom() == eUserInterfaceIdiom.PAD) ? "~ipad" : (DeviceSettings.it().getAspectRatio() > 1.6f) ? "~iphone" : string.Empty,
            (DeviceSettings.it().getInterfaceIdiom() == eUserInterfaceIdiom.PAD) ? string.Empty : (DeviceSettings.it().getAspectRatio() > 1.6f) ? string.Empty : null
        };

        for (var i = 0; i < dims.Length; ++i)
        {
            string dim = dims[i];
            if (dim == null)
            {
                return null;
            }

            // "nib" means a UI prefab; the phone variant wins on every pass whenever phone UI
            // applies and that variant exists.
            if (string.Equals(extension, "nib", StringComparison.OrdinalIgnoreCase))
            {
                if (shouldUsePhoneUI() && Resources.Load("Prefabs/UI/" + filename + "~ForPhones") != null)
                {
                    return "Prefabs/UI/" + filename + "~ForPhones.prefab";
                }
                else if (Resources.Load("Prefabs/UI/" + filename + dim) != null)
                {
                    return "Prefabs/UI/" + filename + dim + ".prefab";
                }
            }
            else if (string.Equals(extension, "png", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, "jpg", StringComparison.OrdinalIgnoreCase))
            {
                // Effects textures are searched before UI textures and then the Textures root.
                if (Resources.Load("Textures/Effects/" + filename + dim) != null)
                {
                    return "Textures/Effects/" + filename + dim;
                }
                else if (Resources.Load("Textures/UI/" + filename + dim) != null)
                {
                    return "Textures/UI/" + filename + dim;
                }
                else if (Resources.Load("Textures/" + filename + dim) != null)
                {
                    return "Textures/" + filename + dim;
                }
                else if (dim.Length == 0)
                {
                    // Reached only with the empty suffix when no resource matched; the bare
                    // filename is returned unchanged.
                    return filename;
                }
            }
            else if (string.Equals(extension, "caf", StringComparison.OrdinalIgnoreCase))
            {
                if (Resources.Load("Audio/" + filename + dim) != null)
                {
                    return "Audio/" + filename + dim;
                }
            }
            else
            {
                // Other extensions ignore the suffix and look for the file in the cache under a
                // folder named after the extension, e.g. "xml/Foo.xml", then "xml/foo.xml".
                dim = string.Empty;

                string path = GetCachedFilePath(extension + "/" + filename + dim + "." + extension);
                if (File.Exists(path))
                {
                    return path;
                }
                //maybe it was already lowercase
                path = GetCachedFilePath(extension + "/" + filename.ToLower() + dim + "." + extension);
                if (File.Exists(path))
                {
                    return path;
                }
            }
        }

        return null;
    }

    public static string getFilePath(AssetInit init)
    {
        return getFilePath(init.getFilename(), init.getExtension());
    }

    /// <summary>
    /// Existing handles come back as they are, created first only when they still need creation and
    /// the init asks to wait for it.
    /// </summary>
    public AssetHandle getAsset(AssetInit init)
    {
        AssetHandle handle = getExistingAsset(init);
        if (handle.isValid())
        {
            // handle existing asset

            if (handle.needsCreation() && init.getWaitForCreation())
            {
                handle.create();
            }

            return handle;
        }

        // Texture, UI image and board colour handles are created and returned inside the switch
        // without a table slot, so later calls with the same init build new ones.
        AssetHandleData handleData = new AssetHandleData(null, init);

        switch (init.getType())
        {
            case eAssetType.eAssetTypeMesh:
                {
                    handle = new AssetHandle(handleData);
                }
                break;

            case eAssetType.eAssetTypeAnimation:
                {
                    handle = new AnimationHandle(handleData);
                }
                break;

            case eAssetType.eAssetTypeTexture:
                {
                    handle = new TextureHandle(handleData);
                    handle.create();

                    return handle;
                }

            case eAssetType.eAssetTypeUIImage:
                {
                    handle = new UIImageHandle(handleData);
                    handle.create();

                    return handle;
                }

            case eAssetType.eAssetTypeShader:
                {
                    handle = new AssetHandle(handleData);
                }
                break;

            case eAssetType.eAssetTypeKit:
                {
                    handle = new AssetHandle(handleData);
                }
                break;

            case eAssetType.eAssetTypeBoardColour:
                {
                    handle = new BoardColourHandle(handleData);
                    handle.create();

                    return handle;
                }

            case eAssetType.eAssetTypeSFX:
                {
                    handle = new SFXHandle(handleData);
                }
                break;
        }

        // Mesh, animation, shader, kit and SFX handles get a slot first and are created
        // afterwards.
        AssetHandle newHandle = addAsset(handle);
        newHandle.create();

        return newHandle;
    }

    /// <summary>
    /// Walks the used slots from the top down and empties each valid one whose handle reports a
    /// count of exactly one; m_maxAssetIndex is left unchanged.
    /// </summary>
    public virtual void onReceivedLowMemoryWarning()
    {
        if (m_reactingToLowMemory)
        {
            return;
        }

        m_reactingToLowMemory = true;

        int assetsNotFreed = 0;
        int assetsFreed = 0;
        for (int i = m_maxAssetIndex - 1; i >= 0; --i)
        {
            if (!m_assets[i].isValid())
            {
                continue;
            }

            if (m_assets[i].getRefCount() != 1)
            {
                assetsNotFreed++;
                continue;
            }

            // The slot gets a fresh empty handle rather than null, which keeps isValid callable on
            // it.
            m_assets[i] = new AssetHandle();
            assetsFreed++;
        }

        m_reactingToLowMemory = false;
    }

    /// <summary>
    /// Creates handles one asset type at a time, from the UI image value up to the shader value, so
    /// lower type values are created first. m_maxAssetIndex shrinks to one past the last slot that
    /// is valid or still holds data, or to 1 when none does.
    /// </summary>
    public void onOpenGLInitialised()
    {
        int newMaxAssetIndex = 0;
        for (int type = (int)eAssetType.eAssetTypeUIImage; type <= (int)eAssetType.eAssetTypeShader; ++type)
        {
            for (int i = 0; i < m_maxAssetIndex; ++i)
            {
                if (!m_assets[i].isValid() && m_assets[i].getData() == null)
                {
                    continue;
                }

                newMaxAssetIndex = i;

                if ((int)m_assets[i].getAssetType() != type)
                {
                    continue;
                }

                m_assets[i].create();
                continue;
            }
        }

        m_maxAssetIndex = newMaxAssetIndex + 1;
    }

    /// <summary>
    /// Frees single-reference slots first, then destroys the rest type by type in the reverse order
    /// of onOpenGLInitialised, and trims m_maxAssetIndex to one past the last valid slot.
    /// </summary>
    public void onOpenGLShutdown()
    {
        onReceivedLowMemoryWarning();

        int newMaxAssetIndex = 0;
        for (int type = (int)eAssetType.eAssetTypeShader; type >= (int)eAssetType.eAssetTypeUIImage; --type)
        {
            for (int i = 0; i < m_maxAssetIndex; ++i)
            {
                if (!m_assets[i].isValid())
                {
                    continue;
                }

                newMaxAssetIndex = i;

                if ((int)m_assets[i].getAssetType() != type)
                {
                    continue;
                }

                m_assets[i].destroy();
                continue;
            }
        }

        m_maxAssetIndex = newMaxAssetIndex + 1;
    }

    /// <summary>
    /// After the low-memory pass, destroys and recreates every remaining valid handle other than
    /// sound effects, in slot order.
    /// </summary>
    public void reloadAllAssets()
    {
        onReceivedLowMemoryWarning();

        for (int i = 0; i < m_maxAssetIndex; ++i)
        {
            if (!m_assets[i].isValid() || m_assets[i].getAssetType() == eAssetType.eAssetTypeSFX)
            {
                continue;
            }

            m_assets[i].destroy();
            m_assets[i].create();
        }
    }

    /// <summary>
    /// Nulls all 512 slots and also destroys the DeviceSettings instance.
    /// </summary>
    public virtual void Dispose()
    {
        for (int i = 0; i < (int)AnonymousEnum7.eMaxAssets; ++i)
        {
            m_assets[i] = null;
        }

        DeviceSettings.destroy(0);
    }

    /// <summary>
    /// Maps the init's type to its asset class; unmatched types give null.
    /// </summary>
    public Asset createAsset(AssetInit init)
    {
        Asset newAsset = null;
        switch (init.getType())
        {
            case eAssetType.eAssetTypeMesh:
                newAsset = new MeshAsset(init);
                break;

            case eAssetType.eAssetTypeAnimation:
                newAsset = new AnimationAsset(init);
                break;

            case eAssetType.eAssetTypeTexture:
                newAsset = new TextureAsset(init);
                break;

            case eAssetType.eAssetTypeUIImage:
                newAsset = new UIImageAsset(init);
                break;

            case eAssetType.eAssetTypeShader:
                newAsset = new ShaderAsset(init);
                break;

            case eAssetType.eAssetTypeKit:
                newAsset = new KitAsset(init);
                break;

            case eAssetType.eAssetTypeBoardColour:
                newAsset = new BoardColourAsset(init);
                break;

            case eAssetType.eAssetTypeSFX:
                newAsset = new SFXAsset(init);
                break;

            default:
                break;
        }

        return newAsset;
    }

    /// <summary>
    /// Linear search of the used slots for a valid handle whose init is not != to the given one;
    /// returns an empty, invalid handle when none matches.
    /// </summary>
    private AssetHandle getExistingAsset(AssetInit init)
    {
        for (int i = 0; i < m_maxAssetIndex; ++i)
        {
            if (!m_assets[i].isValid())
            {
                continue;
            }

            if (m_assets[i].getAssetInit() != init)
            {
                continue;
            }

            return m_assets[i];
        }

        return new AssetHandle();
    }

    /// <summary>
    /// Takes the first invalid slot and raises the high-water mark only when needed; e.g. with
    /// m_maxAssetIndex at 5, slot 2 leaves it at 5 while slot 7 sets it to 8.
    /// </summary>
    private AssetHandle addAsset(AssetHandle asset)
    {
        for (int i = 0; i < (int)AnonymousEnum7.eMaxAssets; ++i)
        {
            if (!m_assets[i].isValid())
            {
                m_assets[i] = asset;

                m_maxAssetIndex = (m_maxAssetIndex <= i) ? i + 1 : m_maxAssetIndex;

                return m_assets[i];
            }
        }

        // When all 512 slots are valid, the low-memory pass empties what it can and the search is
        // retried.
        onReceivedLowMemoryWarning();
        return addAsset(asset);
    }

    public delegate void TextureLoadedCompletionCallback(Texture2D texture);
    public delegate void MeshLoadedCompletionCallback(GameObject meshPrefab);

    /// <summary>
    /// Runs synchronously: the callback fires before returning, after trying folder A and then
    /// folder B, and it gets null when neither folder has the texture. Found textures are set to
    /// repeat.
    /// </summary>
    public void addDeferredDungeonTextureLoad(string name, TextureLoadedCompletionCallback completion)
    {
        var texture = Resources.Load<Texture2D>("Textures/DungeonTilesA/" + name);
        if (texture == null)
        {
            texture = Resources.Load<Texture2D>("Textures/DungeonTilesB/" + name);
        }
        if (texture != null)
        {
            texture.wrapMode = TextureWrapMode.Repeat;
        }
        completion(texture);
    }

    /// <summary>
    /// Looks the texture up in the bundle stored under the mesh's ref mesh name; returns null when
    /// that bundle has not been loaded.
    /// </summary>
    public UnityEngine.Texture findTextureForMesh(MeshAsset ma, string textureName)
    {
        var bundleName = ma.getRefMeshName();
        if (meshBundles.ContainsKey(bundleName))
        {
            return (UnityEngine.Texture)meshBundles[bundleName].Load(textureName, typeof(UnityEngine.Texture));
        }

        return null;
    }

    /// <summary>
    /// Answers from the prefab cache, then from an already loaded bundle, and otherwise queues a
    /// download or joins one; only the first two paths can call completion before returning.
    /// </summary>
    public void getOrLoadMesh(string name, MeshLoadedCompletionCallback completion)
    {
        if (meshPrefabs.ContainsKey(name))
        {
            completion(meshPrefabs[name]);
            return;
        }

        if (meshBundles.ContainsKey(name))
        {
            var prefab = (GameObject)meshBundles[name].Load(name);
            // If the bundle holds no such prefab, completion is not called.
            if (prefab != null)
            {
                meshPrefabs[name] = prefab;
                completion(prefab);
            }
            return;
        }

        // A request for a name already in flight adds its callback to that load.
        var key = "Mesh:" + name;
        if (pendingLoads.ContainsKey(key))
        {
            ((PendingLoadMesh)(pendingLoads[key])).completionCallbacks.Add(completion);
        }
        else
        {
            var newLoad = new PendingLoadMesh();
            // Passed with the url as the cache version to LoadFromCacheOrDownload.
            newLoad.version = 17;
            newLoad.key = key;
            newLoad.assetName = name;
            // Registered before the caller's callback, so the prefab is cached by the time the
            // caller's code runs.
            newLoad.completionCallbacks.Add((GameObject unityMeshPrefab) => {
                meshPrefabs[name] = unityMeshPrefab;
            });
            newLoad.completionCallbacks.Add(completion);
            // The url is bundlePathURL followed directly by "Meshes/", the name and ".unity3d",
            // with no separator added.
            newLoad.url = bundlePathURL + "Meshes/" + name + ".unity3d";
            pendingLoads[key] = newLoad;
            pendingLoadQueue.Add(newLoad);
        }
    }

    /// <summary>
    /// Polled repeatedly: each call finishes the head load if its download is done, then starts the
    /// next one. It returns false only when the queue was empty at the start.
    /// </summary>
    public bool checkPendingLoads()
    {
        if (pendingLoadQueue.Count == 0)
        {
            return false;
        }

        // A download that yields no bundle is logged and still dequeued, so its callbacks never
        // run.
        if (currentPendingLoadWWW != null && currentPendingLoadWWW.isDone)
        {
            if (currentPendingLoadWWW.assetBundle != null)
            {
                pendingLoadQueue[0].Complete(currentPendingLoadWWW.assetBundle);
            }
            else
            {
                Debug.LogError("Failed to load asset bundle from " + currentPendingLoadWWW.url);
            }
            pendingLoads.Remove(pendingLoadQueue[0].key);
            pendingLoadQueue.RemoveAt(0);
            currentPendingLoadWWW = null;
        }

        if (currentPendingLoadWWW == null && pendingLoadQueue.Count > 0)
        {
            // Only the head of the queue is ever downloading, so loads complete in request order.
            currentPendingLoadWWW = WWW.LoadFromCacheOrDownload(pendingLoadQueue[0].url, pendingLoadQueue[0].version);
            if (currentPendingLoadWWW.isDone)
            {
                Debug.Log("isDone");
            }
        }

        return true;
    }

    public bool hasPendingLoads()
    {
        return pendingLoadQueue.Count > 0;
    }

    private static string bundlePathURL;

    public static string[] s_filenameAdjustments = new string[3];

    /// <summary>
    /// Shared count of initialise calls not yet matched by destroy; being static, it outlives a
    /// disposed instance.
    /// </summary>
    public static int s_refCount = 0;

    /// <summary>
    /// Returns a new empty array when the file has no entry.
    /// </summary>
    public NSArray getMeshNodesForFile(string meshFileName)
    {
        return meshNodeNames.ContainsKey(meshFileName) ? (NSArray)meshNodeNames[meshFileName] : new NSArray();
    }

    /// <summary>
    /// Drops cached prefabs and unloads every bundle together with the objects loaded from it, then
    /// runs the graphics shutdown pass. It then empties the slots of mesh, animation and UI image
    /// handles and finally asks Unity to release assets no longer referenced.
    /// </summary>
    public void freeUnityAssets()
    {
        meshPrefabs.Clear();
        foreach (var kv in meshBundles)
        {
            kv.Value.Unload(true);
        }
        meshBundles.Clear();
        onOpenGLShutdown();
        for (int i = m_maxAssetIndex - 1; i >= 0; --i)
        {
            if (m_assets[i].isValid())
            {
                var at = m_assets[i].getAssetType();
                if (at == eAssetType.eAssetTypeMesh || at == eAssetType.eAssetTypeAnimation || at == eAssetType.eAssetTypeUIImage)
                {
                    m_assets[i].destroy();
                    m_assets[i] = new AssetHandle();
                }
            }
        }
        Resources.UnloadUnusedAssets();
    }
}

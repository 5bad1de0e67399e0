/*
 * Keeps the game's save slots in step with Google Play saved-game snapshots. Each slot is also
 * mirrored to a per-account local fallback file under Application.persistentDataPath.
 * StartCloudSync requests the list of cloud saves, and AvailableGameSavesLoaded then marks the
 * cloud available and resets each slot's refresh time. Reads go one at a time through
 * synchroniseFileWithReadcompletion and finish in GameDataReadFromCloud or OnOpenFailed, which
 * cache bytes in snapshotBytes and run the caller's callback. Writes are serialised through
 * savePending and saveQueue, so OnSaveResult starts the next one. Snapshot descriptions carry a
 * device/account ID and a seconds timestamp, which CheckLocalOverride compares with PlayerPrefs to
 * decide whether the local copy wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Parse;

public class CloudManager
{
    /// <summary>
    /// Slot indexes 0 to MAX_SAVE_SLOTS-1 are mapped to cloud and local names through
    /// SaveGameManager in every per-slot loop.
    /// </summary>
    private const int MAX_SAVE_SLOTS = 3;

    /// <summary>
    /// Time.timeSinceLevelLoad when the current refresh began. Slots whose saveSlotRefreshTime is
    /// older still count as loading, and 240 seconds after this value anyLoadsPending gives up.
    /// </summary>
    private float cloudRefreshTime = 0;
    /// <summary>
    /// Set by OnConflict; the anyLoadsPending timeout also waits until 20 seconds after the latest
    /// conflict.
    /// </summary>
    private float lastConflictTime = 0;
    /// <summary>
    /// User-facing message set by listing and open failures; StartCloudSync clears it at the start
    /// of each refresh.
    /// </summary>
    public string cloudErrorMessage = String.Empty;
    /// <summary>
    /// Found by name in init. It plays forward when a save sequence starts and in reverse once
    /// OnSaveResult finds the queue empty; saveArrow is shown and hidden alongside it.
    /// </summary>
    public UITweener saveView;
    public GameObject saveArrow;

    private List<PendingLoad> pendingLoads = new List<PendingLoad>();

    private int numSavesPending;

    /// <summary>
    /// Start time of the submitted save. synchroniseFileWithWrite treats a save older than 120
    /// seconds as stalled.
    /// </summary>
    private float timeSaveStarted = 0;



    /// <summary>
    /// Writes waiting behind savePending, started first-in first-out by OnSaveResult. It holds at
    /// most one entry per filename, because each new write removes queued ones with the same name
    /// before adding its own.
    /// </summary>
    private List<PendingSave> saveQueue = new List<PendingSave>();


    private NSURL m_ubiquityContainerURL = null;
    private NSFileCoordinator m_coordinator;
  
    private NSOperationQueue m_operationQueue;
    private object m_ubiquityIdentityToken = null;
    /// <summary>
    /// Set when a refresh begins. Cleared by AvailableGameSavesLoaded, by a failed StartCloudSync
    /// or by disableCloud.
    /// </summary>
    private Boolean m_isCheckingForCloud = false;
    /// <summary>
    /// True while the saved-games listing request is outstanding.
    /// </summary>
    private Boolean m_checkingForSaves = false;
    private Boolean m_cloudContainsSaves = false;
    /// <summary>
    /// Gates every read, write and delete. Only the accepting branch of AvailableGameSavesLoaded
    /// sets it true.
    /// </summary>
    private Boolean m_cloudAvailable = false;
    /// <summary>
    /// Set when the listing timed out but a local fallback exists for some slot; reads then use
    /// local data without opening snapshots.
    /// </summary>
    private bool timeoutSoDontWaitForSync = false;
    private Texture2D saveIcon;

    /// <summary>
    /// Records that a refresh was asked for while a save was pending. OnSaveResult starts the
    /// listing once the save queue is empty.
    /// </summary>
    private bool performSyncAfterSave = false;
    private bool loadPending = false;

    /// <summary>
    /// Latest known bytes per cloud slot name, taken from the local fallback, a cloud snapshot or a
    /// new write. StartCloudSync replaces the whole dictionary on each refresh.
    /// </summary>
    public Dictionary<string, byte[]> snapshotBytes = new Dictionary<string, byte[]>();
    /// <summary>
    /// One callback per slot name. It is removed and invoked once the read completes or the open
    /// fails.
    /// </summary>
    public Dictionary<string, System.Action> completionFunctions = new Dictionary<string, System.Action>();
    /// <summary>
    /// Time each slot last finished reading. The listing resets every slot to 0, so each one counts
    /// as pending until it is read again.
    /// </summary>
    public Dictionary<string, float> saveSlotRefreshTime = new Dictionary<string, float>();
    /// <summary>
    /// Slots whose snapshot must not be opened. Only the presence of a key is checked, never its
    /// value.
    /// </summary>
    public Dictionary<string, bool> suppressSyncForSlot = new Dictionary<string, bool>();

    private static int initialize_initialized = 0;
    /// <summary>
    /// The flag makes only the first call create the singleton. destroy leaves both the flag and
    /// s_singleton set, so a later call does not rebuild it.
    /// </summary>
    public static void initialize()
    {
        if (initialize_initialized == 0)
        {
            initialize_initialized = 1;
            GlobalMembersCloudManager.s_singleton = new CloudManager().init();
        }
    }
    
    /// <summary>
    /// Calls release on the existing instance but keeps the static reference, so manager() still
    /// returns it afterwards.
    /// </summary>
    public static void destroy()
    {
        if (GlobalMembersCloudManager.s_singleton != null)
        {
            GlobalMembersCloudManager.s_singleton.release();
        }
    }


    public static CloudManager manager()
    {
        return GlobalMembersCloudManager.s_singleton;
    }

    public void release()
    {




    }

    /// <summary>
    /// Also stays true while any slot read from the current refresh is outstanding, so callers can
    /// wait on both the listing and the per-slot loads.
    /// </summary>
    public virtual bool isCheckingForCloud()
    {
        return m_isCheckingForCloud || anyLoadsPending();
    }
    public virtual bool syncInProgress()
    {
        return m_checkingForSaves || anyLoadsPending();
    }
    public virtual bool cloudAvailable()
    {
        return m_cloudAvailable;
    }

    /// <summary>
    /// Reads the live listing held by the saved-games manager rather than the cached
    /// m_cloudContainsSaves flag.
    /// </summary>
    public virtual bool cloudContainsSaves()
    {
        return SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count > 0;
    }

    /// <summary>
    /// Only marks a check as started; a second call while the flag is set does nothing.
    /// </summary>
    public virtual void checkForCloudSupport()
    {
        if (m_isCheckingForCloud)
        {
            return;
        }

        m_isCheckingForCloud = true;




    }





    /// <summary>
    /// Reports true while any slot's last read predates the current refresh. For example, with a
    /// refresh at 10 s, the listing sets every slot to 0, so the slots are pending. Once slot 0
    /// finishes at 12 s, it is no longer older than 10. Slots that have no entry yet, such as
    /// before the listing returns, do not count.
    /// </summary>
    public bool anyLoadsPending()
    {

        //Sometimes, for reasons unknown, GPGS just hangs and the load results are not returned.
        //The timeout allows the opening screen to return to the home screen after waiting a while.
        if (Time.timeSinceLevelLoad > cloudRefreshTime + 240f && Time.timeSinceLevelLoad > lastConflictTime + 20f)
        {
            // Timeout example: with a refresh at 10 s and no conflict, at 250.1 s both tests pass.
            // Clearing loadInProgress lets the next read start at once instead of queueing behind
            // a load that never returned.
            loadInProgress = null;
            pendingLoads.Clear();
            return false;
        }
        for (int i = 0; i < MAX_SAVE_SLOTS; i++)
        {
            string filename = SaveGameManager.it().getSlotNameCloud(i);
            if (saveSlotRefreshTime.ContainsKey(filename) && saveSlotRefreshTime[filename] < cloudRefreshTime)
            {
                return true;
            }

        }




        return false;

    }

    /// <summary>
    /// Missing, null and empty entries all come back as null, so callers need only one null check.
    /// </summary>
    public byte[] getCloudSaveBytes(string name)
    {
        if (!snapshotBytes.ContainsKey(name) ) return null;
        if (snapshotBytes[name] == null || snapshotBytes[name].Length == 0 ) return null;
        return snapshotBytes[name];
    }


    /// <summary>
    /// Overwrites each local slot file that has non-empty cached cloud bytes and skips the other
    /// slots. Exceptions from File.WriteAllBytes reach the caller.
    /// </summary>
    public void CopyCloudSavesToLocal()
    {
        for (int i = 0; i < MAX_SAVE_SLOTS; i++)
        {

            string cloudname = SaveGameManager.it().getSlotNameCloud(i);

            if (snapshotBytes.ContainsKey(cloudname) && snapshotBytes[cloudname] != null && snapshotBytes[cloudname].Length > 0)
            {
                UnityEngine.Debug.Log("Copying " + cloudname + " from cloud to local");

                string filename = Path.Combine(Application.persistentDataPath, SaveGameManager.it().getSlotNameLocal(i) );
                
                
                    
                File.WriteAllBytes(filename ,snapshotBytes[cloudname]);
                
            }
        }
    }

    /// <summary>
    /// Decides whether the local fallback should win over a snapshot whose description was written
    /// by synchroniseFileWithWriteIgnoreQueue, in the form "… ID:&lt;device id&gt;&lt;account&gt;
    /// TS:&lt;seconds&gt; ". It first moves an unscoped SaveTime key to the account-scoped key when
    /// the description shows the same device and account, and it drops the unscoped key either way.
    /// It returns true only when the local timestamp is newer enough and the local fallback file
    /// exists.
    /// </summary>
    public bool CheckLocalOverride(string description, string filename)
    {
        try
        {
            if (PlayerPrefs.HasKey("SaveTime" + filename))
            {
                if (description.Contains("ID:" + PlayerPrefs.GetString("anonymousTrackingID") + SA_Singleton<GooglePlayManager>.instance.currentAccount))
                {
                    //Data was modified on this same machine, so transfer the settings to our user specific version
                    PlayerPrefs.SetString("SaveTime" + filename + SA_Singleton<GooglePlayManager>.instance.currentAccount, PlayerPrefs.GetString("SaveTime" + filename));
                }
                PlayerPrefs.DeleteKey("SaveTime" + filename);
            }


            if (PlayerPrefs.HasKey("anonymousTrackingID") && PlayerPrefs.HasKey("SaveTime" + filename + SA_Singleton<GooglePlayManager>.instance.currentAccount) && description.Contains(" TS:"))
            {

                bool sameSource = description.Contains("ID:" + PlayerPrefs.GetString("anonymousTrackingID") + SA_Singleton<GooglePlayManager>.instance.currentAccount);
                long localTS = long.Parse(PlayerPrefs.GetString("SaveTime" + filename + SA_Singleton<GooglePlayManager>.instance.currentAccount, "0"));


                // The value starts just after the 4-character " TS:" marker and runs to the next
                // space, which the writer appends. Example: "… TS:1234 " yields "1234".
                int start = description.IndexOf(" TS:") + 4;
                long cloudTS = long.Parse(description.Substring(start, description.IndexOf(" ", start) - start));

                Debug.Log("Local timestamp: " + localTS + " snapshot timestamp: " + cloudTS);

                // A save from this device and account wins if it is newer at all; a save from
                // elsewhere must be more than 30*60 = 1800 seconds newer. Example: cloud 1000 with
                // local 2500 from another source gives 2500 > 2800, which is false, so the cloud
                // copy is used. Local 2801 would override.
                if ((sameSource && localTS > cloudTS) || localTS > cloudTS + 30 * 60)
                {


                    Debug.Log("Using local override for " + filename + " same source: " + sameSource);

                    string path = Application.persistentDataPath;

                    string filePathGPG = Path.Combine(path, filename + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());

                    if (File.Exists(filePathGPG))
                    {
                        return true;
                    }
                }
            }
        }
        catch
        {

        }

        // A missing key, a bad number or a missing space after the timestamp throws inside the try
        // and ends here, so the cloud copy is used.
        return false;


    }


    /// <summary>
    /// Handles a loaded snapshot. If retrySaveAfterLoad is set while a save is pending and no read
    /// is in flight, it resubmits that save and returns without touching the cache or the read
    /// queue.
    /// </summary>
    public void GameDataReadFromCloud(GP_SpanshotLoadResult result)
    {
        //Successful snapshot read

        UnityEngine.Debug.Log("GameDataReadFromCloud snapshot title: " + result.Snapshot.meta.Title + " modified: " + result.Snapshot.meta.LastModifiedTimestamp.ToString() + "length: " + (result.Snapshot.bytes != null ? result.Snapshot.bytes.Length.ToString() : "null"));
        if (retrySaveAfterLoad && savePending != null && loadInProgress == null)
        {
            UnityEngine.Debug.Log("Retrying save after conflict for: " + savePending.filename);
            synchroniseFileWithWriteIgnoreQueue(savePending);
            try
            {
                ParseAnalytics.TrackEventAsync("RetrySaveAfterConflict", new System.Collections.Generic.Dictionary<string, string>());
            }
            catch
            {

            }
            retrySaveAfterLoad = false;
            return;
        }

        string path = Application.persistentDataPath;
        // Per-account fallback path, made of the slot title plus the hash code of the account
        // string. Reads, writes and deletes build the same path.
        string filePathGPG = Path.Combine(path, result.Snapshot.meta.Title + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());


        bool usingLocalFile = false;

        bool emptySnapshot = (result.Snapshot.bytes == null || result.Snapshot.bytes.Length == 0);
        bool deletedData = false;

        if (result.Snapshot.meta.Description.StartsWith("Deleted data"))
        {
            deletedData = true;
        }

        // An empty snapshot with a local fallback keeps the fallback bytes that the read request
        // already cached, unless the snapshot marks a deletion. An empty snapshot without a
        // fallback goes to the else branch and caches an empty array, which getCloudSaveBytes
        // reports as null.
        if ((File.Exists(filePathGPG)) && emptySnapshot)
        {

            if (deletedData)
            {
                snapshotBytes.Remove(result.Snapshot.meta.Title);
            }


        }
        else
        {


            // When the local copy wins, the fallback bytes cached by
            // synchroniseFileWithReadcompletion stay in place; otherwise the cloud bytes replace
            // them.
            if (CheckLocalOverride(result.Snapshot.meta.Description, result.Snapshot.meta.Title))
            {
                usingLocalFile = true;

            }
            else
            {

                snapshotBytes[result.Snapshot.meta.Title] = result.Snapshot.bytes;

            }

        }






        try
        {

            ParseAnalytics.TrackEventAsync("GameDataReadFromCloud", new System.Collections.Generic.Dictionary<string, string> { { "name", result.Snapshot.meta.Title }, { "sizeKB", result.Snapshot.bytes == null ? "0" : (result.Snapshot.bytes.Length / 1024).ToString() }, { "emptySnapshot", emptySnapshot.ToString() }, { "useLocalOverride", usingLocalFile.ToString() }, { "deletedData", deletedData.ToString() } });
        }
        catch { }

        // Marks this slot as read for the current refresh, so anyLoadsPending stops counting it.
        saveSlotRefreshTime[result.Snapshot.meta.Title] = Time.timeSinceLevelLoad;


        if (completionFunctions.ContainsKey(result.Snapshot.meta.Title))
        {


            // The entry is removed before the call so the callback can register a new handler for
            // the same slot. loadInProgress is still set during the call, so a read the callback
            // requests is queued and then started just below.
            System.Action del = completionFunctions[result.Snapshot.meta.Title];
            completionFunctions.Remove(result.Snapshot.meta.Title);

            del();
        }
        else
        {
            UnityEngine.Debug.Log("No completion function for " + result.Snapshot.meta.Title);
        }

        // The in-flight marker must be cleared before the next queued read starts. Otherwise
        // synchroniseFileWithReadcompletion would just queue that read again.
        if (loadInProgress != null)
        {
            loadInProgress = null;
        }

        if (pendingLoads.Count > 0)
        {

            PendingLoad pl = pendingLoads[0];
            pendingLoads.RemoveAt(0);
            synchroniseFileWithReadcompletion(pl.fileName, pl.completionHandler, pl.readOnly);

        }


    }

    /// <summary>
    /// The one outstanding snapshot read, or null when none is in flight.
    /// </summary>
    PendingLoad loadInProgress = null;
    /// <summary>
    /// The save most recently submitted. OnSaveResult sets it back to null once the queue drains.
    /// </summary>
    PendingSave savePending = null;


    /// <summary>
    /// When true, the next loaded snapshot with no read in flight resubmits savePending instead of
    /// being processed as a read.
    /// </summary>
    bool retrySaveAfterLoad = false;


    /// <summary>
    /// The result message goes to analytics only; success and failure advance the queue the same
    /// way. With saves still queued, the next one is submitted. Otherwise a deferred listing is
    /// started, savePending is cleared and the saving indicator is hidden.
    /// </summary>
    public void OnSaveResult(GP_SpanshotSaveResult result)
    {
        try
        {
            ParseAnalytics.TrackEventAsync("OnSaveResult", new System.Collections.Generic.Dictionary<string, string> { { "result", result.message } });
        }
        catch { }

        if (saveQueue.Count > 0)
        {
            PendingSave saveToComplete = saveQueue[0];
            saveQueue.RemoveAt(0);
            synchroniseFileWithWriteIgnoreQueue(saveToComplete);
        }
        else
        {
            if (performSyncAfterSave)
            {
                performSyncAfterSave = false;
                SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadAvailableSavedGames();
            }


            savePending = null;

            // While the forward tween is still playing, the reverse is deferred to its finish so
            // the indicator completes its forward motion. The handler clears itself so it runs
            // once.
            if (saveView.enabled && saveView.direction == AnimationOrTween.Direction.Forward)
            {
                saveView.SetOnFinished(new EventDelegate(delegate
                {
                    saveView.PlayReverse();
                    saveView.onFinished.Clear();

                    saveArrow.SetActive(false);
                }));
            }
            else
            {
                saveView.PlayReverse();
                saveArrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles a snapshot that failed to open. The slot is marked read and the local fallback is
    /// kept when it exists; without one, the cached bytes and the upload marker are dropped. In
    /// both cases the callback runs and the read queue advances.
    /// </summary>
    public void OnOpenFailed(string name, string error)
    {

        UnityEngine.Debug.Log("OnOpenFailed " + name + " error " + error);
        try
        {
            ParseAnalytics.TrackEventAsync("OnOpenFailed", new System.Collections.Generic.Dictionary<string, string> { { "name", name }, { "error", error } });
        }
        catch { }
        //Snapshot failed open, so use local fallback

        if (!String.IsNullOrEmpty(name))
        {
            saveSlotRefreshTime[name] = Time.timeSinceLevelLoad;

            string path = Application.persistentDataPath;
            string filePathGPG = Path.Combine(path, name + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());

            if (File.Exists(filePathGPG))
            {
                int numericCode = 0;
                // A non-numeric error leaves numericCode at 0. The enum name replaces the raw text
                // only when the number is a defined GP_GamesStatusCodes value.
                int.TryParse(error, out numericCode);

                string cloudErrorMessageDetail = error;

                if (Enum.IsDefined(typeof(GP_GamesStatusCodes), numericCode))
                    cloudErrorMessageDetail = ((GP_GamesStatusCodes)numericCode).ToString();

                if (!PlayerPrefs.HasKey("LocalReadyForUpload" + name + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode()))
                {
                    //Don't display conflicts before first upload, since conflicts are automatically resolved in a non-destructive way and this will prevent the player seeing a
                    //conflict notification during their first save, confusing them.   (Conflicts only otherwise arise for timeout errors or save game conflicts)

                    if (numericCode == 4004)
                    {
                        // Code 4004 also puts the slot in suppressSyncForSlot, so later reads of
                        // it skip opening until AvailableGameSavesLoaded or StartCloudSync resets
                        // that set.
                        suppressSyncForSlot[name] = true;
                        cloudErrorMessage = "Failed to resolve conflicts in Saved Games.  You may still play using local backups, but this may not be up to date if you have played on other devices.";
                    }
                    else
                        cloudErrorMessage = "Could not load cloud save (error: " + cloudErrorMessageDetail + "), using last local backup which may not be up to date";
                }
                Debug.Log("Open failed (" + error + "), using local fallback");
            }
            else
            {
                if (PlayerPrefs.HasKey("LocalReadyForUpload" + name + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode()))
                {
                    PlayerPrefs.DeleteKey("LocalReadyForUpload" + name + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());
                }
                // Without a fallback, the slot ends up with no cached bytes, so getCloudSaveBytes
                // returns null for it.
                snapshotBytes.Remove(name);
            }


            if (completionFunctions.ContainsKey(name))
            {


                System.Action del = completionFunctions[name];
                completionFunctions.Remove(name);

                del();
            }

            // Unlike GameDataReadFromCloud, this handler starts the next queued read only when a
            // read was marked in flight.
            if (loadInProgress != null)
            {
                loadInProgress = null;

                if (pendingLoads.Count > 0)
                {

                    PendingLoad pl = pendingLoads[0];
                    pendingLoads.RemoveAt(0);
                    synchroniseFileWithReadcompletion(pl.fileName, pl.completionHandler, pl.readOnly);

                }
            }


        }
    }

    //Cloud save listed as being in conflict
    private void OnConflict(GP_SnapshotConflict result)
    {

        GP_Snapshot snapshot = result.Snapshot;
        GP_Snapshot conflictingSnapshot = result.ConflictingSnapshot;

        try
        {
            ParseAnalytics.TrackEventAsync("OnConflict", new System.Collections.Generic.Dictionary<string, string> { { "snapshotName", snapshot.meta.Title }, { "sameSnapshot", conflictingSnapshot.meta.Description.Contains("(" + snapshot.meta.Title + ")").ToString() } });
        }
        catch { }

        UnityEngine.Debug.Log("Conflict Detected: " + snapshot.meta.Title + " " + snapshot.meta.LastModifiedTimestamp.ToString() + " " + snapshot.meta.Description.ToString() + " and: " + conflictingSnapshot.meta.Title + " " + conflictingSnapshot.meta.Description.ToString() + " " + conflictingSnapshot.meta.LastModifiedTimestamp.ToString());
        lastConflictTime = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Does nothing while the cloud is unavailable, and the handler is not called then. Only one
    /// snapshot read runs at a time, and later requests wait in pendingLoads. Local fallback bytes
    /// are cached first, so the caller sees them if the open is skipped, fails or is overridden.
    /// Otherwise the callback runs later from GameDataReadFromCloud or OnOpenFailed, or runs at
    /// once when opening is skipped.
    /// </summary>
    public virtual void synchroniseFileWithReadcompletion(string filename, System.Action completionHandler, Boolean readOnly)
    {
        if (!m_cloudAvailable)
        {
            return;
        }

        if(loadInProgress != null )
        {
            pendingLoads.Add(new PendingLoad(filename, completionHandler, readOnly));
            
            return;
        }

        bool safeToOpen = false;
        foreach (var save in SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves)
        {
            if (string.Equals(save.Title, filename, StringComparison.InvariantCultureIgnoreCase))
            {
                safeToOpen = true;
            }
        }

        safeToOpen = true;  //Just always try and open and accept the results, on Android

        // Opening is skipped when the listing timed out with a local fallback present, or when
        // this slot's open failed with code 4004 in this refresh.
        if (timeoutSoDontWaitForSync || suppressSyncForSlot.ContainsKey(filename))
        {
            safeToOpen = false;
        }

        string path = Application.persistentDataPath;
        string filePathGPG = Path.Combine(path, filename + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());
        if (File.Exists(filePathGPG))
        {
            Debug.Log("Local fallback present: " + filePathGPG);

            snapshotBytes[filename] = File.ReadAllBytes(filePathGPG);
        }



        if (safeToOpen)
        {
            // The handler is registered and loadInProgress is set before the load request, so a
            // completion event fires into consistent state.
            completionFunctions[filename] = completionHandler;

            UnityEngine.Debug.Log("Requesting load of " + filename + " completionHandler: " + completionHandler.ToString());


            loadInProgress = new PendingLoad(filename, completionHandler, readOnly);

            SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadSpanshotByName(filename);

        }
        else
        {
            // The skipped slot counts as read at once, and the callback runs synchronously with
            // whatever bytes are cached.
            saveSlotRefreshTime[filename] = Time.timeSinceLevelLoad;
            completionHandler();

        }

    }

    /// <summary>
    /// Ignores writes while the cloud is unavailable and writes with no data. The new bytes are
    /// cached at once so reads see them before the upload finishes; the cache holds the caller's
    /// array, while each queued save gets its own copy.
    /// </summary>
    public virtual void synchroniseFileWithWrite(string filename, byte[] fileData, long playTime)
    {
        if (!m_cloudAvailable)
        {
            return;
        }

        if (fileData == null || fileData.Length == 0)
        {
            return;
        }



        
        
        snapshotBytes[filename] = fileData;
        

        if (savePending != null)
        {
            //Don't queue up multiple saves

            //Remove any queued saves (e.g. autosaves when actively playing the game) in the queue
            saveQueue.RemoveAll(ps => ps.filename == filename);

            // Example: a save started at 100 s and a write at 221 s give 121 > 120, so
            // saveQueue[0] is submitted now and replaces savePending. If another slot's save was
            // already queued, that save starts and this one waits.
            if (Time.timeSinceLevelLoad - timeSaveStarted > 120)
            {
                //Save in progress for 2 minutes - something might have timed out, so start a new save
                PendingSave p = new PendingSave(filename, new byte[fileData.Length], playTime);
                Array.Copy(fileData, p.fileData, fileData.Length);

                saveQueue.Add(p);

                //Start new save 
                PendingSave saveToComplete = saveQueue[0];
                saveQueue.RemoveAt(0);
                synchroniseFileWithWriteIgnoreQueue(saveToComplete);
            }
            else
            {
                //queue save to occur when in progress save is completed
                PendingSave p = new PendingSave(filename, new byte[fileData.Length], playTime);
                Array.Copy(fileData, p.fileData, fileData.Length);
                saveQueue.Add(p);
            }





        }
        else
        {
            PendingSave p = new PendingSave(filename, new byte[fileData.Length], playTime);
            Array.Copy(fileData, p.fileData, fileData.Length);



            // The indicator is started only when a new save sequence begins. Queued saves keep it
            // showing until OnSaveResult drains the queue.
            saveView.PlayForward();
            saveArrow.SetActive(true);

            synchroniseFileWithWriteIgnoreQueue(p);
        }
    }

    /// <summary>
    /// Submits one save and makes it savePending. It stamps the start time, writes the local
    /// fallback, stores the account-scoped SaveTime and creates the snapshot whose description
    /// CheckLocalOverride later parses. A failed local write is logged and the upload still goes
    /// ahead.
    /// </summary>
    private void synchroniseFileWithWriteIgnoreQueue(PendingSave ps)
    {

        string filename = ps.filename;
        byte[] fileData = ps.fileData;
        long playTime= ps.playTime;
        savePending = ps;

        timeSaveStarted = Time.timeSinceLevelLoad;

        // The device identifier is stored once, so the ID embedded in descriptions matches on
        // later runs.
        if (!PlayerPrefs.HasKey("anonymousTrackingID"))
        {
            PlayerPrefs.SetString("anonymousTrackingID", SystemInfo.deviceUniqueIdentifier);
        }

        var currentTime = DateTime.UtcNow;
        // Seconds since a fixed UTC epoch. The same value goes into PlayerPrefs and the TS: field
        // so the comparisons in CheckLocalOverride use one scale; the readable local date in the
        // description is never parsed.
        var totalTime = currentTime - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);


        try
        {
            string path = Application.persistentDataPath;
            string filePathGPG = Path.Combine(path, filename + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());

            File.WriteAllBytes(filePathGPG, fileData);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Error in writing local file: " + e.ToString());
            try
            {
                ParseAnalytics.TrackEventAsync("ErrorWritingLocal", new System.Collections.Generic.Dictionary<string, string> { { "file", filename }, { "exception", e.ToString() } });
            }
            catch { }
        }


        try
        {
            PlayerPrefs.SetString("SaveTime" + filename + SA_Singleton<GooglePlayManager>.instance.currentAccount, ((long)totalTime.TotalSeconds).ToString());

            // The space after the TS value is required, because CheckLocalOverride finds the end
            // of the number by searching for the next space.
            string description = "Saved data at: " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss") + " (" + filename + ") " + "ID:" + PlayerPrefs.GetString("anonymousTrackingID") + SA_Singleton<GooglePlayManager>.instance.currentAccount + " TS:" + ((long)totalTime.TotalSeconds).ToString() + " ";

            SA_Singleton<GooglePlaySavedGamesManager>.instance.CreateNewSnapshot(filename, description, this.saveIcon, fileData,playTime);

            try
            {
                ParseAnalytics.TrackEventAsync("CreateNewSnapshot", new System.Collections.Generic.Dictionary<string, string> { { "file", filename }, { "sizeKB", (fileData.Length / 1024).ToString() } });
            }
            catch { }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Error in creating snapshot: " + e.ToString());
            try
            {
                ParseAnalytics.TrackEventAsync("ErrorCreatingSnapshot", new System.Collections.Generic.Dictionary<string, string> { { "file", filename }, { "exception", e.ToString() } });
            }
            catch { }
        }
    }

    /// <summary>
    /// Removes the cached bytes and the local fallback, then uploads an empty snapshot whose
    /// "Deleted data" description GameDataReadFromCloud recognises. This path bypasses savePending,
    /// saveQueue and the SaveTime keys.
    /// </summary>
    public virtual void synchroniseFileWithDelete(string filename)
    {
        if (!m_cloudAvailable)
        {
            return;
        }

        snapshotBytes.Remove(filename);



        string path = Application.persistentDataPath;
        string filePathGPG = Path.Combine(path, filename+SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());

        if (File.Exists(filePathGPG))
        {
            File.Delete(filePathGPG);
        }


        string description = "Deleted data at: " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss") + " (" + filename + ")";

        SA_Singleton<GooglePlaySavedGamesManager>.instance.CreateNewSnapshot(filename, description, this.saveIcon, new byte[0],0);

    }

    /// <summary>
    /// Marks a check as started and notifies the opening screen when it is the current view. The
    /// listing itself is not requested here.
    /// </summary>
    public void InitiateCloudRefresh()
    {
        m_isCheckingForCloud = true;
        if (GameControl.isActive())
        {
            GameViewController gvc = GameControl.it().getCurrentGameViewController();
            if (gvc is OpeningScreenController)
            {
                OpeningScreenController osc = (OpeningScreenController)gvc;
                osc.onCloudEnabled();
            }
        }

    }

    /// <summary>
    /// Resets all per-refresh state and records cloudRefreshTime. If sign-in succeeded, it requests
    /// the saved-games listing, which is deferred to OnSaveResult while a save is pending. If it
    /// cannot start, every checking flag is cleared and the cloud is marked unavailable.
    /// </summary>
    void StartCloudSync()
    {
        m_isCheckingForCloud = true;

        // New dictionaries discard the handlers of reads still in flight; when such a read
        // completes, it finds no handler and only logs.
        snapshotBytes = new Dictionary<string, byte[]>();
        completionFunctions = new Dictionary<string, System.Action>();
        saveSlotRefreshTime = new Dictionary<string, float>();
        suppressSyncForSlot = new Dictionary<string, bool>();
        cloudErrorMessage = String.Empty;

        bool success = false;
        cloudRefreshTime = Time.timeSinceLevelLoad;
        m_checkingForSaves = true;
        if (GKLocalPlayer.androidSigninSuccessful)
        {
            try
            {
                if(savePending != null)
                {
                    performSyncAfterSave = true;
                }
                else
                {
                    performSyncAfterSave = false;
                    SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadAvailableSavedGames();
                }
                success = true;
            }
            catch
            {
            }
        }

        if (!success)
        {
            UnityEngine.Debug.Log("Failed to get available cloud saves: maybe not signed in?");
            m_isCheckingForCloud = false;
            m_cloudAvailable = false;
            m_checkingForSaves = false;
        }
    }

    /// <summary>
    /// Same notification as InitiateCloudRefresh, but it starts the sync first and calls
    /// GameControl.it() without the isActive check.
    /// </summary>
    public void RefreshCloudSaves()
    {
        StartCloudSync();



        GameViewController gvc = GameControl.it().getCurrentGameViewController();
        if (gvc is OpeningScreenController)
        {
            OpeningScreenController osc = (OpeningScreenController)gvc;
            osc.onCloudEnabled();
        }



    }

    /// <summary>
    /// Requires a scene object named SavingBackground with a UITweener and a child named
    /// SavingArrow; otherwise the lookups throw. The handlers attach to static events of
    /// GooglePlaySavedGamesManager.
    /// </summary>
    private CloudManager init()
    {
        SaveGameManager.initialise();

        m_ubiquityContainerURL = null;
        m_isCheckingForCloud = false;
        m_cloudContainsSaves = false;
        m_cloudAvailable = false;
        m_ubiquityIdentityToken = null;

        saveIcon = (Texture2D)Resources.Load("Textures/SaveIcon");

        //Find tweening object
        saveView = GameObject.Find("SavingBackground").GetComponent<UITweener>();
        saveArrow = (GameObject)saveView.transform.FindChild("SavingArrow").gameObject;
        
        

        GooglePlaySavedGamesManager.ActionGameSaveLoaded += GameDataReadFromCloud;
        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += AvailableGameSavesLoaded;
        GooglePlaySavedGamesManager.ActionConflict += OnConflict;
        GooglePlaySavedGamesManager.ActionOpenFailed += OnOpenFailed;
        GooglePlaySavedGamesManager.ActionGameSaveResult += OnSaveResult;

        return this;
    }

    /// <summary>
    /// Accepts the listing on success, on stale data with at least one save, or on a timeout. It
    /// then resets every slot's refresh time, sets m_cloudAvailable and tells SaveGameManager when
    /// the cloud feature is on. Any other result marks the cloud unavailable and sets an error
    /// message.
    /// </summary>
    private void AvailableGameSavesLoaded(GooglePlayResult res)
    {
        try
        {
            ParseAnalytics.TrackEventAsync("AvailableGameSavesLoaded", new System.Collections.Generic.Dictionary<string, string> { { "res", res.message }, { "numberSaves", SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count.ToString() } });
        }
        catch { }
        m_checkingForSaves = false;




        //for the moment just do syncs individually, and ignore cloudContainsSaves as just read individually


        timeoutSoDontWaitForSync = false;

        suppressSyncForSlot = new Dictionary<string, bool>();

        // The failure cases are matched by comparing res.message with the status enum names as
        // text.
        if (res.isSuccess || (res.message == GP_GamesStatusCodes.STATUS_NETWORK_ERROR_STALE_DATA.ToString() && SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count > 0) || res.message == GP_GamesStatusCodes.STATUS_TIMEOUT.ToString())
        {
            if (!res.isSuccess)
            {
                Debug.LogError("Google Play Available Save Games error: " + res.message);

                if (res.message == GP_GamesStatusCodes.STATUS_TIMEOUT.ToString())
                {
                    string path = Application.persistentDataPath;
                    for (int i = 0; i < MAX_SAVE_SLOTS; i++)
                    {
                        string fname =  SaveGameManager.it().getSlotNameCloud(i);
                        string filePathGPG = Path.Combine(path, fname + SA_Singleton<GooglePlayManager>.instance.currentAccount.GetHashCode());
                        // A single slot with a local fallback is enough to switch every read in
                        // this refresh to local data.
                        if (File.Exists(filePathGPG))
                        {
                            cloudErrorMessage = "Timeout syncing cloud saves, using local backups instead.   To access the latest cloud saves please ensure you are connected to the internet, or try restarting your device.";
                            timeoutSoDontWaitForSync = true;
                        }

                    }

                    if (!timeoutSoDontWaitForSync)
                        cloudErrorMessage = "Timeout syncing cloud saves.   To access the latest cloud saves please ensure you are connected to the internet, or try restarting your device.";
                }

            }

            

            for (int i = 0; i < MAX_SAVE_SLOTS; i++)
            {
                // Zero is older than any positive cloudRefreshTime, so each slot reports as
                // pending until its read completes.
                saveSlotRefreshTime[SaveGameManager.it().getSlotNameCloud(i)] = 0;
            }

            m_cloudContainsSaves = SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count > 0;
            foreach (GP_SnapshotMeta ssm in SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves)
            {
                UnityEngine.Debug.Log("name: " + ssm.Title + " description: " + ssm.Description + " modified: " + ssm.LastModifiedTimestamp.ToString());

            }


            m_cloudAvailable = true;
            if (GameSettings.it().getFeature(eFeature.eFeatureCloud))
            {
                SaveGameManager.it().onCloudEnabled(res.isSuccess);
            }
        }
        else
        {
            Debug.LogError("Google Play Available Save Games error: " + res.message);
            cloudErrorMessage = "Could not load cloud saves (error: " + res.message + "), using local save files instead.   To access your cloud saves please ensure you are connected to the internet, or try restarting the app.";
            m_cloudAvailable = false;
        }

        // Cleared on every branch, so isCheckingForCloud then depends only on the per-slot reads.
        m_isCheckingForCloud = false;

    }

    private void dealloc()
    {
        SaveGameManager.destroy(0);
    }

    //Don't use the cloud, for example in the case of a non-signed in iCloud account
    private void disableCloud()
    {
        if (m_ubiquityContainerURL != null)
        {
            m_ubiquityContainerURL = null;
        }

        GameSettings.it().setFeatureEnabled(eFeature.eFeatureCloud, false);
        SaveGameManager.it().onCloudDisabled();
        m_isCheckingForCloud = false;

    }

    private void resolveFileConflicts()
    {
        throw new System.Exception();
    }

    private void resolveFileConflict(NSURL url)
    {
        throw new System.Exception();
    }

    private NSURL presentedItemURL()
    {
        return m_ubiquityContainerURL;
    }

    private NSOperationQueue presentedItemOperationQueue()
    {
        return m_operationQueue;
    }

    private void presentedSubitemDidChangeAtURL(NSURL url)
    {
        throw new System.Exception();
    }

    private void presentedSubitemAtURLdidResolveConflictVersion(NSURL url, NSFileVersion version)
    {
        throw new System.Exception();
    }

    private void presentedSubitemAtURLdidLoseVersion(NSURL url, NSFileVersion version)
    {
    }

    private void presentedSubitemAtURLdidGainVersion(NSURL url, NSFileVersion version)
    {
        throw new System.Exception();
    }

    private void presentedSubitemDidAppearAtURL(NSURL url)
    {
    }

    private void presentedSubitemAtURLdidMoveToURL(NSURL oldURL, NSURL newURL)
    {
    }

    /// <summary>
    /// The handler is invoked at once with null.
    /// </summary>
    private void accommodatePresentedSubitemDeletionAtURLcompletionHandler(NSURL url, System.Action<object> completionHandler)
    {
        completionHandler(null);
    }

    private void onCloudUserChanged()
    {

        // Has no effect while a check is already flagged as running.
        checkForCloudSupport();
    }

    /// <summary>
    /// Save parameters held until the save is submitted. The callers in this class pass a freshly
    /// copied array.
    /// </summary>
    class PendingSave
    {
        public string filename;
        public byte[] fileData;
        public long playTime;

        public PendingSave(string fn, byte[] data, long pt)
        {
            filename = fn;
            fileData = data;
            playTime = pt;
        }
    }

    /// <summary>
    /// Read request waiting in pendingLoads or marked in flight. readOnly is only passed through
    /// when the read is started again.
    /// </summary>
    class PendingLoad
    {
        public string fileName;
        public Action completionHandler;
        public Boolean readOnly;

        public PendingLoad(string fn, Action comp, Boolean ro)
        {
            fileName = fn;
            completionHandler = comp;
            readOnly = ro;
        }
    }

}

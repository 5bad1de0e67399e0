using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;

/// <summary>
/// Reference-counted singleton for three save slots. The local and cloud file names at the same
/// index belong to the same slot.
/// </summary>
public class SaveGameManager
{
	// Singleton static methods
	private static SaveGameManager s_singleton = null;
	/// <summary>
	/// Static, so the count is kept when the singleton is replaced.
	/// </summary>
	public static int s_refCount = 0;

	public static SaveGameManager initialise()
	{
		if (s_singleton == null)
			s_singleton = new SaveGameManager();
		s_singleton.addReference();
		return s_singleton;
	}
	
	/// <summary>
	/// Decrements the count first. A non-zero forced disposes regardless of the count.
	/// </summary>
	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			if (s_singleton != null)
				s_singleton.Dispose();
			s_singleton = null;
		}
	}
	
	public static SaveGameManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}
	
	// References
	protected void removeReference(int count = 1) { s_refCount -= count; }
	public void addReference() { s_refCount++; }
	public int getReferenceCount() { return s_refCount; }
	// end References

	private int m_activeSlot;
	private string[] m_slotNamesLocal = new string[3];
	private string[] m_slotNamesCloud = new string[3];

	// Constructor/destructor (singleton so should be created only once)
	public SaveGameManager()
	{
		m_activeSlot = 0;
		m_slotNamesLocal[0] = "earheart.local";
		m_slotNamesLocal[1] = "armstrong.local";
		m_slotNamesLocal[2] = "scott.local";

		m_slotNamesCloud[0] = "earheart";
		m_slotNamesCloud[1] = "armstrong";
		m_slotNamesCloud[2] = "scott";
	}

	public virtual void Dispose()
	{
		CloudManager.destroy();
	}

	public void onCloudEnabled(bool copyLocalToCloud)
	{
		for (int i = 0; i < 3; ++i)
		{
			updateSaveInSlot(m_slotNamesCloud[i], i);
		}
		
		if (copyLocalToCloud)
		{
			CopyLocalSavesToEmptyCloudSlots();
		}
	}

	/// <summary>
	/// Runs only when the cloud holds no saves at all. A local slot is copied only when its
	/// account-specific cloud path does not exist yet, so existing files there are never
	/// overwritten.
	/// </summary>
	private void CopyLocalSavesToEmptyCloudSlots()
	{
		bool cloudContainsSaves = false;
		
		string persistentDataPath = Application.persistentDataPath;

		cloudContainsSaves = CloudManager.manager().cloudContainsSaves();
			
		if (!cloudContainsSaves)
		{
			UnityEngine.Debug.Log("No cloud saves, so uploading local ones");
			for (int i = 0; i < 3; ++i)
			{
				string localSavePath = Path.Combine(persistentDataPath, m_slotNamesLocal[i]);
				
				if (File.Exists(localSavePath))
				{
					UnityEngine.Debug.Log("Local exists for " + Path.GetFileNameWithoutExtension(localSavePath));
				
					// The account suffix is the hash code of the current account string. It must
					// be built the same way wherever these paths are read.
					string cloudSavePath = Path.Combine(persistentDataPath, m_slotNamesCloud[i] + GooglePlayManager.instance.currentAccount.GetHashCode().ToString());

					if (!File.Exists(cloudSavePath))
					{
						UnityEngine.Debug.Log("Copying " + m_slotNamesLocal[i] + " to cloud backup");
						PlayerPrefs.SetInt("LocalReadyForUpload" + m_slotNamesCloud[i] + GooglePlayManager.instance.currentAccount.GetHashCode().ToString(), 1);
						
						try
						{
							Parse.ParseAnalytics.TrackEventAsync("CopyingLocalToCloudBackup", new System.Collections.Generic.Dictionary<string, string> {
								{ "file", m_slotNamesCloud[i] },							
							});
						}
						catch
						{}
						
						// This key appends the account string itself, not its hash as the upload
						// flag does.
						PlayerPrefs.DeleteKey("SaveTime" + m_slotNamesCloud[i] + GooglePlayManager.instance.currentAccount);
						
						File.WriteAllBytes(cloudSavePath, File.ReadAllBytes(localSavePath));
						GameStartup.RequestCloudRefresh(5);
					}
				}
			}
		}
	}
	
	public void onCloudDisabled()
	{
		// Refresh display
		OverlaySelectSave o = ((OverlaySelectSave)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave));
		for (int i = 0; i < 3; ++i)
		{
			o.performSelectorOnMainThreadwithObjectwaitUntilDone(o.updateSaveSlot, NSNumber.numberWithInt(i), false);
		}
	}
	
	// Stuff to consider saving
	public void setActiveSlot(int slot) { m_activeSlot = slot; }
	public int getActiveSlot() { return m_activeSlot; }

	public void setDungeonLoadInProgress(bool on)
	{
		// Dungeon load in progress flag, used when levels are loaded and cloud is enabled. 
		// This is used to ensure that after conflicts (i.e. where the cloud saved game is newer than the local save game
		// (when switching between devices, we want to use the cloud save file, but not overwrite the cloud save game with an incomplete save until the 
		// dungeon level is loaded (e.g. on load window, the save should not change, but on the adventure map it should.
		if(m_activeSlot < 0 || m_activeSlot > 3)
		{
			return;
		}
		// The flag is the existence of this marker file, named after the active slot's local name
		// even when cloud saving is on.
		string fileNaaam = AssetManager.it().getSavePath(m_slotNamesLocal[m_activeSlot], "dlm");
		
		if(!on)
			File.Delete(fileNaaam);
		else
			NSArray<object>.array().writeToFileatomically(fileNaaam, true);
	}

	public bool getDungeonLoadInProgress()
	{
		// Dungeon load in progress flag, used when levels are loaded and cloud is enabled. 
		// This is used to ensure that after conflicts (i.e. where the cloud saved game is newer than the local save game
		// (when switching between devices, we want to use the cloud save file, but not overwrite the cloud save game with an incomplete save until the 
		// dungeon level is loaded (e.g. on load window, the save should not change, but on the adventure map it should.
		string fileNaaam = AssetManager.it().getSavePath(m_slotNamesLocal[m_activeSlot], "dlm");
		bool exists = File.Exists(fileNaaam);
		return exists;
	}
	
	/// <summary>
	/// Only file names matching a cloud slot name are handled. The active slot is skipped while its
	/// adventure is loaded.
	/// </summary>
	public void onSavedGameChanged(string filePath, string changedBy)
	{
		string eName = Path.GetFileName(filePath);

		// Lets see which file changed
		int fileIndex = -1;
		for (int i = 0; i < 3; ++i)
		{
			if(m_slotNamesCloud[i].Equals(eName))
			{
				fileIndex = i;
				break;
			}
		}
		if(fileIndex == -1)
		{
			return;
		}

		if(Adventure.isActive() && Adventure.it().getIsLoaded() && fileIndex == m_activeSlot)
		{
			// no point updating the save!
			return;
		}

		// Either we've not loaded the  adventure, or this is the one we just loaded, or another one. We need to update the save icons
		updateSaveInSlot(m_slotNamesCloud[fileIndex], fileIndex);
	}
	
	/// <summary>
	/// Local files are checked first. The slow cloud query runs only when none are found.
	/// </summary>
	public bool hasAnySavedGames()
	{
		var persistentDataPath = Application.persistentDataPath;
		
		// Check local save slots
		for(int i = 0; i < 3; ++i)
		{
			string fullPath = Path.Combine(persistentDataPath, getSlotName(i));
			// With cloud saving active and an account present, local copies carry the account hash
			// suffix.
			if(GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable() && !String.IsNullOrEmpty(GooglePlayManager.instance.currentAccount))
			{
				fullPath += GooglePlayManager.instance.currentAccount.GetHashCode().ToString();
			}
			if(File.Exists(fullPath))
			{
				UnityEngine.Debug.Log("hasAnySavedGames, file exists: " + fullPath);
				return true;
			}
		}
		// Check cloud as well (this check takes a while)
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{
			if (CloudManager.manager().cloudContainsSaves())
			{
				UnityEngine.Debug.Log("hasAnySavedGames: cloudContainsSaves");
				return true;
			}
		}
		return false;
	}
	
	public void saveGame()
	{
		if (!Adventure.it().getIsLoaded())
			return;
		
		NSMutableDictionary save = new NSMutableDictionary();
		// Version 3 is stored with every save written here.
		save.setObjectforKey(NSNumber.numberWithInt(3), "version");
		
		Adventure.it().saveGame(ref save);
		AchievementManager.it().saveGame(save);

		if (Dungeon.isActive())
		{
			// prepareForSave must run before the dungeon dictionary is read into the save.
			Dungeon.it().prepareForSave();
			NSMutableDictionary dungeonSave = Dungeon.it().getDictionary();
			save.setObjectforKey(dungeonSave, "dungeon");
		}

		FileSaver fs = new FileSaver(save);
		
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{
			// The duration is multiplied by 1000 and truncated, so 1.2345 becomes 1234.
			CloudManager.manager().synchroniseFileWithWrite(m_slotNamesCloud[m_activeSlot], fs.saveFileToByteArray(), (long)(Adventure.it().getAdventureHeader().getPlayDuration() * 1000));
		}
		else
		{
			CloudManager.manager().saveView.PlayForward();
			CloudManager.manager().saveArrow.SetActive(true);
			// The handler clears onFinished so that finishing the reverse play does not run it
			// again.
			CloudManager.manager().saveView.SetOnFinished(new EventDelegate(() => 
			{
				CloudManager.manager().saveView.PlayReverse();
				CloudManager.manager().saveView.onFinished.Clear();
				CloudManager.manager().saveArrow.SetActive(false);
			}));
			fs.saveFile(getSlotName(m_activeSlot));
		}
		// Cleared on both paths.
		Store.unsavedConsumables = false;
	}

	public void saveMagicPoints()
	{
		if (!Adventure.it().getIsLoaded())
			return;
		// Reloads the slot from storage and changes only m_magic. Other in-memory progress is not
		// written here.
		NSMutableDictionary save = loadGame(m_activeSlot);
		if (save == null || save.Count == 0)
			return;
		
		// Assumes the party entry and its m_wallet exist. A missing one makes the cast null and
		// the next call throw.
		NSMutableDictionary party = (NSMutableDictionary)save.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[1]);
		NSMutableDictionary wallet = (NSMutableDictionary)party.objectForKey("m_wallet");
		wallet.setObjectforKey(Adventure.it().getParty().getWallet().getMagic(), "m_magic");
		
		FileSaver fs = new FileSaver(save);
		if(GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{
			CloudManager.manager().synchroniseFileWithWrite(m_slotNamesCloud[m_activeSlot], fs.saveFileToByteArray(), (long)(Adventure.it().getAdventureHeader().getPlayDuration() * 1000));
		}
		else
		{
			fs.saveFile(getSlotName(m_activeSlot));
		}
	}
	
	public void deleteGame(int slotIndex)
	{
		deleteFile(getSlotName(slotIndex));
		deleteFile(Choreographer.getRecordingFilePath(slotIndex));
		
		// The cloud delete runs whenever the feature is on, even if the cloud is unavailable.
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud))
		{
			CloudManager.manager().synchroniseFileWithDelete(m_slotNamesCloud[slotIndex]);
		}
	}

	/// <summary>
	/// Cloud names are used only while the feature is on and the cloud is available. Otherwise
	/// local names are used.
	/// </summary>
	public string getSlotName(int slot)
	{
		if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
		{
			return m_slotNamesCloud[slot];
		}
		return m_slotNamesLocal[slot];
	}
	
	public string getSlotNameCloud(int slot)
	{
		return m_slotNamesCloud[slot];
	}
	
	public string getSlotNameLocal(int slot)
	{
		return m_slotNamesLocal[slot];
	}
	
	/// <summary>
	/// -1 means the active slot. Returns null when nothing was found. On failure the dictionary is
	/// still returned, possibly empty.
	/// </summary>
	public NSMutableDictionary loadGame(int slot = -1)
	{
		if(slot == -1)
			slot = m_activeSlot;

		FileLoader fileLoader = new FileLoader();
		bool failed = false;
		try
		{
			if (GameSettings.it().getFeature(eFeature.eFeatureCloud) && CloudManager.manager().cloudAvailable())
			{
				byte[] fileBytes = CloudManager.manager().getCloudSaveBytes(getSlotName(slot));
				
				if (fileBytes != null && fileBytes.Length > 0)
				{
					fileLoader.loadFromBytes(fileBytes);

					// Cloud bytes that decode to nothing fall back to the account-suffixed local
					// copy.
					if (fileLoader.getDictionary() == null || fileLoader.getDictionary().Count == 0)
					{
						string persistentDataPath = Application.persistentDataPath;
						string localPath = Path.Combine(persistentDataPath, getSlotName(slot) + GooglePlayManager.instance.currentAccount.GetHashCode().ToString());
						bool localExists = false;
						if (File.Exists(localPath))
						{
							localExists = true;
							UnityEngine.Debug.Log("Cloud bytes were present but failed to load, falling back to local copy");
							fileLoader.loadFromBytes(File.ReadAllBytes(localPath));
						}
						
						try
						{
							Parse.ParseAnalytics.TrackEventAsync("loadGameFromCloudFailedWithNonNullData", new System.Collections.Generic.Dictionary<string, string> {
								{ "sizeKB", (fileBytes.Length / 1024).ToString() },
								{ "localExists", localExists.ToString() }
							});
						}
						catch
						{}
					}
				}
				
			}
			else
			{
				fileLoader.loadFromFile(getSlotName(slot));
			}
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError("Exception loading save slot " + slot + " : " + e.ToString());
			failed = true;
		}
		
		// If an empty save was loaded, we've done something wrong, and so we need to cancel 
		if (fileLoader.getDictionary() != null && fileLoader.getDictionary().Count == 0)
			failed = true;
		
		// Check that the load did fail
		if (failed)
		{
			// Make a backup of the failed file
			UnityEngine.Debug.LogError("Error loading save: Making backup of " + getSlotName(slot));
			// The backup path has no account suffix, so it copies only a file stored under the
			// bare slot name.
			try 
			{ 
				string persistentDataPath = Application.persistentDataPath;
				string fullPath = Path.Combine(persistentDataPath, getSlotName(slot));
				if (File.Exists(fullPath))
				{
					string backupPath = fullPath + ".backup";
					File.WriteAllBytes(backupPath, File.ReadAllBytes(fullPath));
				}
			} catch { }
		}
		
		return fileLoader.getDictionary();
	}

	/// <summary>
	/// Refreshes the slot display on the main thread once the cloud read completes. Skipped if the
	/// overlay is absent.
	/// </summary>
	private void updateSaveInSlot(string name, int slotIndex)
	{
		CloudManager.manager().synchroniseFileWithReadcompletion(name, ()=> 
		{
			OverlaySelectSave o = ((OverlaySelectSave)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave));
			if (o != null)
			{
				o.performSelectorOnMainThreadwithObjectwaitUntilDone(o.updateSaveSlot, NSNumber.numberWithInt(slotIndex), false);
			}
		}, true);
	}

	private void deleteFile(string filename)
	{
		string persistentDataPath = Application.persistentDataPath;
		string fullPath = Path.Combine(persistentDataPath, filename);
		File.Delete(fullPath);
	}
}

// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
using System;
using System.Collections.Generic;
using UnityEngine;

// Not signed in: no saved games are listed, every load fails to open and every save fails.
public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
	public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate {};
	public static Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate {};
	public static Action<GP_SnapshotConflict> ActionConflict = delegate {};
	public static Action<string, string> ActionOpenFailed = delegate {};
	public static Action<GP_SpanshotSaveResult> ActionGameSaveResult = delegate {};

	private List<GP_SnapshotMeta> _AvailableGameSaves = new List<GP_SnapshotMeta>();

	public List<GP_SnapshotMeta> AvailableGameSaves
	{
		get { return _AvailableGameSaves; }
	}

	public void LoadAvailableSavedGames()
	{
		ActionAvailableGameSavesLoaded(new GooglePlayResult(GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED));
	}

	public void LoadSpanshotByName(string name)
	{
		ActionOpenFailed(name, ((int)GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED).ToString());
	}

	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] spanshotData, long PlayedTime)
	{
		ActionGameSaveResult(new GP_SpanshotSaveResult(GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED));
	}
}

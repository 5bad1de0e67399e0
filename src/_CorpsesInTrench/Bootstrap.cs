/*
 * Runs the Android start-up sequence before the first real scene. Start may ask the store to
 * download the main OBB expansion file. BootCoroutine then waits for it, checks Google Play
 * services availability, subscribes the static connection callbacks and connects, waiting until a
 * callback sets connectionAttempted or ten seconds pass. It then loads the next scene, or quits if
 * a callback flagged restartRequired. Update counts ten frames after the load call and shows
 * failedMessage if this object is still running; Escape quits while that message shows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bootstrap : MonoBehaviour
{
	/// <summary>
	/// Set by the connection result callback; once true, the boot loop shows a restart message and
	/// the app quits instead of loading.
	/// </summary>
	private static bool restartRequired = false;
	private bool fetchingObb = false;

	static bool connectionAttempted = false;

	static void ActionConnectionResultReceived (GooglePlayConnectionResult result) {
		if (!result.IsSuccess) {
			GKLocalPlayer.androidSigninSuccessful = false;
			Debug.Log("Cnnection failed with code: " + result.code.ToString());
		}
		
		// These three codes mean Play services need installing or updating, so the wait continues
		// until the timeout and the app then quits.
		if (result.code == GP_ConnectionResultCode.SERVICE_UPDATING || result.code == GP_ConnectionResultCode.SERVICE_VERSION_UPDATE_REQUIRED || result.code == GP_ConnectionResultCode.SERVICE_MISSING)
		{
			connectionAttempted = false;
			restartRequired = true;
		}
		else
		{
			connectionAttempted = true;
		}
	}
	
	static void ActionPlayerConnected() {
		GKLocalPlayer.androidSigninSuccessful = true;
		GameStartup.OnPlayerConnected(true);
		// load achievements for local player on connection
		GooglePlayManager.instance.loadAchievements();

		Debug.Log("Player connected");
		connectionAttempted = true;
	}
	
	static void ActionPlayerDisconnected() {
		GKLocalPlayer.androidSigninSuccessful = false;
		GameStartup.OnPlayerConnected(false);

		Debug.Log("Player disconnected");
		connectionAttempted = true;
	}
	
	public GameObject failedMessage;
	public GameObject immersiveMode;
	/// <summary>
	/// Seconds to wait for a connection callback before loading the next scene anyway.
	/// </summary>
	float timeout = 10f;

	void Start ()
	{
		immersiveMode.SetActive(true);
		// -1 is SleepTimeout.NeverSleep, keeping the screen on during boot.
		Screen.sleepTimeout = -1;
		
		// Any failure in the Java bridge is swallowed so boot continues.
		try
		{
			if (Application.platform == RuntimePlatform.Android && GooglePlayDownloader.RunningOnAndroid())
			{
				string installer = string.Empty;
				using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
					installer = currentActivity.Call<AndroidJavaObject>("getPackageManager").Call<string>("getInstallerPackageName", currentActivity.Call<string>("getPackageName"));
				}
				Debug.Log("installer is " + installer);

				// Build main path for OBB, verify it exists, then fetch it from market if it doesn't
				if (GooglePlayDownloader.GetExpansionFilePath() != null && GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()) == null)
				{
					// The OBB is only fetched when the app came from the Play Store installer.
					if (installer == "com.android.vending")
					{
						Debug.Log("Fetching OBB from store");
						fetchingObb = true;
						GooglePlayDownloader.FetchOBB();
					}
				}
			}
		}
		catch
		{ }

		StartCoroutine(BootCoroutine());
	}

	IEnumerator BootCoroutine()
	{
		if (fetchingObb)
		{
			bool obbLoaded = false;
			int iterations = 0;
			// Polls every half second up to ten times, about five seconds in total.
			while (!obbLoaded && iterations < 10)
			{
				yield return new WaitForSeconds(0.5f);
				if (GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()) != null)
				{
					obbLoaded = true;
				}
				++iterations;
			}

			// On failure the coroutine ends without loading a level, leaving the message up.
			if(!obbLoaded)
			{
				Debug.Log("Failed to load OBB");
				failedMessage.SetActive(true);
				yield return new WaitForSeconds(5f);
				yield break;
			}
		}

		float timeWaiting = 0;

		bool doYield = false;
		try
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject context = activity.Call<AndroidJavaObject> ("getApplicationContext");
			
			AndroidJavaClass playServices = new AndroidJavaClass("com.google.android.gms.common.GooglePlayServicesUtil");
			// These codes are not defined in the Unity docs, but found here and not the parent SA_Core class:
			// https://github.com/playgameservices/play-games-plugin-for-unity/blob/master/Manifest%20Readme%20and%20Supporting%20Files/GooglePlayGames/plugin/PlayGamesPlugin.cs
			int errorCode = playServices.CallStatic<int>("isGooglePlayServicesAvailable", context);
			switch(errorCode)
			{
				case 1: //// SERVICE_MISSING
				case 2: //// SERVICE_VERSION_UPDATE_REQUIRED
				case 3: //// SERVICE_DISABLED
					// The dialog is created on Android's UI thread, as Android dialogs require.
					activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
						AndroidJavaObject dialog = playServices.CallStatic<AndroidJavaObject>("getErrorDialog", errorCode, activity, /*RequestCode*/ 0);
						dialog.Call("show");
					}));
					doYield = true;
					break;
			}
		}
		catch
		{}

		if (doYield)
		{
			// yield in case the user wants to install play services
			yield return null;
			yield return null;
		}

		GooglePlayConnection playConenction = GooglePlayConnection.instance;
		yield return null;
		yield return null;
		yield return null;

		// Handlers are attached before connect() so that a result raised during the call is not
		// missed.
		GooglePlayManager.ActionAchievementsLoaded += GKAchievement.OnGoogleAchievementsLoaded;

		GooglePlayConnection.ActionPlayerConnected += ActionPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += ActionPlayerDisconnected;
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

		GooglePlayConnection.instance.connect ();
		// Time.deltaTime is summed per frame; at 60 fps the 10 second timeout is about 600 frames.
		while (!connectionAttempted && timeWaiting < timeout)
		{
			timeWaiting += Time.deltaTime;
			yield return null;

			if (restartRequired)
			{
				try
				{
					// Shown every frame while restartRequired holds; a missing UILabel is ignored.
					failedMessage.GetComponent<UILabel>().text = "Please restart game after updating Google Play Services";
					failedMessage.SetActive(true);
				}
				catch
				{}
			}
		}

		if (restartRequired)
		{
			Debug.Log("Automatic quit: please restart (probably due to google play services updated needed)");
			Application.Quit();
		}
		else
		{
			Debug.Log("Loading level after Bootstrap, time waiting " + timeWaiting);
			// Arms Update's ten-frame countdown; if this object is still updating after ten
			// frames, the load is treated as failed.
			levelLoadAttempted = 10;
			Application.LoadLevel(Application.loadedLevel + 1);
		}
	}

	int levelLoadAttempted = 0;
	void Update()
	{
		if (levelLoadAttempted > 0)
		{
			--levelLoadAttempted;
			if (levelLoadAttempted == 0)
			{
				Debug.Log("Level load failed");
				failedMessage.SetActive(true);
			}
		}

		// Escape quits only while the failure message is visible.
		if (Input.GetKeyDown(KeyCode.Escape) && failedMessage.activeSelf)
		{
			Application.Quit();
		}
	}
}

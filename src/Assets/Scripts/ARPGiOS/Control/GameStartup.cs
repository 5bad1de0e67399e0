/*
 * Boots the game when the scene starts and then drives the main per-frame loop. Start detects an
 * Android television, picks the font and language from stored preferences, forces en-US culture,
 * creates the game's managers in a fixed order and swaps to the opening screen. Update runs down a
 * static cloud-refresh timer that other code can set, tracks idle and played time for analytics,
 * and pumps the payment queue and GameControl. It also fades the loading view once nothing holds
 * it. The store callbacks end the DLC check that can hold that fade back.
 */
using System.Runtime;
using System.Runtime.InteropServices;
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Threading;
using ExtensionMethods;
using Parse;
using UnityEngine;

	public class GameStartup : MonoBehaviour, SKPaymentTransactionObserver
	{
        public GameObject loadingView;

        public static bool tvMode = false;
        public static bool androidSystemFont = false;

		private string sessionID = string.Empty;
		private bool appIsFocussed = true;
		
		/// <summary>
		/// Seconds left before cloud saves are refreshed. Any value above zero means a refresh is
		/// pending, and Update counts it down.
		/// </summary>
		private static float cloudRefreshRequested = 0;
        public static void RequestCloudRefresh(float time)
        {
            // The cloud check starts at once, while RefreshCloudSaves itself waits until Update
            // has run the timer down.
            cloudRefreshRequested = time;
			if(CloudManager.manager() != null)
			{
				CloudManager.manager().InitiateCloudRefresh();
			}
			
        }

        public static bool CloudRefreshPending()
        {
            return cloudRefreshRequested > 0.0f;
        }
		
		void OnApplicationFocus(bool focussed)
		{
			appIsFocussed = focussed;
			if(focussed)
			{
				// Regaining focus waits 2 seconds when the Android sign-in succeeded and 5 seconds
				// otherwise.
				RequestCloudRefresh(GKLocalPlayer.androidSigninSuccessful ? 2.0f : 5.0f);
			}
		}
		
		public static void OnPlayerConnected(bool connected)
		{
			GameStartup startup = GameObject.FindObjectOfType<GameStartup>();
			// Nothing changes unless a GameStartup exists in the scene.
			if(startup != null)
			{
				// A new cloud check is started only when no refresh is already counting down.
				if(cloudRefreshRequested == 0.0f && CloudManager.manager() != null)
				{
					CloudManager.manager().InitiateCloudRefresh();
				}
				
				// A connection makes the refresh fire almost at once (0.01 s), while a
				// disconnection waits 5 seconds.
				cloudRefreshRequested = connected ? 0.01f : 5.0f;
			}
		}
		
		void OnDestroy()
		{
            Dungeon.destroy();
            GameControl.destroy();
            Database.destroy();
		}
		
		void InitialiseStatics()
		{
			// this forces all statics in all classes to be initialised
			foreach (System.Type type in Assembly.GetExecutingAssembly().GetTypes())
			{
		        // GetMethod by name alone finds only public methods, so only types with a public
		        // getNameStatic have their static constructors run here.
		        if (type.GetMethod("getNameStatic") != null)
		        {
		            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
		        }		
			}
		}
		
		// Use this for initialization
		void Start () 
		{
			// The using block is the body of this if, so the Java classes are only touched on
			// Android. A television UI mode sets tvMode for the rest of the session.
			if (Application.platform == RuntimePlatform.Android)
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaClass contextClass = new AndroidJavaClass("android.content.Context");
				AndroidJavaClass configurationClass = new AndroidJavaClass("android.content.res.Configuration");
				AndroidJavaObject curentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject uiModeService = curentActivity.Call<AndroidJavaObject>("getSystemService", contextClass.GetStatic<string>("UI_MODE_SERVICE"));
	    		int uiMode = uiModeService.Call<int>("getCurrentModeType");
				if(uiMode == configurationClass.GetStatic<int>("UI_MODE_TYPE_TELEVISION"))
				{
					tvMode = true;
				}
			}
			
			if (tvMode && UICamera.mainCamera != null && UICamera.mainCamera.GetComponent<UICamera>() != null)
			{
				// In TV mode, touch input is switched off on the main UI camera.
				UICamera.mainCamera.GetComponent<UICamera>().useTouch = false;
			}
			
			// The font choice is made once from the screen check and stored, so later launches
			// reuse the stored value. A stored 0 means off and any other value means on.
			if(PlayerPrefs.HasKey("HiVisFont"))
			{
				androidSystemFont = PlayerPrefs.GetInt("HiVisFont") == 0 ? false : true;
			}
			else
			{
				androidSystemFont = AssetManager.isScreenSmallOrDistant();
				PlayerPrefs.SetInt("HiVisFont", androidSystemFont ? 1 : 0);
			}
			
			if(androidSystemFont)
			{
				// Replaces entry 2 of the shared font-name table with the system font.
				GlobalMembersRGLabel.s_fontNames[2] = "RobotoCondensed-Regular";
			}
			
			if(!PlayerPrefs.HasKey("ConsEn"))
			{
				PlayerPrefs.SetInt("ConsEn", 0);
			}
			
			// Analytics exceptions are swallowed so that a failure there cannot stop the rest of
			// startup.
			try
			{
	 			ParseAnalytics.TrackAppOpenedAsync();
			}
			catch
			{
			}
			sessionTime = 0.0f;
			sessionID = System.Guid.NewGuid().ToString();
            
            Application.runInBackground = true;

            // A stored language wins. Otherwise French, German, Spanish and Italian system
            // languages map to their codes, and every other language falls back to en-GB.
            if (PlayerPrefs.HasKey("language"))
            {
                Localisation.SetLanguage(PlayerPrefs.GetString("language"));
            }
            else
            {
                switch (Application.systemLanguage)
                {
                case SystemLanguage.French:
                    Localisation.SetLanguage("fr");
                        break;
                case SystemLanguage.German:
                    Localisation.SetLanguage("de");
                        break;
                case SystemLanguage.Spanish:
                    Localisation.SetLanguage("es");
                        break;
                case SystemLanguage.Italian:
                    Localisation.SetLanguage("it");
                        break;
                default:
                    Localisation.SetLanguage("en-GB");
                        break;
                }
            }

            System.Globalization.CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Culture controls how numbers and dates are formatted and parsed, so forcing en-US
            // keeps a '.' decimal point whatever the device locale.
            if(currentCulture.Name != "en-US")
            {
                Debug.Log("Current culture is : " + currentCulture.Name + "forcing to en-US culture");
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }

            // For any non-English language the scene's StringTable is reloaded, which needs an
            // object named StringTable in the scene.
            if (Localisation.GetLanguage() != eLanguageID.eLanguageID_EN)
            {
                StringTable stringtable = GameObject.Find("StringTable").GetComponent<StringTable>();
                stringtable.ReloadStrings();
            }
            RenderSettings.ambientLight = Color.white;

            GameCenter.initialise();

			// create the game control singleton
			GameControl.createGameControl(new UIViewController() { view = new UIView(GameObject.Find("UICoreView").GetComponent<UIPanel>()) });
			// GameControl must exist before these calls. The database is loaded before statics are
			// forced, and both happen before the event, dice, item and achievement managers
			// initialise.
			CloudManager.initialize();
			SingletonManager.initialise();
			Database.initialise();
			Database.it().loadDatabase("WarhammerQuest");
            
            InitialiseStatics();

            EventFactory.initialise();
            DiceMaths.initialise();
            ItemManager.initialise();
            AchievementManager.initialise();

            GameViewOptions options = GameViewOptions.optionsWithName("OpeningScreenController");
            GameViewInit drawInit = new GameViewInit("OpeningScreenController", "BlankLoadingController", options);
            // The first screen shown is the opening screen, with BlankLoadingController named as
            // its loading controller.
            GameControl.it().swapGameView(drawInit, 0.2f);
 		}
		
		public void paymentQueueRestoreCompletedTransactionsFinished(SKPaymentQueue queue)
		{
			// A finished restore and a failed one end the DLC check the same way: the observer is
			// removed and the pending flag is cleared, which lets Update start the loading-view
			// fade.
			SKPaymentQueue.defaultQueue().removeTransactionObserver(this);
			doneDLCCheck = true;
			dlcCheckPending = false;
		}
		
		public void paymentQueueupdatedTransactions(SKPaymentQueue queue, NSArray<SKPaymentTransaction> transactions)
		{
		}
		
		public void paymentQueuerestoreCompletedTransactionsFailedWithError(SKPaymentQueue queue, string localizedErrorMessage)
		{
			SKPaymentQueue.defaultQueue().removeTransactionObserver(this);
			doneDLCCheck = true;
			dlcCheckPending = false;
		}
		
		public void paymentQueueremovedTransactions(SKPaymentQueue queue, NSArray transactions)
		{
		}
		
        /// <summary>
        /// While this is true, Update holds back the loading-view fade.
        /// </summary>
        private bool dlcCheckPending = false;
        private bool doneDLCCheck = false;
        private float timeDLCCheckStarted = 0.0f;

        private float sessionTime = 0.0f;
        private float idleTime = 0.0f;

        private bool fadingLoadingViewStarted = false;

        /// <summary>
        /// Counted down by one per frame in Update, and reaching zero clears suppressPauseOnResume.
        /// </summary>
        public static int allowPauseCountdown = 0;
        public static bool suppressPauseOnResume = false;

        public static bool nonRemoteFound = false;
        public static bool remoteFound = false;

      //Update is called once per frame
        void Update()
        {
            if (allowPauseCountdown > 0)
            {
                allowPauseCountdown--;
                if (allowPauseCountdown == 0)
                {
                    suppressPauseOnResume = false;
                }
            }

            // Recomputed every frame: a joystick name containing "remote" in any case sets
            // remoteFound, any other non-empty name sets nonRemoteFound, and empty names are
            // ignored.
            remoteFound = false;
            nonRemoteFound = false;

            string[] controllerNames = Input.GetJoystickNames();
            foreach (string s in controllerNames)
            {

                if (!string.IsNullOrEmpty(s))
                {
                    if (s.ToLower().Contains("remote"))
                    {
                        remoteFound = true;
                    }
                    else
                    {
                        nonRemoteFound = true;
                    }
                }
            }

            if(cloudRefreshRequested > 0.0f)
            {
                // The cloud countdown only advances while the opening screen is current.
                GameViewController currentController = GameControl.it().getCurrentGameViewController();
                if (currentController is OpeningScreenController)
                {
					if(CloudManager.manager() != null)
					{
	                    // Restarts the cloud check whenever one is not running while the refresh
	                    // is pending.
	                    if(!CloudManager.manager().isCheckingForCloud())
	                    {
	                        CloudManager.manager().InitiateCloudRefresh();
	                    }

	                    if (!CloudManager.manager().syncInProgress())
	                    {
	                        // The timer only runs while no sync is in progress, and each frame
	                        // takes off at most 0.1 s, so a 2-second wait needs at least 20 frames
	                        // even after a long stall. On reaching zero it is clamped and
	                        // RefreshCloudSaves is called once.
	                        cloudRefreshRequested -= Mathf.Min(Time.deltaTime, 0.1f);
	                        if (cloudRefreshRequested <= 0.0f)
	                        {
	                            cloudRefreshRequested = 0.0f;
	                            CloudManager.manager().RefreshCloudSaves();
	                        }
	                    }
					}
                }
            }

            // Any key, mouse button or touch resets the idle clock, and play time stops counting
            // after 30 seconds without input.
            if(Input.anyKeyDown || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2) || Input.touchCount > 0)
            {
                idleTime = 0.0f;
            }
            else
            {
                idleTime += Time.deltaTime;
            }

            // track time played
            if(appIsFocussed && !GameControl.it().isGamePaused() && idleTime < 30.0f)
            {
				// A Session event is sent each time the total crosses a whole minute. For example,
				// going from 59.98 s to 60.01 s moves the minute from 0 to 1 and reports
				// timeInSeconds 60.
				int prevMin = Mathf.FloorToInt(sessionTime/60.0f);
                sessionTime += Time.deltaTime;
                int newMin = Mathf.FloorToInt(sessionTime/60.0f);
				if(newMin > prevMin)
                {
					try
					{
                    string newEvent = "Session";
                    Dictionary<string, string> dimensions = new Dictionary<string, string> {
                        { "timeInSeconds", Mathf.FloorToInt(sessionTime).ToString() },
                        { "sessionID", sessionID }
                    };
                    ParseAnalytics.TrackEventAsync(newEvent, dimensions);
					}
					catch
					{
					}
                }
            }

            // The payment queue is pumped every frame, before the game update.
            SKPaymentQueue.defaultQueue().update();

				GameControl.it().onGameUpdate();
				GameControl.it().CheckUIDepths();

            // The fade starts only once: when GameControl has no loading view of its own and no
            // DLC check is pending. fadingLoadingViewStarted stops it from being replayed.
            if (loadingView != null && GameControl.it().getCurrentLoadingView() == null && !dlcCheckPending && !fadingLoadingViewStarted)
            {
                fadingLoadingViewStarted = true;
                loadingView.GetComponent<UITweener>().Play();
            }

            if(GameControl.it().shouldDisableUnsubmitted)
            {
                // The flag is cleared before the call, so each request disables unsubmitted
                // renderables once.
                GameControl.it().shouldDisableUnsubmitted = false;
                RenderableInstance.disabledUnsubmitted();
            }
        }
		
		/// <summary>
		/// Once loadingView is null, the null check in Update's fade condition fails.
		/// </summary>
		public void DestroyLoadingView()
        {
            Destroy(loadingView.gameObject);
            loadingView = null;
        }
		
		void OnApplicationQuit()
		{
            ExternalLightingFX.ReleaseLights();
            // Saving on quit happens only when the store has unsaved consumables and both an
            // adventure and the save manager are active.
            if(Store.unsavedConsumables)
            {
                if(Adventure.isActive() && SaveGameManager.isActive())
                {
                    SaveGameManager.it().saveGame();
                }
            }
        }
		
		void OnApplicationPause(bool paused)
		{
			// Only a resume (paused false) is handled, and not while suppressPauseOnResume is set.
			// The header tab gets the first chance to pause, and the main menu button is tried
			// only if the tab is absent or returns false.
			if(!paused && !suppressPauseOnResume)
			{
				if(OverlayManager.isActive())
				{
					bool handledPause = false;
					if(OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab) != null)
					{
						OverlayHeaderTab overlay = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
						handledPause = overlay.attemptPause();
					}
					
					if(!handledPause)
					{
						if(OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenuButton) != null)
						{
							OverlayMainMenuButton overlay = (OverlayMainMenuButton)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenuButton);
							overlay.attemptPause();
						}
					}
				}
			}
		}
	}

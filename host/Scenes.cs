// The host's part of Unity: each scene's objects, built in code as the scenes hold them.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Loads a scene by index into the list of scene names that Start builds, creating each scene's
/// objects in code. Most builders create objects inactive, attach components and wire their fields,
/// and only then activate them. In Unity, Awake and OnEnable run when an object is activated, so
/// those callbacks see the fields already set.
/// </summary>
public static class Scenes
{
	// Hands Application.LoadLevel the scene loader and loads the first scene, as the player does at launch:
	// Bootstrap, or a test scene of the project chosen by name (the intro comes before the main scene).
	public static void Start()
	{
		Start("Bootstrap");
	}

	public static void Start(string firstScene)
	{
		// The list is cleared first so that a second Start call rebuilds it from index 0 and does
		// not append a second copy of the names.
		PlayerLoop.SceneNames.Clear();
		// Index 0 is "Intro" only when the intro is the first scene; otherwise it is "Bootstrap".
		// For example, Start("Main") gives [Bootstrap, Main, KitLoadTest, …] with Main at index 1,
		// and Start("Intro") gives [Intro, Main, …], which has no Bootstrap entry.
		PlayerLoop.SceneNames.Add(firstScene == "Intro" ? "Intro" : "Bootstrap");
		PlayerLoop.SceneNames.AddRange(new string[] { "Main", "KitLoadTest", "Loading", "MainMenu", "DungeonTestScene", "GameSavesMenu", "SteamTest" });
		// From here on, a load by index goes through Load, so those indices refer to this list.
		PlayerLoop.SceneLoader = Load;
		// A name missing from the list, such as "Foo", gives -1. The code then logs an error and
		// loads nothing, and the frame loop runs with an empty scene.
		int index = PlayerLoop.SceneNames.IndexOf(firstScene);
		if (index < 0)
		{
			Debug.LogError("No scene " + firstScene);
			return;
		}
		Load(index);
	}

	public static void Load(int index)
	{
		// An index out of range becomes the empty string, which matches no case and reaches the
		// default branch, so the bad index is logged.
		switch (index >= 0 && index < PlayerLoop.SceneNames.Count ? PlayerLoop.SceneNames[index] : string.Empty)
		{
			case "Bootstrap": LoadBootstrap(); break;
			case "Intro": LoadIntro(); break;
			case "Main": LoadMain(); break;
			case "KitLoadTest": LoadKitLoadTest(); break;
			// The component is added while its object is inactive, and the object is activated in
			// the same expression.
			case "Loading": Inactive("LoadingScreenTest", null).AddComponent<LoadingScreenTest>().gameObject.SetActive(true); break;
			// Clickable adds a BoxCollider, which gives a click raycast something to hit on this
			// button.
			case "MainMenu": Clickable("PlayButton").AddComponent<PlayButton>().gameObject.SetActive(true); break;
			case "DungeonTestScene": Clickable("MainMenuButton").AddComponent<MainMenuButton>().gameObject.SetActive(true); break;
			case "GameSavesMenu": LoadGameSavesMenu(); break;
			case "SteamTest": Inactive("SteamTest", null).AddComponent<SteamTest>().gameObject.SetActive(true); break;
			default: Debug.LogError("No scene " + index); break;
		}
	}

	// Scene 0: the launcher.
	static void LoadBootstrap()
	{
		// The two message objects are never activated here; only the Bootstrap component holds
		// references to them.
		GameObject failedMessage = Inactive("FailedMessage", null);
		GameObject immersiveMode = Inactive("ImmersiveMode", null);
		GameObject bootstrap = Inactive("Bootstrap", null);
		Bootstrap launcher = bootstrap.AddComponent<Bootstrap>();
		launcher.failedMessage = failedMessage;
		launcher.immersiveMode = immersiveMode;
		// Only the launcher object is activated, after both references are assigned.
		bootstrap.SetActive(true);
	}

	// Scene 1: the main scene; GameStartup boots the game from here.
	static void LoadMain()
	{
		GameObject stringTableObject = Inactive("StringTable", null);
		StringTable stringTable = stringTableObject.AddComponent<StringTable>();
		stringTable.instanceStringsEnglish = Resources.Load<TextAsset>("Strings/English");
		stringTable.instanceStringsFrench = Resources.Load<TextAsset>("Strings/French");
		stringTable.instanceStringsGerman = Resources.Load<TextAsset>("Strings/German");
		stringTable.instanceStringsItalian = Resources.Load<TextAsset>("Strings/Italian");
		stringTable.instanceStringsSpanish = Resources.Load<TextAsset>("Strings/Spanish");

		// This must run before the Find call below: GameObject.Find returns only active objects,
		// and LoadUIRoot activates UICoreView before it returns.
		LoadUIRoot();
		GameObject coreView = GameObject.Find("UICoreView");

		GameObject movie = Inactive("AndroidMovieTexture", null);
		movie.AddComponent<MediaPlayerCtrl>();

		GameObject moreGames = Inactive("MoreGames", coreView);
		URLParser parser = moreGames.AddComponent<URLParser>();
		// SetField uses reflection because these fields may be non-public; the private names must
		// match the URLParser fields exactly.
		SetField(parser, "moreGamesButton", Button("MoreGamesButton", "m_moreGamesButton", moreGames));
		SetField(parser, "streamsButton", Button("StreamsButton", "m_streamsButton", moreGames));
		SetField(parser, "achievementsButton", Button("AchievementsButton", "Label 'Achievements'", moreGames));
		GameObject moreGamesView = Inactive("MoreGamesView", moreGames);
		GameObject streamsView = Inactive("StreamsView", moreGames);
		SetField(parser, "moreGamesView", moreGamesView);
		SetField(parser, "streamsView", streamsView);
		SetField(parser, "moreGamesBackground", moreGamesView.AddComponent<UIWidget>());
		SetField(parser, "streamsBackground", streamsView.AddComponent<UIWidget>());
		// Both entry arrays are set to empty arrays rather than left null.
		parser.moreGamesViewArray = new URLParser.MoreGamesView[0];
		parser.streamsViewArray = new URLParser.StreamsView[0];

		GameObject startup = Inactive("GameStartup", null);
		GameStartup gameStartup = startup.AddComponent<GameStartup>();
		// The loading view is made with a plain constructor, not Inactive, so it is active from
		// the start, under the core view.
		gameStartup.loadingView = new GameObject("LoadingView");
		gameStartup.loadingView.transform.parent = coreView.transform;
		gameStartup.loadingView.AddComponent<UISprite>();
		TweenAlpha loadingFade = gameStartup.loadingView.AddComponent<TweenAlpha>();
		// The fade goes to alpha 0 and is disabled, so it does not run until something enables it.
		loadingFade.to = 0f;
		loadingFade.enabled = false;
		startup.AddComponent<SoomlaStoreManager>();
		UIMaterials materials = startup.AddComponent<UIMaterials>();
		materials.originalMaterials = new Material[0];
		materials.atlases = new UIAtlas[0];
		materials.androidMaterials = new Material[0];

		// The string table is activated first and GameStartup last, so the table and the other
		// objects are already active when GameStartup's start-up callbacks run.
		stringTableObject.SetActive(true);
		movie.SetActive(true);
		moreGames.SetActive(true);
		startup.SetActive(true);
	}

	// The UI root of the main scene: NGUI's orthographic UI camera in pixel units, and the views the code finds by name.
	static GameObject LoadUIRoot()
	{
		GameObject uiRoot = Inactive("UI Root", null);
		UIRoot root = uiRoot.AddComponent<UIRoot>();
		GameObject uiCamera = Inactive("UI Camera", uiRoot);
		Camera camera = uiCamera.AddComponent<Camera>();
		camera.orthographic = true;
		// Half the UI root's active height makes one world unit equal one pixel. For example, an
		// activeHeight of 720 gives an orthographic size of 360, so the camera shows 720 units
		// from top to bottom.
		camera.orthographicSize = root.activeHeight / 2;
		// The clip range of -10 to 10 around the camera keeps UI placed at depth 0 inside what it
		// draws.
		camera.nearClipPlane = -10.0f;
		camera.farClipPlane = 10.0f;
		uiCamera.AddComponent<UICamera>();
		GameObject coreView = Inactive("UICoreView", uiCamera);
		coreView.AddComponent<UIPanel>();
		GameObject savingBackground = Inactive("SavingBackground", coreView);
		savingBackground.AddComponent<UISprite>();
		savingBackground.AddComponent<TweenAlpha>().enabled = false;
		Inactive("SavingArrow", savingBackground).AddComponent<UISprite>();
		// Objects are activated parent first, down the chain. SavingArrow is not in this list, so
		// it stays inactive.
		uiRoot.SetActive(true);
		uiCamera.SetActive(true);
		coreView.SetActive(true);
		savingBackground.SetActive(true);
		return uiRoot;
	}

	// The intro: its animation's events fade the music and go on to the next scene.
	static void LoadIntro()
	{
		GameObject intro = Inactive("StartFullGameScene", null);
		intro.AddComponent<AudioSource>();
		intro.AddComponent<StartFullGameScene>();
		intro.SetActive(true);
		// SendMessage calls a method by name on every component of the object. The intro object is
		// active by then, and the music fade is sent before the scene change.
		intro.SendMessage("StartFadeMusic");
		intro.SendMessage("LoadNextScene");
	}

	static void LoadKitLoadTest()
	{
		// This test scene builds its own UI root, in the same way the main scene does.
		LoadUIRoot();
		GameObject test = Inactive("KitLoadTest", null);
		KitLoadTest kitLoadTest = test.AddComponent<KitLoadTest>();
		// The label is created active as a child of the inactive test object, so it becomes active
		// together with its parent.
		GameObject label = new GameObject("Label");
		label.transform.parent = test.transform;
		kitLoadTest.label = label.AddComponent<UILabel>();
		test.SetActive(true);
	}

	static void LoadGameSavesMenu()
	{
		GameObject menu = Inactive("GameSavesMenu", null);
		GameSavesMenu gameSavesMenu = menu.AddComponent<GameSavesMenu>();
		gameSavesMenu.NewAdventurePanel = Inactive("NewAdventurePanel", menu).AddComponent<UIWidget>();
		gameSavesMenu.ContinueAdventurePanel = Inactive("ContinueAdventurePanel", menu).AddComponent<UIWidget>();
		gameSavesMenu.ContinueAdventurePanel.width = 900;
		gameSavesMenu.DeleteAdventurePanel = Inactive("DeleteAdventurePanel", menu).AddComponent<UIWidget>();
		menu.SetActive(true);
	}

	static GameObject Clickable(string name)
	{
		GameObject gameObject = Inactive(name, null);
		gameObject.AddComponent<BoxCollider>();
		return gameObject;
	}

	/// <summary>
	/// The object is deactivated at once, before any component is added. With a null parent it
	/// stays at the scene root.
	/// </summary>
	static GameObject Inactive(string name, GameObject parent)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.SetActive(false);
		if (parent != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		return gameObject;
	}

	/// <summary>
	/// Unlike Inactive, this builds active objects; they only become active in the hierarchy once
	/// their parent is activated. The label child carries the name that is passed in.
	/// </summary>
	static GameObject Button(string name, string labelName, GameObject parent)
	{
		GameObject button = new GameObject(name);
		button.transform.parent = parent.transform;
		button.AddComponent<UIWidget>();
		GameObject label = new GameObject(labelName);
		label.transform.parent = button.transform;
		label.AddComponent<UILabel>();
		return button;
	}

	static void SetField(object target, string name, object value)
	{
		// GetField returns null for an unknown name, and the SetValue call on that null then
		// throws, so a misspelt field fails loudly.
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}

// The host's part of Unity: each scene's objects, built in code as the scenes hold them.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// Hands Application.LoadLevel the scene loader and loads scene 0, as the player does at launch.
	public static void Start()
	{
		PlayerLoop.SceneNames.Clear();
		PlayerLoop.SceneNames.Add("Bootstrap");
		PlayerLoop.SceneNames.Add("Main");
		PlayerLoop.SceneLoader = Load;
		Load(0);
	}

	public static void Load(int index)
	{
		if (index == 0)
		{
			LoadBootstrap();
		}
		else if (index == 1)
		{
			LoadMain();
		}
		else
		{
			Debug.LogError("No scene " + index);
		}
	}

	// Scene 0: the launcher.
	static void LoadBootstrap()
	{
		GameObject failedMessage = Inactive("FailedMessage", null);
		GameObject immersiveMode = Inactive("ImmersiveMode", null);
		GameObject bootstrap = Inactive("Bootstrap", null);
		Bootstrap launcher = bootstrap.AddComponent<Bootstrap>();
		launcher.failedMessage = failedMessage;
		launcher.immersiveMode = immersiveMode;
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

		GameObject uiRoot = Inactive("UI Root", null);
		uiRoot.AddComponent<UIRoot>();
		GameObject uiCamera = Inactive("UI Camera", uiRoot);
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		GameObject coreView = Inactive("UICoreView", uiCamera);
		coreView.AddComponent<UIPanel>();

		GameObject savingBackground = Inactive("SavingBackground", coreView);
		savingBackground.AddComponent<UISprite>();
		savingBackground.AddComponent<TweenAlpha>().enabled = false;
		Inactive("SavingArrow", savingBackground).AddComponent<UISprite>();

		GameObject movie = Inactive("AndroidMovieTexture", null);
		movie.AddComponent<MediaPlayerCtrl>();

		GameObject moreGames = Inactive("MoreGames", coreView);
		URLParser parser = moreGames.AddComponent<URLParser>();
		SetField(parser, "moreGamesButton", Button("MoreGamesButton", "m_moreGamesButton", moreGames));
		SetField(parser, "streamsButton", Button("StreamsButton", "m_streamsButton", moreGames));
		SetField(parser, "achievementsButton", Button("AchievementsButton", "Label 'Achievements'", moreGames));
		GameObject moreGamesView = Inactive("MoreGamesView", moreGames);
		GameObject streamsView = Inactive("StreamsView", moreGames);
		SetField(parser, "moreGamesView", moreGamesView);
		SetField(parser, "streamsView", streamsView);
		SetField(parser, "moreGamesBackground", moreGamesView.AddComponent<UIWidget>());
		SetField(parser, "streamsBackground", streamsView.AddComponent<UIWidget>());
		parser.moreGamesViewArray = new URLParser.MoreGamesView[0];
		parser.streamsViewArray = new URLParser.StreamsView[0];

		GameObject startup = Inactive("GameStartup", null);
		GameStartup gameStartup = startup.AddComponent<GameStartup>();
		gameStartup.loadingView = new GameObject("LoadingView");
		gameStartup.loadingView.transform.parent = coreView.transform;
		gameStartup.loadingView.AddComponent<UISprite>();
		TweenAlpha loadingFade = gameStartup.loadingView.AddComponent<TweenAlpha>();
		loadingFade.to = 0f;
		loadingFade.enabled = false;
		startup.AddComponent<SoomlaStoreManager>();
		UIMaterials materials = startup.AddComponent<UIMaterials>();
		materials.originalMaterials = new Material[0];
		materials.atlases = new UIAtlas[0];
		materials.androidMaterials = new Material[0];

		stringTableObject.SetActive(true);
		uiRoot.SetActive(true);
		uiCamera.SetActive(true);
		coreView.SetActive(true);
		savingBackground.SetActive(true);
		movie.SetActive(true);
		moreGames.SetActive(true);
		startup.SetActive(true);
	}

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
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}

using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does (its scene set-up, then the frame loop) in a fresh save folder.
public static class GameRunner
{
	/// <summary>
	/// Thirty frames a second of game time, so a limit of 600 frames is 20 seconds and 300 is 10.
	/// </summary>
	public const float FrameTime = 1.0f / 30.0f;
	const int Seed = 1;

	public static void Boot()
	{
		// A new folder on each boot. The GUID in "N" form is 32 hex digits without dashes, and it
		// keeps one boot's saves apart from another's.
		string folder = Path.Combine(Path.GetTempPath(), "wq-tests-" + Guid.NewGuid().ToString("N"));
		// The paths are set before the engine reset and the scene start below.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(folder, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(folder, "cache"));
		PlayerLoop.Reset();
		// the same dice every run: the game's and the engine's random numbers start from a fixed seed
		SeedTheDice(Seed);
		UnityEngine.Random.InitState(Seed);
		Scenes.Start();
	}

	// the game's random numbers from this seed on (a dungeon's layout seeds them from the clock)
	public static void SeedTheDice(int seed)
	{
		// RandomNumbers is looked up by its full name, so it must stay outside any namespace. Its
		// Seed must stay a static non-public method taking one int, or the lookup yields null and
		// the chain throws.
		typeof(GameControl).Assembly.GetType("RandomNumbers").GetMethod("Seed", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(int) }, null).Invoke(null, new object[] { seed });
	}

	// Steps frames until the condition holds; fails after the given number of frames.
	public static void StepUntil(Func<bool> condition, int maxFrames, string what)
	{
		for (int frame = 0; frame < maxFrames; ++frame)
		{
			// The condition is checked before each step, so one that already holds costs no frame.
			// After maxFrames steps it gets one last check.
			if (condition())
			{
				return;
			}
			PlayerLoop.Step(FrameTime);
		}
		Assert.True(condition(), "Not reached within " + maxFrames + " frames: " + what);
	}

	public static void Step(int frames)
	{
		for (int frame = 0; frame < frames; ++frame)
		{
			PlayerLoop.Step(FrameTime);
		}
	}

	// A tap as NGUI's click path makes it: OnClick sent to the named object of the running UI.
	public static void Tap(string objectName)
	{
		// GameObject.Find sees only active objects, so a hidden object fails here.
		GameObject tapped = GameObject.Find(objectName);
		Assert.True(tapped != null, "No active object named " + objectName);
		// With DontRequireReceiver, an object that has no OnClick handler takes the tap silently.
		tapped.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Step(1);
	}

	// A new game in the first slot as the opening screen makes it (slot chosen, OverlayCreateParty.createNewSave,
	// then its unloadGameView)
	public static void NewAdventure(string partyName)
	{
		SaveGameManager.it().setActiveSlot(0);
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey(partyName, "name");
		dictionary.setObjectforKey(NSNumber.numberWithInt((int)eDifficulty.eDifficultyCasual), "difficulty");
		AchievementManager.it().createNewGame(dictionary);
		Adventure.initialise();
		Adventure.it().createNewGame(dictionary, false);
		Adventure.it().initialiseDependencies();
	}

	// A restart in the same save folder: the engine reset, the launcher again, up to the opening menu
	public static void Restart()
	{
		// No new folder here: the saves of the earlier boot are still there.
		PlayerLoop.Reset();
		Scenes.Start();
		StepUntil(delegate { return GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 600, "the opening screen");
		StepUntilTheMenuShows();
	}

	// the opening screen's menu faded in
	public static void StepUntilTheMenuShows()
	{
		// MenuAlpha comes last because it casts the current view to a UIPanel and looks up
		// view/m_menuView. Those hold only on the opening screen.
		StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController && GameObject.Find("playButton") != null && MenuAlpha() >= 1.0f; }, 300, "the opening menu");
	}

	// until the overlay shows
	public static void StepUntilShowing(OverlayComponentType type)
	{
		StepUntil(delegate { return OverlayManager.it().isComponentShowing(type); }, 100, type.ToString());
	}

	// from the opening menu with no saves: the create party screen with its defaults, with or without the tutorial, start
	public static void StartNewGameFromTheMenu(bool tutorial)
	{
		StepUntilTheMenuShows();
		Tap("playButton");
		StepUntilShowing(OverlayComponentType.eOverlayCreateParty);
		// The switch starts with the tutorial on, so one tap turns it off.
		if (!tutorial)
		{
			Tap("m_tutorialSwitch");
		}
		Tap("m_startButton");
	}

	// the opening screen menu's alpha
	public static float MenuAlpha()
	{
		Transform screen = ((UIPanel)GameControl.it().getCurrentGameViewController().view.unityPanel).transform;
		return screen.Find("view/m_menuView").GetComponent<UIWidget>().alpha;
	}

	// the object of that name at or below the parent, active or not
	public static Transform FindIn(Transform parent, string name)
	{
		// The search is depth first, the parent before its children. The first match wins and null
		// means none. Unlike GameObject.Find, it reaches inactive objects.
		if (parent.name == name)
		{
			return parent;
		}
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform found = FindIn(parent.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// A tap on a warrior slide's icon, as NGUI hands it to the slide's scroll container
	public static void TapWarrior(GameObject slide, int index)
	{
		System.Collections.Generic.List<UIWidget> icons = new System.Collections.Generic.List<UIWidget>();
		foreach (UIWidget widget in slide.GetComponentsInChildren<UIWidget>())
		{
			if (widget.name == "WQWarriorView")
			{
				icons.Add(widget);
			}
		}
		UIWidget icon = icons[index];
		// This offset from the icon's origin is its centre only while the icon's pivot is its
		// top-left corner.
		Vector3 world = icon.transform.TransformPoint(new Vector3(icon.width * 0.5f, -icon.height * 0.5f, 0.0f));
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		touch.pos = UICamera.mainCamera.WorldToScreenPoint(world);
		// The container reads the position from the current touch, so the touch is set just for
		// the message and cleared after it.
		UICamera.currentTouch = touch;
		slide.GetComponentInChildren<UIScrollContainerAttachment>().SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		UICamera.currentTouch = null;
		Step(1);
	}

	// the showing message box's button with that title
	public static void TapMessageBoxButton(string title)
	{
		Transform box = OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox).view.unityPanel.transform;
		// Only active labels are searched. The click goes to the label's parent.
		foreach (UILabel label in box.GetComponentsInChildren<UILabel>(false))
		{
			if (label.transform.parent.name == "m_buttonArray" && label.text == title)
			{
				label.transform.parent.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Step(1);
				return;
			}
		}
		Assert.Fail("No message box button " + title);
	}

	public static void BootToOpeningScreen()
	{
		Boot();
		StepUntil(delegate { return GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 600, "the opening screen");
	}

	// the event the game is running, if any
	public static IEvent CurrentEvent()
	{
		return EventManager.isActive() ? EventManager.it().getCurrentEvent() : null;
	}

	// the event view the current event shows, while it is up
	public static EventView ShownEventView()
	{
		IEventWithView withView = CurrentEvent() as IEventWithView;
		return withView == null || !withView.m_view.unityWidget.gameObject.activeInHierarchy ? null : withView.m_view;
	}

	// a tap on the shown event view's button of that name and tag
	public static void TapEventButton(string name, int tag)
	{
		foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
		{
			// A tag is matched as the number's text, so tag 3 matches "3". The first such button
			// wins.
			if (button.name == name && button.tag == tag.ToString() && button.gameObject.activeInHierarchy)
			{
				button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Step(1);
				return;
			}
		}
		Assert.Fail("No active button " + name + " tagged " + tag);
	}
}

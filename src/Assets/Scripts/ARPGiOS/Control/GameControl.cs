/*
 * Runs the game's top level as a singleton. It sets up the shared managers, keeps one game view
 * controller and an optional loading screen under a root view, and moves between game views with a
 * small state machine. swapGameView shows the loading screen and starts a delay. onGameUpdate then
 * steps the machine: it unloads the old view, builds the new controller by class name and waits
 * for the views' onGameViewFinishedUnload and onGameViewFinishedLoad callbacks, while updating and
 * drawing whichever view is loaded. Pause requests last one frame, and NGUI panel depths are
 * renumbered when flagged dirty.
 */
using System;
using UnityEngine;

// the game's shell: owns the root view, swaps the game views (with a loading screen between them) and ticks the game each frame
public class GameControl
{
	/// <summary>
	/// eSwapNone and eSwapDelay accept a new swap and the other states queue it; the two waiting
	/// states are left only through the views' callbacks, never by updateGameViewSwap.
	/// </summary>
	private enum eSwapState
	{
		eSwapNone,
		eSwapDelay,
		eSwapUnloadOld,
		eSwapWaitingForUnload,
		eSwapLoadNew,
		eSwapWaitingForLoad
	}

	private static GameControl s_singleton = null;

	private UIViewController m_rootViewController;
	private GameViewController m_currentGameViewController;
	private GameLoadController m_currentLoadController;
	private GameViewInit m_gameViewInit;
	/// <summary>
	/// At most one swap waits here; a later request during a swap overwrites it, so only the latest
	/// is kept.
	/// </summary>
	private GameViewInit m_queuedGameViewInit;
	private float m_queuedSwapDelay;
	private eSwapState m_swapState;
	/// <summary>
	/// m_swapDelay counts down each frame, while m_swapFadeTime keeps the starting delay as the
	/// fade's length.
	/// </summary>
	private float m_swapDelay;
	private float m_swapFadeTime;
	private bool m_gamePaused;
	/// <summary>
	/// Set by pauseGame at any point in a frame, copied into m_gamePaused at the next pause check,
	/// then cleared.
	/// </summary>
	private bool m_pauseRequested;
	/// <summary>
	/// Starts true so the first CheckUIDepths numbers every panel.
	/// </summary>
	private bool m_depthsDirty;

	/// <summary>
	/// When set, the next finished load clears it along with the save manager's dungeon-load flag.
	/// </summary>
	public bool checkDungeonLoad;
	/// <summary>
	/// Set once a loaded view has had a game update; nothing here clears it again.
	/// </summary>
	public bool shouldDisableUnsubmitted;

	private GameControl(UIViewController rootViewController)
	{
		m_rootViewController = rootViewController;
		m_currentGameViewController = null;
		m_currentLoadController = null;
		m_gameViewInit = null;
		m_queuedGameViewInit = null;
		m_swapState = eSwapState.eSwapNone;
		m_swapDelay = 0.0f;
		m_swapFadeTime = 0.0f;
		m_gamePaused = false;
		m_pauseRequested = false;
		m_depthsDirty = true;
		checkDungeonLoad = false;
		shouldDisableUnsubmitted = false;

		// the managers the game views rely on
		SingletonManager.initialise();
		AssetManager.initialise();
		GameSettings.initialise();
		AudioManager.initialise();
		GameOrientationControl.initialise();
		OverlayManager.initialise();
		OverlayManager.it().createForOverlay(m_rootViewController.view);
	}

	public static GameControl createGameControl(UIViewController rootViewController)
	{
		// Only the first call builds the controller; later calls return it and ignore their root
		// view controller.
		if (s_singleton == null)
		{
			s_singleton = new GameControl(rootViewController);
		}
		return s_singleton;
	}

	public static GameControl it()
	{
		// Null before createGameControl and after destroy.
		return s_singleton;
	}

	// the main scene is going: the adventure and the screens' singletons go with it, then the managers made above
	public static void destroy()
	{
		if (s_singleton == null)
		{
			return;
		}
		if (Adventure.isActive())
		{
			Adventure.it().closeGame();
			Adventure.destroy(1);
		}
		// the adventure's dependencies keep a reference for each initialiseDependencies; at the end they all go
		if (EventManager.isActive())
		{
			EventManager.destroy(1);
		}
		if (Journal.isActive())
		{
			Journal.destroy(1);
		}
		if (AliasManager.isActive())
		{
			AliasManager.destroy(1);
		}
		if (PersonalGoalManager.isActive())
		{
			PersonalGoalManager.destroy(1);
		}
		if (ProjectileManager.isActive())
		{
			ProjectileManager.destroy(1);
		}
		if (MetaGameActionManager.isActive())
		{
			MetaGameActionManager.destroy(1);
		}
		if (SettlementScreen.isActive())
		{
			SettlementScreen.destroy(1);
		}
		if (MapScreen.isActive())
		{
			MapScreen.destroy(1);
		}
		if (RevealRenderer.isActive())
		{
			RevealRenderer.destroy(1);
		}
		if (RenderableManager.isActive())
		{
			// The renderer goes through its manager before the manager itself is destroyed.
			RenderableManager.it().destroyRenderer();
			RenderableManager.destroy(1);
		}
		// a dungeon up at the end: its managers go as DungeonController.unloadGameView takes them down
		Choreographer.destroy();
		CombatTextManager.destroy();
		CombatManager.destroy();
		DungeonFocus.destroy();
		if (LightManager.isActive())
		{
			LightManager.destroy(1);
		}
		if (EffectManager.isActive())
		{
			EffectManager.destroy();
		}
		OverlayManager.destroy(1);
		GameOrientationControl.destroy(1);
		AudioManager.destroy(1);
		GameSettings.destroy(1);
		AssetManager.destroy(1);
		// Cleared last, so isActive stays true while the teardown runs.
		s_singleton = null;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	// game views
	public void swapGameView(GameViewInit gameViewInit, float delay)
	{
		// A call made during the delay does not queue: it retargets the swap and restarts the
		// delay with the new value.
		if (m_swapState != eSwapState.eSwapNone && m_swapState != eSwapState.eSwapDelay)
		{
			// a swap is under way: this one follows when it is done
			m_queuedGameViewInit = gameViewInit;
			m_queuedSwapDelay = delay;
			return;
		}
		m_gameViewInit = gameViewInit;
		m_swapDelay = delay;
		// The fade time must be set before showLoadingController, which starts the screen
		// transparent only when there is a fade to run.
		m_swapFadeTime = delay;
		// A loading screen still up from a swap in its delay is kept, not stacked.
		if (m_currentLoadController == null)
		{
			showLoadingController(gameViewInit.loadingControllerName);
		}
		m_swapState = eSwapState.eSwapDelay;
	}

	public GameViewInit getGameViewInit()
	{
		return m_gameViewInit;
	}

	public GameViewController getCurrentGameViewController()
	{
		return m_currentGameViewController;
	}

	public UIView getCurrentLoadingView()
	{
		return m_currentLoadController != null ? m_currentLoadController.view : null;
	}

	public void onGameViewFinishedUnload()
	{
		// The field is cleared before the old controller is released, so the rest of this frame's
		// update and draw see no controller.
		GameViewController oldController = m_currentGameViewController;
		m_currentGameViewController = null;
		if (oldController != null)
		{
			oldController.isLoaded = false;
			oldController.view.removeFromSuperview();
			oldController.dealloc();
			oldController.release();
		}
		// The next update builds the new view; depths are renumbered since the view tree changed.
		m_swapState = eSwapState.eSwapLoadNew;
		m_depthsDirty = true;
	}

	public void onGameViewFinishedLoad()
	{
		if (m_currentGameViewController != null)
		{
			m_currentGameViewController.isLoaded = true;
		}
		hideLoadingController();
		m_swapState = eSwapState.eSwapNone;

		if (checkDungeonLoad)
		{
			checkDungeonLoad = false;
			SaveGameManager.it().setDungeonLoadInProgress(false);
		}

		// A swap asked for during the load runs now with its own delay; the loading screen is
		// already gone, so that swap shows a new one.
		if (m_queuedGameViewInit != null)
		{
			GameViewInit queued = m_queuedGameViewInit;
			m_queuedGameViewInit = null;
			swapGameView(queued, m_queuedSwapDelay);
		}
	}

	private void updateGameViewSwap(float timeStep)
	{
		switch (m_swapState)
		{
		case eSwapState.eSwapDelay:
			// the loading screen fades in over the delay, then the old view goes
			m_swapDelay -= timeStep;
			if (m_currentLoadController != null)
			{
				// Alpha climbs from 0 to 1 as the delay runs out: with a 0.5 s delay and 0.3 s
				// left, it is 1 - 0.3/0.5 = 0.4. A zero delay never divides, since m_swapDelay is
				// then at or below 0 and 1 is picked.
				m_currentLoadController.view.alpha = m_swapDelay > 0.0f ? 1.0f - m_swapDelay / m_swapFadeTime : 1.0f;
			}
			if (m_swapDelay <= 0.0f)
			{
				m_swapState = eSwapState.eSwapUnloadOld;
			}
			break;

		case eSwapState.eSwapUnloadOld:
			if (m_currentGameViewController != null)
			{
				// The state is set before unloadGameView, because a view that unloads at once
				// calls onGameViewFinishedUnload inside it, moving the state to eSwapLoadNew;
				// setting it afterwards would overwrite that.
				m_swapState = eSwapState.eSwapWaitingForUnload;
				m_currentGameViewController.unloadGameView();
			}
			else
			{
				// With no old view, the new one is built on the next update.
				m_swapState = eSwapState.eSwapLoadNew;
			}
			break;

		case eSwapState.eSwapLoadNew:
			{
				// Type.GetType with a bare class name finds only types in the calling assembly or
				// mscorlib; other types need an assembly-qualified name.
				Type controllerType = Type.GetType(m_gameViewInit.viewControllerName);
				if (controllerType == null || !typeof(GameViewController).IsAssignableFrom(controllerType))
				{
					// The old view is already gone, so an unknown name leaves the game with no
					// game view at all.
					Debug.LogError("GameControl: no game view controller named " + m_gameViewInit.viewControllerName);
					hideLoadingController();
					m_swapState = eSwapState.eSwapNone;
					break;
				}
				GameViewController controller = (GameViewController)Activator.CreateInstance(controllerType);
				m_currentGameViewController = controller;
				// The state goes to waiting before loadGameView for the same reason as the unload:
				// the view may call onGameViewFinishedLoad inside it, which sets eSwapNone.
				m_swapState = eSwapState.eSwapWaitingForLoad;
				controller.initGameViewController(m_gameViewInit.options);
				// Index 0 places the game view behind every other subview of the root view, the
				// loading screen included.
				m_rootViewController.view.insertSubviewatIndex(controller.view, 0);
				controller.loadGameView();
			}
			break;

		default:
			break;
		}
	}

	private void showLoadingController(string loadingControllerName)
	{
		// No name means the swap runs without a loading screen, and the fade has nothing to act
		// on.
		if (string.IsNullOrEmpty(loadingControllerName))
		{
			return;
		}
		Type loadingType = Type.GetType(loadingControllerName);
		if (loadingType == null || !typeof(GameLoadController).IsAssignableFrom(loadingType))
		{
			Debug.LogError("GameControl: no loading controller named " + loadingControllerName);
			return;
		}
		m_currentLoadController = (GameLoadController)Activator.CreateInstance(loadingType);
		m_currentLoadController.initGameLoadController();
		// With a fade, the screen starts clear and eSwapDelay raises it; without one, it shows at
		// full strength at once.
		m_currentLoadController.view.alpha = m_swapFadeTime > 0.0f ? 0.0f : 1.0f;
		m_rootViewController.view.addSubview(m_currentLoadController.view);
	}

	private void hideLoadingController()
	{
		if (m_currentLoadController == null)
		{
			return;
		}
		m_currentLoadController.view.removeFromSuperview();
		m_currentLoadController.dealloc();
		m_currentLoadController.release();
		m_currentLoadController = null;
		m_depthsDirty = true;
	}

	// frame
	public void onGameUpdate()
	{
		// Game time is frame time scaled by the singleton manager's multiplier: 0.016 s at a
		// multiplier of 2 gives 0.032 s. The swap delay also runs on this scaled time.
		float timeStep = Time.deltaTime * SingletonManager.it().getTimeStepMultiplier();

		updateGameViewSwap(timeStep);

		// the views' animated changes (fades, moves) run on real time, paused or not
		UIView.ExecuteAnimations(Time.deltaTime);

		// mesh bundles load one at a time, a step each frame
		AssetManager.it().checkPendingLoads();

		SingletonManager.it().systemUpdate(timeStep);
		// Only a loaded view is updated and drawn; between loadGameView starting and
		// onGameViewFinishedLoad, the controller exists but is skipped.
		if (m_currentGameViewController != null && m_currentGameViewController.isLoaded)
		{
			m_currentGameViewController.systemUpdate(timeStep);
		}

		// pausing is asked for each frame by whatever wants the game held (menus, journal)
		m_gamePaused = m_pauseRequested;
		m_pauseRequested = false;

		if (!m_gamePaused)
		{
			SingletonManager.it().gameUpdate(timeStep);
			if (m_currentGameViewController != null && m_currentGameViewController.isLoaded)
			{
				m_currentGameViewController.gameUpdate(timeStep);
				shouldDisableUnsubmitted = true;
			}
		}

		// Drawing runs even while paused, so a held game stays on screen.
		SingletonManager.it().draw();
		if (m_currentGameViewController != null && m_currentGameViewController.isLoaded)
		{
			m_currentGameViewController.gameDraw();
		}
	}

	public void pauseGame()
	{
		m_pauseRequested = true;
	}

	public bool isGamePaused()
	{
		return m_gamePaused;
	}

	public float getSpeedMultiplier()
	{
		return SingletonManager.it().getTimeStepMultiplier();
	}

	// orientation
	public void onGameOrientationChanged(GameOrientation orientation)
	{
		SingletonManager.it().onGameOrientationChanged(orientation);
		// The current view hears of the change even while it is still loading.
		if (m_currentGameViewController != null)
		{
			m_currentGameViewController.onOrientationChanged(orientation);
		}
	}

	public void onGameInterfaceOrientationChanged(GameInterfaceOrientation interfaceOrientation)
	{
		OverlayManager.it().onGameInterfaceOrientationChanged(interfaceOrientation);
	}

	// NGUI panel depths follow the order of the views under the root view; the loading screen goes on top
	public void flagDepthsDirty()
	{
		m_depthsDirty = true;
	}

	public void CheckUIDepths()
	{
		// Each flag leads to one full renumbering pass; with no flag, nothing is walked.
		if (!m_depthsDirty)
		{
			return;
		}
		m_depthsDirty = false;

		int currentDepth = 0;
		UIView loadingView = getCurrentLoadingView();
		// The loading view is skipped in the first walk and numbered after it, so if the root tree
		// holds 5 panels they get 0 to 4 and the loading screen's panels start at 5.
		recalculateDepths(m_rootViewController.view, loadingView, ref currentDepth);
		if (loadingView != null)
		{
			recalculateDepths(loadingView, null, ref currentDepth);
		}
	}

	private void recalculateDepths(UIView view, UIView skipView, ref int currentDepth)
	{
		// Returning here also skips the view's subviews, so the whole loading subtree is left for
		// the second pass.
		if (view == skipView)
		{
			return;
		}
		// A parent is numbered before its children, and siblings in subview order, so later
		// subviews get higher depths.
		assignDepth(view, ref currentDepth);
		foreach (UIView subview in view.subviews)
		{
			recalculateDepths(subview, skipView, ref currentDepth);
		}
	}

	private void assignDepth(UIView view, ref int currentDepth)
	{
		if (view.unityPanel != null)
		{
			view.unityPanel.depth = currentDepth;
			currentDepth++;
		}
		// Only a controller's own root view triggers the callback, so each controller numbers its
		// extra panels once and not for every subview it owns.
		if (view.controller != null && view.controller.view == view)
		{
			view.controller.recalculateDepthCallback(ref currentDepth);
		}
	}
}

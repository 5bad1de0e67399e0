/*
 * Sets up and tears down the dungeon as a game view that GameControl swaps in. loadGameView reads
 * the dungeon dictionary from the view options and makes a renderer and an orthographic camera. It
 * hooks a single-tap recogniser, brings up the effect, light, combat, text, projectile,
 * choreographer, focus and dungeon singletons, lists the overlays, then tells GameControl it has
 * loaded. unloadGameView takes those down and reports back the same way. While a dungeon is
 * active, each frame ticks its systems, and onTap turns a screen tap into a board point.
 */
using UnityEngine;
using ELROREL;

// the dungeon screen: builds the dungeon from the dictionary it is handed (layout, units, states) and ticks it
public class DungeonController : OpenGLViewController, UIGestureRecognizerDelegate
{
	private ELROREL.Camera m_camera;

	public DungeonController()
	{
	}

	public override void loadGameView()
	{
		// The options must carry the dungeon's dictionary: the cast fails on any other object, and
		// a null one fails at the choreographer lookup below.
		NSMutableDictionary dungeonDictionary = (NSMutableDictionary)options.objectVar;

		initialiseRenderer("default_renderer");

		float screenWidth = 0;
		float screenHeight = 0;
		DeviceSettings.it().getScreenDimensions(ref screenWidth, ref screenHeight);

		// init camera
		m_camera = new ELROREL.Camera(1.0f, screenWidth / screenHeight, 4.0f, eCameraFlags.eCameraFlagsAllMovement);
		m_camera.setAsOrthographic(5.0f);
		m_camera.setView(view);
		ELROREL.Camera.setActiveCamera(m_camera);

		// add touch listener
		UITapGestureRecognizer tapper = new UITapGestureRecognizer().initWithTargetaction(this, onTap);
		tapper.setNumberOfTapsRequired(1);
		tapper.setNumberOfTouchesRequired(1);
		tapper.setDelegate(this);
		// With cancelsTouchesInView off, touches still reach the views under the tap as well as
		// onTap.
		tapper.setCancelsTouchesInView(false);
		view.addGestureRecognizer(tapper);
		tapper.release();

		EffectManager.initialise();
		EffectManager.it().initialiseEffectSheets(eEffectSheetSet.eEffectSheetsDungeon);
		LightManager.initialise();

		CombatManager.initialise();
		CombatTextManager.initialise();
		ProjectileManager.initialise();
		// The choreographer type is the dictionary's choreographer entry, read as an int and cast
		// to the enum.
		Choreographer.initialise((eChoreographerType)dungeonDictionary.objectForKey("choreographer").intValue());
		DungeonFocus.initialise();
		Dungeon.initialise(dungeonDictionary);

		// require overlays
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayDungeonIntro);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayEndTurnButton);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayEnemyTurn);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayPowerPhase);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayCombatText);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayDungeonFocus);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlaySelectedUnit);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayEvent);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayTutorialBanner);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayJournalNotification);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlaySpawnUnits);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayCombatComplete);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayGamesdayEnd);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayGameVictoryScreen);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayReportXP);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayTurnCounter);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayWalletCounter);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayBuyMagic);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayResurrection);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayUIAlertView);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMainMenu);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlaySettings);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayIAP);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMainMenuButton);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMessageBox);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayJournal);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayCharacterSheet);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayItemCard);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayTalent);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayCharacterView);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayChangeName);
		OverlayManager.it().cleanupOverlays();

		// The load flag is cleared before GameControl is told, since onGameViewFinishedLoad may
		// start a queued swap straight away.
		SaveGameManager.it().setDungeonLoadInProgress(false);

		// This ends GameControl's wait: it marks this controller loaded, drops the loading screen
		// and starts any queued swap.
		GameControl.it().onGameViewFinishedLoad();
	}

	public override void unloadGameView()
	{
		// The dungeon goes first, ahead of the managers it calls each frame; the camera and
		// renderer go after all the singletons.
		Dungeon.destroy();
		Choreographer.destroy();
		CombatTextManager.destroy();
		ProjectileManager.destroy();
		CombatManager.destroy();
		DungeonCrawler.ReleaseInputFocus();
		DungeonFocus.destroy();
		LightManager.destroy();
		EffectManager.destroy();

		if (m_camera != null)
		{
			m_camera.Dispose();
			m_camera = null;
		}

		destroyRenderer();

		// GameControl removes and releases this controller inside this call, so nothing may touch
		// the controller after it.
		GameControl.it().onGameViewFinishedUnload();
	}

	// touch handler: the tap goes to the dungeon at the point of the board under it
	private void onTap(UITapGestureRecognizer gesture)
	{
		// The camera set active in loadGameView, unless another has been made active since.
		ELROREL.Camera tempCamera = ELROREL.Camera.getActiveCamera();

		float screenWidth = DeviceSettings.it().getTouchWidth();
		float screenHeight = DeviceSettings.it().getTouchHeight();
		Vector2 tap = gesture.locationInView(view);

		Vector4 lookat = new Vector4();
		// Viewport coordinates run 0 to 1 with y up, so the touch y is flipped: on a 768-high
		// touch area, a tap at y 192 gives 1 - 0.25 = 0.75.
		lookat.x = tap.x / screenWidth;
		lookat.y = 1 - (tap.y / screenHeight);
		// With z 0, ViewportToWorldPoint gives a point at the camera's own distance; result.z is
		// then forced to 0 so the dungeon gets a point on the z = 0 plane.
		lookat.z = 0;
		lookat.w = 1.0f;

		Vector4 result = tempCamera.unityCamera.ViewportToWorldPoint(lookat);
		result.w = 1;
		result.z = 0;

		Dungeon.it().tapWorldPos(result);
	}

	public override void gameUpdate(float timeDelta)
	{
		// The dungeon singleton exists only between Dungeon.initialise and Dungeon.destroy;
		// GameControl also skips this call until the view is loaded.
		if (!Dungeon.isActive())
		{
			return;
		}
		// The choreographer ticks before the dungeon, and combat comes after, since its
		// end-of-fight check waits for an idle dungeon.
		Choreographer.it().update(timeDelta);
		Dungeon.it().update(timeDelta);
		CombatManager.it().update(timeDelta);
		CombatTextManager.it().update(timeDelta);
	}

	public override void gameDraw()
	{
		if (Dungeon.isActive())
		{
			Dungeon.it().draw();
		}
	}
}

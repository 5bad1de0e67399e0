/*
 * Sets up and tears down the map and settlement view. loadGameView sets the screen scale, builds
 * an orthographic camera bounded to the map, adds a single-tap recogniser, starts the renderer and
 * the reveal, map, settlement and action singletons, registers overlays and then reports to
 * GameControl that loading is done. unloadGameView undoes this in reverse and saves the game
 * before the renderer and Unity assets are freed. While the view is loaded, gameUpdate keeps the
 * header tab visible unless it has been hidden and advances RevealRenderer. Each tap is converted
 * from view coordinates to a world point and passed to MapScreen.
 */
using UnityEngine;
using ELROREL;

// meta game (aka map screen and settlements) controller
public class MetaGameController : OpenGLViewController, UIGestureRecognizerDelegate
{
	/// <summary>
	/// Created in loadGameView and made the active camera; disposed in unloadGameView.
	/// </summary>
	private ELROREL.Camera			m_camera;
	private GameOrientation		m_orientation;
	/// <summary>
	/// When false, gameUpdate asks OverlayManager to show the header tab on every frame, so hiding
	/// it needs a setHideTopTab(true) call.
	/// </summary>
	private bool				m_hideTopTab;
	
	public MetaGameController ()
	{
		
	}
	
	public virtual void setHideTopTab(bool hide)
	{
		m_hideTopTab = hide;
	}
	
	public virtual GameOrientation getOrientation()
	{
		return m_orientation;
	}

	private void dealloc()
	{
		base.dealloc();
	}
	
	public override void loadGameView()
	{
		// load game objects
		
		// set scale factor
		DeviceSettings.it().setScreenScale(GameSettings.it().getLODQuality(LODQuality.eLODScaleFactorMap));
		
		UnityEngine.Transform transform = view.unityPanel.transform.FindChild("view");
		transform.gameObject.SetActive(false);
		
		
		float screenWidth = 0;
		float screenHeight = 0;
		// Filled by reference; width divided by height becomes the camera aspect, so a 1024x768
		// screen gives about 1.333.
		DeviceSettings.it().getScreenDimensions(ref screenWidth, ref screenHeight);
		
		// init camera
		m_camera = new ELROREL.Camera(1.0f, screenWidth / screenHeight, 4.0f, eCameraFlags.eCameraFlagsAllMovement);
		m_camera.setAsOrthographic(5.0f);
		m_camera.setView(view);
		m_camera.setBounds(new Vector4(-16, -6.5f, 12, 16), eCameraFlags.eCameraBoundEdge);
		// Allows heights from the camera's own minimum up to twice that, so zooming out is capped
		// at double the closest height.
		m_camera.setMinMaxHeight(m_camera.getMinHeight(), m_camera.getMinHeight()*2);
		// Made active because onTap reads the active camera rather than m_camera.
		ELROREL.Camera.setActiveCamera(m_camera);
		
		// add touch listener
		UITapGestureRecognizer tapper = new UITapGestureRecognizer().initWithTargetaction(this, onTap);
		tapper.setNumberOfTapsRequired(1);
		tapper.setNumberOfTouchesRequired(1);
		// With this controller as delegate, the method at the end of the class decides whether
		// taps can run alongside other recognisers.
		tapper.setDelegate(this);
		// Touches still reach the view when a tap is recognised, so other touch handling on the
		// view is not cancelled.
		tapper.setCancelsTouchesInView(false);
		view.addGestureRecognizer(tapper);
		tapper.release();
	
		
		initialiseRenderer ("map_screen_renderer");
	
		// register this controller with the adventure
		Adventure.it().setMetaGameController(this);
	
		// RevealRenderer that reveals hexes on map screen & makes ABE points sparkle in settlements
		RevealRenderer.initialise();
		RevealRenderer.it().initialiseFrameBuffers(FrameBuffer.eFrameAux0, FrameBuffer.eFrameAux1);
	
		MapScreen.initialise();
		// postInitialise runs on the instance returned by it(), so initialise must come first; the
		// settlement screen below follows the same order.
		MapScreen.it().postInitialise();

		SettlementScreen.initialise();
		SettlementScreen.it().postInitialise();
		
		MetaGameActionManager.initialise();
	
		// prepare heroes for meta game
		Adventure.it().getParty().prepareWarriorsForMetaGame();

		// require overlays
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayJournalNotification);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlaySettings);
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayIAP);
		
		OverlayManager.it().setRequiredOverlay(OverlayComponentType.eOverlayMapLocationInfo);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayEvent);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayRegionInfo);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayFastTravel);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayHeaderTab);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayBuyGold);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayItemCard);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayWaitSpinner);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayFadeToColour);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMainMenu);	
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMainMenuButton);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMessageBox);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMessageBoxPortrait);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayUIAlertView);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayPartySelect);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlaySettlementIntro);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayWarriorSelect);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayCharacterView);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayChangeName);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayGainAbility);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayMapEventText);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayJournal);
		OverlayManager.it().queueOverlayLoad(OverlayComponentType.eOverlayLocationDiscovered);
		
		// Runs only after the required and queued overlay lists for this view have been set.
		OverlayManager.it().cleanupOverlays();
	
		// Kept as the last step so that everything above is ready when GameControl is told the
		// load is complete.
		GameControl.it().onGameViewFinishedLoad();
	}
	
	public override void unloadGameView()
	{
		// Reverses the prepareWarriorsForMetaGame call made in loadGameView.
		Adventure.it().getParty().prepareWarriorsForDungeon();
		// The camera is only created in loadGameView, so this check covers an unload without a
		// load.
		if (m_camera != null)
			m_camera.Dispose();
		
		// Singletons are destroyed in the reverse of their initialisation order in loadGameView.
		MetaGameActionManager.destroy();
		SettlementScreen.destroy();
		MapScreen.destroy();
		RevealRenderer.destroy();
		
		// Cleared so Adventure no longer refers to this controller once it is unloaded.
		Adventure.it().setMetaGameController(null);
		
		// save the game on exiting meta game
		SaveGameManager.it().saveGame();
		
		// destroy the renderer
		destroyRenderer();
		
		// free the unity assets
		AssetManager.it().freeUnityAssets();
		
		GameControl.it().onGameViewFinishedUnload();
	}
	
	/// <summary>
	/// Only place m_orientation is written; getOrientation returns the enum default until the first
	/// change arrives.
	/// </summary>
	private void onOrientationChanged(GameOrientation orientation)
	{
		m_orientation = orientation;
	}
	
	// touch handler
	private void onTap(UITapGestureRecognizer gesture)
	{
		// This is the camera made active in loadGameView while this view is loaded.
		ELROREL.Camera tempCamera = ELROREL.Camera.getActiveCamera();
		
		float screenWidth = DeviceSettings.it().getTouchWidth();
		float screenHeight = DeviceSettings.it().getTouchHeight();
		Vector2 tap = gesture.locationInView(view);
		                 
		Vector4 lookat = new Vector4();
		lookat.x = tap.x / screenWidth;
		// Y is flipped because view coordinates grow downward and Unity viewport Y grows upward; a
		// tap at (512, 192) on a 1024x768 touch area gives viewport (0.5, 0.75).
		lookat.y = 1 - (tap.y / screenHeight);
		// With the orthographic camera, x and y of the world point do not depend on this depth.
		lookat.z = 0;
		lookat.w = 1.0f;
		                 
		Vector4 result = tempCamera.unityCamera.ViewportToWorldPoint(lookat);
		// Overwrites the returned w and z so MapScreen gets a point on the z = 0 plane with w = 1.
		result.w = 1;
		result.z = 0;
		                 
		// raycast into the world to touch the surface
		MapScreen.it().onTap(result);
	}
	
	/// <summary>
	/// Runs the base handling first, then passes the notification to both screens; the foreground
	/// handler below does the same.
	/// </summary>
	private void onAppEnteredBackground()
	 {
		base.onAppEnteredBackground();
		
		MapScreen.it().onAppEnteredBackground();
		SettlementScreen.it().onAppEnteredBackground();
	 }
	
	private void onAppEnteredForeground()
	 {
		 base.onAppEnteredForeground();
		
		MapScreen.it().onAppEnteredForeground();
		SettlementScreen.it().onAppEnteredForeground();
	 }
	
	/// <summary>
	/// Left empty; per-frame work runs in gameUpdate.
	/// </summary>
	public override void systemUpdate(float timeDelta)
	{
		
	}
	
	public override void gameUpdate(float timeDelta)
	{
		if (m_hideTopTab == false)
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayHeaderTab);
		
		RevealRenderer.it().gameUpdate(timeDelta);
	}
	
	private bool gestureRecognizershouldRecognizeSimultaneouslyWithGestureRecognizer(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer)
	{
		// Returns true only when the two recognisers are of different classes, so the tap can be
		// recognised together with another kind of gesture but not with another tap recogniser.
		return gestureRecognizer.GetType() != otherGestureRecognizer.GetType();
	}
}

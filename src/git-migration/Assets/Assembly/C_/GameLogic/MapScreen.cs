/*
 * Runs the map screen as a reference-counted single instance. Construction sets up the effect
 * sheets, camera, backing, travel spline, twelve route splines, doodad effects, the full-screen
 * map quad and one representation per map location, then starts the map music. postInitialise must
 * follow: it triggers the doodad effects and pushes the initial decider state, which receives taps
 * and updates. gameUpdate always ticks the state stack, but the effects, backing, camera,
 * representations and splines only update while rendering is on. Dispose tears all of this down,
 * then destroys EffectManager and MapCrawler.
 */
using UnityEngine;
using ExtensionMethods;

public class MapScreen : RGSingleton {
	/// <summary>
	/// A static count shared by all callers: initialise adds one and destroy removes one.
	/// </summary>
	public static int s_refCount;

	static MapScreen s_singleton = null;
	public static MapScreen initialise() {
		// The light colour is set on every initialise call, even when the instance already exists.
		ExternalLightingFX.ChangeLightColour(ExternalLightingFX.Light_Colour.Map_Screen);
		if (s_singleton == null) {
			s_singleton = new MapScreen();
		}

		s_singleton.addReference();
		return s_singleton;
	}
	
	public static void destroy(int forced = 0) {
		if (s_singleton != null) {
			s_singleton.removeReference(1);
			// For example, two initialise calls give a count of 2. The first destroy keeps the
			// instance, and the second, or any forced call, disposes it.
			if(s_singleton.getReferenceCount() == 0 || forced != 0){
				if(s_singleton != null){
					s_singleton.Dispose();
				}
				s_singleton = null;
			}
		}
	}
	
	public static MapScreen it() {
		return s_singleton;
	}

	public static bool isActive() {
		return (s_singleton != null);
	}

	protected void removeReference(int count = 1) {
		s_refCount -= count;
	}

	public void addReference() {
		s_refCount++;
	}

	public int getReferenceCount() {
		return s_refCount;
	}

	//--------------------------------------------------

	public MapScreen(): base(0){
		m_selectedLocation = -1;
		m_renderMapScreen = true;
		m_youAreHere = null;
		m_canReplayQuest = false;

		EffectManager.initialise();
		EffectManager.it().initialiseEffectSheets(eEffectSheetSet.eEffectSheetsMapScreen);

		m_cameraControl = new MapCameraControl(ELROREL.Camera.getActiveCamera());
		m_mapBacking = new MapBacking();
		m_travelSpline = new MapTravelSpline();

		for(int i = 0; i < 12; i++){
			m_splines[i] = new MapSpline(i);
		}

		m_screenEffects = new MapScreenEffects();

		m_mapInstanceFinal = new RenderableInstance(MaterialType.eMaterialMap);
		// The map quad is 32 by 32 units centred on the origin, because the translation is zero.
		Matrix4x4 transform = VectorMathHelpers.Matrix4x4MakeScale(32f, 32f, 1f);
		transform = VectorMathHelpers.Matrix4x4Multiply(MathsUtils.Matrix4x4MakeTranslation(0, 0, 0), transform);
		m_mapInstanceFinal.setTransform(transform);

		m_locationRepresentations = new NSMutableArray();
			// These two arrays start empty here; Dispose still disposes any representations they
			// hold.
			m_dungeonRepresentations = new NSMutableArray();
			m_mapLocationRepresentations = new NSMutableDictionary();
			m_blueDungeon = null;
		
			//Map locations
			NSDictionary dict = MapLocationData.it().getMapLocations();
			foreach(DictionaryValueItem item in dict.Values) {
				MapLocation location = (MapLocation)item.pointerValue();
				MapLocationRepresentation representation = new MapLocationRepresentation(location);
				// Representations are keyed by the location id formatted as a decimal string.
				m_mapLocationRepresentations.setObjectforKey(NSValue.valueWithPointer(representation), NSString.stringWithFormat("%i", location.getID()));
			}

		m_fadeAmount = 0.0f;
		m_showSettlements = true;
		MapCrawler.initialise();

		AudioManager.it().requestMusic("map_screen_01", 5.0f, 1.0f);
	}

	private StateStack<IMetaGameState> m_stateStack = new StateStack<IMetaGameState>();
	public void postInitialise() {
		startMapEffects("map_doodads"); //Post so preInitialise has been done.
		IMetaGameState mapDecider = MetaGameStateFactory.it().createObject("decider");
		pushState(mapDecider);
	}

	public void pushState(IMetaGameState newState) {
		m_stateStack.pushState(newState);
	}
	
	/// <summary>
	/// The argument is not checked; this pops the current top state, just like the overload below.
	/// </summary>
	public void popState(IMetaGameState topState) {
		m_stateStack.popState();
	}
	
	public void popState() {
		m_stateStack.popState();
	}

	public void onTap(Vector4 worldPos) {
		// Expects postInitialise to have pushed a state, since the tap goes to the stack's top
		// state.
		m_stateStack.getState().onTap(worldPos);
	}

	public override void draw() {
		if(m_renderMapScreen){
			EffectManager.it().requestDraw();
			RevealRenderer.it().renderReveal();
		}
	}

	public override void gameUpdate(float timeDelta) {
		// The state stack advances even while map rendering is off, so game logic states keep
		// running during battle.
		m_stateStack.update(timeDelta);
		EffectManager.it().m_updateAllowed = m_renderMapScreen; //The effect manager is updated during battlescreen which needs to render
		if(!m_renderMapScreen){
			return;
		}
		
		//Make sure the back button it hiden so we force the map to behave like a TOP_MENU state:
		OverlayHeaderTab tab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
		if(tab != null){
			tab.hideBackButton();
		}
		//End

		m_mapBacking.gameUpdate(timeDelta);
		m_travelSpline.gameUpdate(timeDelta);
		m_cameraControl.update(timeDelta);

		RenderableLayer topLayer = RenderableManager.it().getLayer("TopReveal");
		// The map quad is resubmitted every update, and its texture points at the reveal camera's
		// target, so the map shows whatever RevealRenderer last drew.
		m_mapInstanceFinal.submit(topLayer, 0, 0);
		m_mapInstanceFinal.unityGameObject.name = "TopReveal";
		m_mapInstanceFinal.unityGameObject.renderer.material.mainTexture = RevealRenderer.it().unityCamera.targetTexture;

		foreach(NSValue item in m_mapLocationRepresentations.Values){
			MapLocationRepresentation representation = (MapLocationRepresentation)item.pointerValue();
			representation.gameUpdate(timeDelta);
		}

		for(int i = 0; i < 12; i++){
			m_splines[i].gameUpdate(timeDelta);
		}
	}

	public void selectLocation(int locationID) {
		m_selectedLocation = locationID;
	}

	public int getSelectedLocation() {
		return m_selectedLocation;
	}

	public void setRenderMapScreen(bool render) {
		m_renderMapScreen = render;
	}

	public void setBlueDungeonRepresentation(int locationID) {
		m_blueDungeon = (MapLocationRepresentation)m_mapLocationRepresentations.objectForKey(locationID.stringValue()).pointerValue();
	}

	public NSMutableArray getLocationRepresentations() {
		return m_locationRepresentations;
	}
	public NSMutableArray getDungeonRepresentations() {
		return m_dungeonRepresentations;
	}
	public NSMutableDictionary getMapLocationRepresentations() {
		return m_mapLocationRepresentations;
	}
	public MapCameraControl getCameraControl() {
		return m_cameraControl;
	}
	public MapTravelSpline getMapTravelSpline() {
		return m_travelSpline;
	}
	
	public MapSpline getMapSpline(int i) {
		return m_splines[i];
	}
	
	public MapScreenEffects getMapScreenEffects() {
		return m_screenEffects;
	}

	public void startMapEffects(string filename) {
		string path = AssetManager.getFilePath(filename, "effects");
		NSMutableArray effectSetup = NSArray<object>.arrayWithContentsOfFile(path);
		m_screenEffects.triggerAllEffects(effectSetup);
	}

	public void displayYouAreHere(bool display) {
		// Only one marker exists at a time: repeated show calls keep the first one, at the
		// location that was current then. Nothing is shown when there is no current location.
		if(display){
			if(m_youAreHere == null){
				MapLocation currentLocation = Adventure.it().getMapStatus().getCurrentLocation();
				if(currentLocation != null){
					float x, y;
					x = y = 0;
					currentLocation.getPosition(ref x, ref y);

					m_youAreHere = EffectManager.it().triggerEffect("party_marker", MathsUtils.Matrix4x4MakeTranslation(x, y, 0));
				}
			}
		}else if(m_youAreHere != null){
			EffectManager.it().stopEffect(ref m_youAreHere);
		}
	}

	public void setReplayLastQuest(bool replay) {
		m_canReplayQuest = replay;
	}

	public bool getReplayLastQuest() {
		return m_canReplayQuest;
	}

	public void onAppEnteredForeground() {
	}

	public void onAppEnteredBackground() {
	}

	public override void Dispose() {
		//Map locations
		foreach(NSValue item in m_mapLocationRepresentations.Values) {
			MapLocationRepresentation representation = (MapLocationRepresentation)item.pointerValue();
			if(representation != null){
				representation.Dispose();
			}
		}
		m_mapLocationRepresentations.release();
		
		//Care taking
		foreach(NSValue item in m_dungeonRepresentations) {
			MapLocationRepresentation representation = (MapLocationRepresentation)item.pointerValue();
			if(representation != null){
				representation.Dispose();
			}
		}
		m_dungeonRepresentations.release();
		
		foreach(NSValue item in m_locationRepresentations) {
			MapLocationRepresentation representation = (MapLocationRepresentation)item.pointerValue();
			if(representation != null){
				representation.Dispose();
			}
		}
		m_locationRepresentations.release();

		m_stateStack.clear();

		for(int i = 0; i < 12; i++){
			if(m_splines[i] != null){
				m_splines[i].Dispose();
			}
		}

		if(m_mapInstanceFinal != null){
			m_mapInstanceFinal.Dispose();
		}
		if(m_travelSpline != null){
			m_travelSpline.Dispose();
		}
		if(m_screenEffects != null){
			m_screenEffects.Dispose();
		}
		if(m_mapBacking != null){
			m_mapBacking.Dispose();
		}
		if(m_cameraControl != null){
			m_cameraControl.Dispose();
		}
		
		EffectManager.destroy();
		MapCrawler.destroy();


		base.Dispose();
	}

	MapBacking m_mapBacking;

	RenderableInstance m_mapInstanceFinal;

	NSMutableArray m_locationRepresentations;
	NSMutableArray m_dungeonRepresentations;
	NSMutableDictionary m_mapLocationRepresentations;

	int m_selectedLocation;

	float m_fadeAmount;

	bool m_showSettlements;

	MapCameraControl m_cameraControl;
	MapTravelSpline m_travelSpline;
	MapSpline[] m_splines = new MapSpline[12];
	MapLocationRepresentation m_blueDungeon;

	MapScreenEffects m_screenEffects;
	EffectInstance m_youAreHere;
	
	bool m_renderMapScreen; //Used by battle so the map doesn't logic, but can still draw.

	bool m_canReplayQuest;
}

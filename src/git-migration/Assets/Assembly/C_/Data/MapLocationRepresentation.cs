/*
 * Drives the map visuals for one map location as a small state machine over three effect slots:
 * icon, cog and highlight. The constructor picks an effect name for each slot and phase (intro,
 * idle, highlighted, hide) from the location's region and type. Callers post a wanted state with
 * requestState or setToHighlight, and gameUpdate applies it on the next tick. gameUpdate then
 * finishes intro and hide transitions once the icon effect reports it is done. Every start, switch
 * or stop of a slot's effect goes through changeEffectInstance at the location's translation, and
 * intersectsWith only reports hits while the location is fully visible.
 */
using UnityEngine;

public class MapLocationRepresentation {
	public MapLocationRepresentation(MapLocation mapLocation) {
		m_location = mapLocation;
		// A new representation rests in Disabled with nothing pending, so no effect appears until
		// a Visible request reaches gameUpdate.
		m_state = MapLocationState.eMapLocationDisabled;
		m_requestedState = MapLocationState.eMapLocationNone;
		m_iconInstance = null;
		m_cogInstance = null;
		m_highlightInstance = null; 
		m_iconEffectIntro = null;
		m_iconEffectIdle = null;
		m_iconEffectHighlight = null;
		m_cogEffectIntro = null;
		m_cogEffectIdle = null;
		m_cogEffectHighlight = null;
		m_highlightEffectIntro = null;
		m_highlightEffectIdle = null;
		m_highlightEffectHighlight = null;
		m_highlightEffectHide = null;

		float x = 0;
		float y = 0;
		m_location.getPosition(ref x, ref y);
		// Translation only, with no rotation or scale, so column 3 of this matrix holds the
		// location's position and intersectsWith reads it back from there.
		m_transform = MathsUtils.Matrix4x4MakeTranslation(x, y, 0); //World Position off center

		//Work out the icon set we need.
		IconType iconSet = IconType.eOrcsGoblinIcons;
		switch(mapLocation.getRegionID()){
		case WQMapRegion.eWQMapRegionFirst:
		case WQMapRegion.eWQMapRegionWissenland:
			iconSet = IconType.eOrcsGoblinIcons;
			break;
		case WQMapRegion.eWQMapRegionAverland:
			iconSet = IconType.eAverlandIcons;
			break;
		case WQMapRegion.eWQMapRegionReikland:
			iconSet = IconType.eSkavenIcons;
			break;
		}

		MapLocationType locationType = mapLocation.getLocationType();
		// The checks run in the order white, blue, red, black, and the first true one wins. Every
		// other type, settlements included, falls through to the settlement effects.
		// MapLocationType derives these four flags from distinct ids, so at most one is set.
		if(locationType.isWhiteDungeon()){
			//White Dungeon effects
			m_iconEffectIntro = GlobalMembersMapLocationRepresentation.c_whiteDungeonIntroIcon[(int)iconSet];
			m_iconEffectIdle = GlobalMembersMapLocationRepresentation.c_whiteDungeonIdleIcon[(int)iconSet];
			m_iconEffectHighlight = GlobalMembersMapLocationRepresentation.c_whiteDungeonHighlightIcon[(int)iconSet];
			m_iconEffectHide = GlobalMembersMapLocationRepresentation.c_whiteDungeonHideIcon[(int)iconSet];

			m_cogEffectIntro = null;
			m_cogEffectIdle = null;
			m_cogEffectHighlight = null;
			m_cogEffectHide = null;

			m_highlightEffectIntro = null;
			m_highlightEffectIdle = null;
			// A dungeon's highlight slot has an effect only in the highlighted phase; in the other
			// phases it is null, so that slot is stopped or left empty.
			m_highlightEffectHighlight = "settlement_highlighted";
			m_highlightEffectHide = null;
		}else if(locationType.isBlueDungeon()){
			//Blue Dungeon effects
			m_iconEffectIntro = "blue_dungeon_intro";
			m_iconEffectIdle = "blue_dungeon_idle";
			m_iconEffectHighlight = "blue_dungeon_highlighted";
			m_iconEffectHide = "blue_dungeon_hide";

			m_cogEffectIntro = null;
			m_cogEffectIdle = null;
			m_cogEffectHighlight = null;
			m_cogEffectHide = null;

			m_highlightEffectIntro = null;
			m_highlightEffectIdle = null;
			m_highlightEffectHighlight = "settlement_highlighted";
			m_highlightEffectHide = null;
		}else if(locationType.isRedDungeon()){
			//Red Dungeon effects
			m_iconEffectIntro = GlobalMembersMapLocationRepresentation.c_redDungeonIntroIcon[(int)iconSet];
			m_iconEffectIdle = GlobalMembersMapLocationRepresentation.c_redDungeonIdleIcon[(int)iconSet];
			m_iconEffectHighlight = GlobalMembersMapLocationRepresentation.c_redDungeonHighlightIcon[(int)iconSet];
			m_iconEffectHide = GlobalMembersMapLocationRepresentation.c_redDungeonHideIcon[(int)iconSet];

			m_cogEffectIntro =  null;  
			m_cogEffectIdle =  null;   
			m_cogEffectHighlight =  null;  
			m_cogEffectHide = null;

			m_highlightEffectIntro = null;
			m_highlightEffectIdle = null;
			m_highlightEffectHighlight = "settlement_highlighted";
			m_highlightEffectHide = null;
		}else if(locationType.isBlackDungeon()){
			//Black Dungeon effects
			m_iconEffectIntro = GlobalMembersMapLocationRepresentation.c_blackDungeonIntroIcon[(int)iconSet];
			m_iconEffectIdle = GlobalMembersMapLocationRepresentation.c_blackDungeonIdleIcon[(int)iconSet];
			m_iconEffectHighlight = GlobalMembersMapLocationRepresentation.c_blackDungeonHighlightIcon[(int)iconSet];
			m_iconEffectHide = GlobalMembersMapLocationRepresentation.c_blackDungeonHideIcon[(int)iconSet];

			m_cogEffectIntro =  null;  
			m_cogEffectIdle =  null;   
			m_cogEffectHighlight =  null;  
			m_cogEffectHide =  null;   

			m_highlightEffectIntro = null;
			m_highlightEffectIdle = null;
			m_highlightEffectHighlight = "settlement_highlighted";
			m_highlightEffectHide = null;
		}else{
			//This is a settlement so apply the settlement effects
			m_iconEffectIntro = null;
			m_iconEffectIdle = "settlement_idle";
			m_iconEffectHighlight = "settlement_highlighted";
			m_iconEffectHide = null;

			m_cogEffectIntro = null;
			m_cogEffectIdle = null;
			m_cogEffectHighlight = null;
			m_cogEffectHide = null;

			m_highlightEffectIntro = null;
			m_highlightEffectIdle = null;
			m_highlightEffectHighlight = null;
			m_highlightEffectHide = null;
		}

	}

	public virtual void Dispose() {
		// Passing a null name stops whatever instance a slot holds; an empty slot is left alone.
		changeEffectInstance(ref m_iconInstance, null);
		changeEffectInstance(ref m_cogInstance, null);
		changeEffectInstance(ref m_highlightInstance, null);
	}

	public void gameUpdate(float timeDelta) {
		// Disabled with no pending request is the resting state, and it costs nothing per frame.
		if(m_state == MapLocationState.eMapLocationDisabled && m_requestedState == MapLocationState.eMapLocationNone){
			return;
		}

		// Requests are applied first, then transitions are advanced in the same call. A transition
		// whose icon slot is empty therefore completes within one tick.
		if(m_requestedState != MapLocationState.eMapLocationNone){

			switch(m_requestedState) {
			case MapLocationState.eMapLocationDisabled:
				// The hide effects start from any state, including Disabled; in that case the
				// empty icon slot lets the transition below finish at once.
				changeEffectInstance(ref m_cogInstance, m_cogEffectHide);
				changeEffectInstance(ref m_iconInstance, m_iconEffectHide);
				changeEffectInstance(ref m_highlightInstance, m_highlightEffectHide);

				m_state = MapLocationState.eMapLocationTransitionToDisabled;
				break;

			case MapLocationState.eMapLocationVisible:
				// Only a Disabled location plays the intro. From highlighted or mid-transition it
				// jumps straight to the idle effects, which is how un-highlighting returns to
				// normal.
				if(m_state == MapLocationState.eMapLocationDisabled){
					changeEffectInstance(ref m_cogInstance, m_cogEffectIntro);
					changeEffectInstance(ref m_iconInstance, m_iconEffectIntro);
					changeEffectInstance(ref m_highlightInstance, m_highlightEffectIntro);
					
					m_state = MapLocationState.eMapLocationTransitionToVisible;
				}else{
					changeEffectInstance(ref m_cogInstance, m_cogEffectIdle);
					changeEffectInstance(ref m_iconInstance, m_iconEffectIdle);
					changeEffectInstance(ref m_highlightInstance, m_highlightEffectIdle);

					m_state = MapLocationState.eMapLocationVisible;
				}
				break;

			case MapLocationState.eMapLocationHighlighted:
				// The cog slot is not touched by highlighting, so it keeps whatever effect it was
				// already running.
				changeEffectInstance(ref m_iconInstance, m_iconEffectHighlight);
				changeEffectInstance(ref m_highlightInstance, m_highlightEffectHighlight);

				m_state = MapLocationState.eMapLocationHighlighted;
				break;
			}
		}

		// Completion waits only on the icon effect. The cog and highlight effects are swapped or
		// stopped whether or not they have finished.
		switch(m_state){
		case MapLocationState.eMapLocationTransitionToVisible:
			if(m_iconInstance != null){
				if(m_iconInstance.isEffectFinished()){
					changeEffectInstance(ref m_cogInstance, m_cogEffectIdle);
					changeEffectInstance(ref m_iconInstance, m_iconEffectIdle);
					changeEffectInstance(ref m_highlightInstance, m_highlightEffectIdle);

					m_state = MapLocationState.eMapLocationVisible;
				}
			}else {
				changeEffectInstance(ref m_cogInstance, m_cogEffectIdle);
				changeEffectInstance(ref m_iconInstance, m_iconEffectIdle);
				changeEffectInstance(ref m_highlightInstance, m_highlightEffectIdle);
				
				m_state = MapLocationState.eMapLocationVisible;
			}
			break;
			
		case MapLocationState.eMapLocationTransitionToDisabled:
			if(m_iconInstance != null){
				if(m_iconInstance.isEffectFinished()){
					changeEffectInstance(ref m_cogInstance, null);
					changeEffectInstance(ref m_iconInstance, null);
					changeEffectInstance(ref m_highlightInstance, null);
					
					m_state = MapLocationState.eMapLocationDisabled;
				}
			}else{
				changeEffectInstance(ref m_cogInstance, null);
				changeEffectInstance(ref m_iconInstance, null);
				changeEffectInstance(ref m_highlightInstance, null);
				
				m_state = MapLocationState.eMapLocationDisabled;
			}
			break;
		}

		// The pending request is cleared after one update, so it is applied once. Several requests
		// made between updates overwrite each other, and only the last one takes effect.
		m_requestedState = MapLocationState.eMapLocationNone;
	}

	public void requestState(MapLocationState state) {
		m_requestedState = state;
	}

	public MapLocationState getState() {
		return m_state;
	}

	public void setToHighlight(bool highlight) {
		// Un-highlighting a disabled location is ignored, because a Visible request from Disabled
		// would play its intro and show it. A highlight request from Disabled is not blocked.
		if(!highlight && m_state == MapLocationState.eMapLocationDisabled){
			return;
		}

		if(highlight){
			requestState(MapLocationState.eMapLocationHighlighted);
		}else{
			requestState(MapLocationState.eMapLocationVisible);
		}
	}
	
	public MapLocation getMapLocation() {
		return m_location;
	}

	public bool intersectsWith(Vector4 worldPos) {
		// Highlighted and transitioning locations return false; only the steady Visible state can
		// be hit.
		if(m_state != MapLocationState.eMapLocationVisible){
			return false;
		}
		
		Vector4 position = m_transform.GetColumn(3);
		
		// For example, a location at (3, 4) and a tap at (3.3, 4.3), both with z 0 and w 1, are
		// about 0.42 apart, so the tap counts as a hit.
		float distance = VectorMathHelpers.Vector4Distance(worldPos, position);
		return (distance < 0.5f); //Effectinstance has a tight hitter so if we intersect a map location we should perfom an action we need to tight to the hitter
	}

	/// <summary>
	/// Four cases: a live instance with a name switches in place, and a live instance with null is
	/// stopped. An empty slot with a name triggers a new effect at m_transform, and an empty slot
	/// with null does nothing.
	/// </summary>
	private void changeEffectInstance(ref EffectInstance effectInstance, string effectName) {
		if(effectInstance != null){
			if(effectName != null){
				EffectManager.it().switchEffect(effectInstance, effectName);
			}else{
				EffectManager.it().stopEffect(ref effectInstance);
			}
		}else if(effectName != null){
			effectInstance = EffectManager.it().triggerEffect(effectName, m_transform);
		}
	}

	MapLocation m_location;

	MapLocationState m_requestedState;
	MapLocationState m_state;

	EffectInstance m_iconInstance;
	EffectInstance m_cogInstance;
	EffectInstance m_highlightInstance;

	string m_iconEffectIntro;
	string m_iconEffectIdle;
	string m_iconEffectHighlight;
	string m_iconEffectHide;

	string m_cogEffectIntro;
	string m_cogEffectIdle;
	string m_cogEffectHighlight;
	string m_cogEffectHide;

	string m_highlightEffectIntro;
	string m_highlightEffectIdle;
	string m_highlightEffectHighlight;
	string m_highlightEffectHide;

	Matrix4x4 m_transform;
}

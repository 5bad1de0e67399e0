/*
 * Map-screen state in which the player picks where to travel. onPush fetches the location-info
 * overlay, builds the map controller once, and pushes a camera-centring state and then a
 * location-display state. onTap selects the tapped location, looks up its distance from the
 * current location and records the weeks and target in the shared MapStatus. update handles one
 * queued action per frame: travel, back, or fast travel on or off. onPop pushes a display state
 * for the chosen target, so the target and weeks must already be set by onTap or
 * enterCurrentLocation.
 */
using System;

public class MetaGameStateUserActive : IMetaGameState
{
	private OverlayMapLocationInfo m_overlayMapLocationInfo;

	private MetaGameMapController m_controller;

	private bool m_showFastTravel;

	/// <summary>
	/// Hands the registrar this state's name and its create function so the state can be built from
	/// the name "user_active".
	/// </summary>
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(MetaGameStateUserActive.getNameStatic(), new IMetaGameStateCreationFunction(MetaGameStateUserActive.create), null, null);

	/// <summary>
	/// Frame countdown that onPush sets to 10. update decrements it, and when it reaches 0 while a
	/// controller is in use, input focus is given to MapCrawler once.
	/// </summary>
	private int checkMapFocusPending;

	public MetaGameStateUserActive(NSMutableDictionary dict)
	{
		this.m_overlayMapLocationInfo = null;
		this.m_controller = null;
		this.m_showFastTravel = false;
	}

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateUserActive(dict);
	}

	public static string getNameStatic()
	{
		return "user_active";
	}

	public override string getNameIMetaGameState()
	{
		return MetaGameStateUserActive.getNameStatic();
	}

	public override bool respondsToIMetaGameState(string typeName)
	{
		return typeName.Equals(MetaGameStateUserActive.getNameStatic()) || base.respondsToIMetaGameState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Each location representation is either processed as the hit or unhighlighted. Tapping the
	/// current location sets weeks to 0 and the target to the current location. Tapping another
	/// location queries the link distance; if exactly one row comes back, that distance becomes the
	/// weeks to travel. Returns false on every path.
	/// </summary>
	public override bool onTap(UnityEngine.Vector4 worldPos)
	{
		MapStatus mapStatus = Adventure.it().getMapStatus();
		NSMutableDictionary mapLocationRepresentations = MapScreen.it().getMapLocationRepresentations();
		// If this stays false, the selection is cleared to -1 after the loop. That happens for an
		// empty tap, or for an unlinked black dungeon when no later match sets it again.
		bool locationSelected = false;
		foreach (DictionaryValueItem current in mapLocationRepresentations.Values)
		{
			MapLocationRepresentation maplocationRepresentation = (MapLocationRepresentation)current.pointerValue();
			if (maplocationRepresentation.intersectsWith(worldPos))
			{
				MapLocation mapLocation = maplocationRepresentation.getMapLocation();
				MapScreen.it().selectLocation(mapLocation.getID());
				locationSelected = true;
				// The current location counts as a valid choice with zero travel time. The overlay
				// is told that travel is possible.
				if (mapLocation.getID() == mapStatus.getCurrentLocationID())
				{
					maplocationRepresentation.setToHighlight(true);
					mapStatus.setWeeksToTravel(0);
					mapStatus.setTargetLocation(mapStatus.getCurrentLocationID());
					this.m_overlayMapLocationInfo.onMapLocationSelectedcanTravel(mapLocation, true);
				}
				else
				{
					// The two ids are formatted as integers into the query. The single result
					// column is the distance, read below as a number of weeks.
					string query = NSString.stringWithFormat("SELECT distance FROM linkLocationNetwork WHERE start_location_id=%i AND end_location_id=%i", new object[]
					{
						mapStatus.getCurrentLocationID(),
						mapLocation.getID()
					});
					SQLResult sQLResult = new SQLResult(Database.it().queryDatabase(query));
					// Zero rows (no link) or several rows both count as no route. In that case the
					// target, weeks and highlight are left unchanged and the overlay is not
					// notified.
					bool canTravel = sQLResult.getRowCount() == 1;
					if (canTravel)
					{
						// Row 0, column 0 holds the distance. For example, a distance of 3 sets
						// weeks to 3 and targets this location.
						int weeksToTravel = sQLResult.intForColumnIndex(0, 0);
						mapStatus.setWeeksToTravel(weeksToTravel);
						mapStatus.setTargetLocation(mapLocation.getID());
						maplocationRepresentation.setToHighlight(true);
						this.m_overlayMapLocationInfo.onMapLocationSelectedcanTravel(mapLocation, canTravel);
					}
					else if (mapLocation.getLocationType().isBlackDungeon())
					{
						// An unreachable black dungeon is deselected. Other unreachable locations
						// stay selected but get no travel info.
						locationSelected = false;
					}
				}
			}
			else
			{
				// Every representation the tap misses loses its highlight, so at most the tapped
				// ones stay lit.
				maplocationRepresentation.setToHighlight(false);
			}
		}
		if (!locationSelected)
		{
			MapScreen.it().selectLocation(-1);
		}
		return false;
	}

	/// <summary>
	/// Must run before onTap, because onTap uses the overlay fetched here. The controller is
	/// created only when none exists; onPop releases it, so each push after a pop builds a fresh
	/// one.
	/// </summary>
	public override void onPush()
	{
		base.onPush();
		this.checkMapFocusPending = 10;
		MapScreen.it().selectLocation(-1);
		this.m_overlayMapLocationInfo = (OverlayMapLocationInfo)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMapLocationInfo);
		if (this.m_controller == null)
		{
			this.m_controller = (MetaGameMapController)new MetaGameMapController().initWithNibNamebundle(null, null);
			Adventure.it().getMetaGameController().view.addSubview(this.m_controller.view);
			this.m_controller.setButtonModes();
		}
		// Pushed in order: camera centring first, then the location display. Route splines are
		// shown only when the party is not standing in a settlement.
		IMetaGameState state = MetaGameStateFactory.it().createObject("center_camera");
		MapScreen.it().pushState(state);
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey("show_locations", "type");
		MapStatus mapStatus = Adventure.it().getMapStatus();
		MapLocation currentLocation = mapStatus.getCurrentLocation();
		nSMutableDictionary.setObjectforKey(!currentLocation.isSettlement(), "display_splines");
		IMetaGameState state2 = MetaGameStateFactory.it().createObject(nSMutableDictionary);
		MapScreen.it().pushState(state2);
		MapScreen.it().displayYouAreHere(true);
		// Unlocks a journal page by id and shows the unlock notification each time this state is
		// pushed.
		Journal.it().unlockWithPageID(182, true, false, false);
		Journal.it().showUnlockNotification();
		this.m_showFastTravel = false;
	}

	/// <summary>
	/// Disables the camera and pushes a show_locations state that lists only the target, without
	/// splines. It then detaches and releases the controller if one exists.
	/// </summary>
	public override void onPop()
	{
		base.onPop();
		MapScreen.it().getCameraControl().setEnableCamera(false);
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey("show_locations", "type");
		NSMutableArray nSMutableArray = new NSMutableArray();
		// A target id of 0 counts as no target, and the to_show array is left empty.
		if (Adventure.it().getMapStatus().getTargetLocationID() != 0)
		{
			nSMutableArray.addObject(Adventure.it().getMapStatus().getTargetLocationID());
		}
		nSMutableDictionary.setObjectforKey(nSMutableArray, "to_show");
		nSMutableDictionary.setObjectforKey(false, "display_splines");
		// A one-second wait is added when no travel time is pending. For example, entering the
		// current location sets weeks to 0, so the wait applies.
		if (Adventure.it().getMapStatus().getWeeksToTravel() < 1)
		{
			nSMutableDictionary.setObjectforKey(1f, "wait");
		}
		IMetaGameState state = MetaGameStateFactory.it().createObject(nSMutableDictionary);
		MapScreen.it().pushState(state);
		if (this.m_controller != null)
		{
			this.m_controller.view.removeFromSuperview();
			this.m_controller.release();
			this.m_controller = null;
		}
	}

	/// <summary>
	/// The camera is off while another state sits above this one. onResume turns it back on and
	/// hides fast travel.
	/// </summary>
	public override void onSuspend()
	{
		base.onSuspend();
		MapScreen.it().getCameraControl().setEnableCamera(false);
	}

	public override void onResume()
	{
		base.onResume();
		MapScreen.it().getCameraControl().setEnableCamera(true);
		this.m_showFastTravel = false;
	}

	/// <summary>
	/// The header inventory button and the region overlay are shown again every frame. Location
	/// info is shown only while something is selected (-1 means nothing is).
	/// </summary>
	public override void update(float timeStep)
	{
		base.update(timeStep);
		OverlayHeaderTab overlayHeaderTab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
		if (overlayHeaderTab != null)
		{
			overlayHeaderTab.showInventoryButton();
		}
		int selectedLocation = MapScreen.it().getSelectedLocation();
		if (selectedLocation != -1)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayMapLocationInfo);
		}
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayRegionInfo);
		if (this.checkMapFocusPending > 0)
		{
			this.checkMapFocusPending--;
			if (this.checkMapFocusPending == 0 && OverlayManager.it().controllerIsUsed())
			{
				MapCrawler.TakeInputFocus();
			}
		}
		if (this.m_showFastTravel)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayFastTravel);
		}
		// Only basic-actor actions are handled. clearAction at the end consumes whatever action
		// was pending, so each action is seen once.
		IMetaGameAction metaGameAction = MetaGameActionManager.it().requestAction();
		if (metaGameAction != null && metaGameAction.getActionType() == EMetaGameActorType.MetaGameActor_Base)
		{
			MetaGameActionBasic metaGameActionBasic = (MetaGameActionBasic)metaGameAction;
			if (metaGameActionBasic.getActionString().Equals("travel"))
			{
				// Travelling to the location the party is already at means entering it, not
				// moving. Otherwise the selection is cleared and this state pops, and onPop shows
				// the target.
				if (Adventure.it().getMapStatus().getTargetLocationID() == Adventure.it().getMapStatus().getCurrentLocationID())
				{
					this.enterCurrentLocation();
					return;
				}
				MapScreen.it().selectLocation(-1);
				MapScreen.it().popState(this);
			}
			else if (metaGameActionBasic.getActionString().Equals("back_header_tab"))
			{
				// The back action replaces the whole game view with the opening screen, with no
				// object passed to it.
				GameViewOptions options = GameViewOptions.optionsWithName("OpeningScreenController");
				options.objectVar = null;
				GameViewInit view = new GameViewInit("OpeningScreenController", "StandardLoadingController", options);
				GameControl.it().swapGameView(view, 0f);
			}
			else if (metaGameActionBasic.getActionString().Equals("fast_travel"))
			{
				this.m_showFastTravel = true;
			}
			else if (metaGameActionBasic.getActionString().Equals("fast_travel_off"))
			{
				this.m_showFastTravel = false;
			}
		}
		MetaGameActionManager.it().clearAction();
	}

	/// <summary>
	/// Does nothing when the party is empty. Otherwise it sets weeks to 0 and the target to the
	/// current location before popping, so onPop adds its one-second wait.
	/// </summary>
	private void enterCurrentLocation()
	{
		if (Adventure.it().getParty().getPartyCount() > 0)
		{
			Adventure.it().getMapStatus().setWeeksToTravel(0);
			Adventure.it().getMapStatus().setTargetLocation(Adventure.it().getMapStatus().getCurrentLocationID());
			MapScreen.it().popState(this);
		}
	}
}

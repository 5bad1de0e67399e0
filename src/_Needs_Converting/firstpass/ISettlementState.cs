/*
 * Runs the screen states of a settlement, plus a tap helper and a map controller. Each of the four
 * states has a static registrar field that pairs its name string with its create method, and the
 * factory names used in pushState calls match those strings. The settlement screen drives a state
 * through onPush, update, onResume and onPop. The home state builds its view on push, polls
 * overlays and actions every frame, and pushes child states (arrival event, location screens, a
 * black fade), coming back through onResume when they pop. An m_transitioning flag in the home and
 * market states ignores repeat enter or leave requests while a 0.3 s fade runs.
 */
using System;
using UnityEngine;
using ExtensionMethods;


/// <summary>
/// Root state of a visit: shows the home view, sends the player into locations, and runs the leave
/// sequence through a black fade and the exit event.
/// </summary>
public class SettlementStateHome : ISettlementState
	{
        /// <summary>
        /// The dictionary is ignored. Every field starts cleared, so the first update pushes the
        /// arrival event.
        /// </summary>
        public SettlementStateHome(NSMutableDictionary dict)
		{
			m_homeController = null;
			m_hasCompletedOnArrivalEvent = false;
			m_eventOnResume = false;
			m_isLeavingSettlement = false;
			m_transitioning = false;
			// One slot per location enum value, read and written by (int)WQSettlementLocation.
			// onPush fills slots 0 to 12 with zero before any are read.
			m_visitedSettlementLocationCount = new NSMutableArray().initWithCapacity(13);
		}
		
		public override void Dispose()
		{
			// Releases the array allocated in the constructor. The home controller is released in
			// onPop instead.
			m_visitedSettlementLocationCount.release();
			base.Dispose();
		}
		
		//////////////////////////////////////////////
        // ISettlementStateRegistrar Static members //
        //////////////////////////////////////////////
        private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(getNameStatic(), create, null, null);

        /// <summary>
        /// Factory callback given to the registrar. It builds a fresh state for each request.
        /// </summary>
        public static ISettlementState create(NSMutableDictionary dict)
        {
            return new SettlementStateHome(dict);
        }

        ///////////////////////////////////
        // Static members                //
        ///////////////////////////////////

        public static string getNameStatic()
        {
            // This string is the key the factory uses to build this state.
            return "home";
        }

		///////////////////////////////////
        // Overriden functions           //
        ///////////////////////////////////
        public override string getNameISettlementState()
        {
            return getNameStatic();
        }

		/// <summary>
		/// True for this state's own name. Any other name is passed to the base class, so a query
		/// for a base type name can still match.
		/// </summary>
		public override bool respondsToISettlementState(string typeName)
		{
			if (!typeName.Equals(getNameStatic()))
			{
				return base.respondsToISettlementState(typeName);
			}
			return true;
		}

		public override void onPush()
		{
			base.onPush();
			// The header reads the localised waiting text followed by the current location's
			// display name.
			Adventure.it().getAdventureHeader().setDescription(NSString.stringWithFormat("% %", Localisation.GetLocalisedString("WAITING_OUTSIDE"), Adventure.it().getMapStatus().getCurrentLocation().getDisplayName()));
			
			// With video menus on, the location's own background video plays. Without that
			// feature, a static image is used.
			if (GameSettings.it().getFeature(eFeature.eFeatureVideoMenus))
			{
				string videoName = Adventure.it().getMapStatus().getCurrentLocation().getVideoBackgroundName();
				if (videoName != null)
                {
					SettlementScreen.it().startVideo(videoName);
                }
                else
                {
					SettlementScreen.it().startVideo("Siegfriedhof_Main"); // Fallback in case data isn't available
                }
            }
            else
            {
                SettlementScreen.it().showBackgroundImage("Siegfriedhof_Backing.jpg");
            }
            UIView m_baseView = SettlementScreen.it().getSettlementBaseView();
			// The controller is given this state, and its view is added under the settlement base
			// view. onPop removes and releases both.
			m_homeController = (SettlementHomeController) new SettlementHomeController().initSettlementHome(this);
            m_baseView.addSubview(m_homeController.view);

            // Resets all 13 visit counters to zero. Counts last only while this instance stays
            // pushed. Arguments are value first, then index, as in moveToLocation.
            for (int i = 0; i < 13; i++)
            {
				m_visitedSettlementLocationCount.setObjectatIndexedSubscript(0, i);
            }
			
            // Fades the colour overlay away to reveal the settlement just built.
            OverlayFadeToColour fade = (OverlayFadeToColour)OverlayManager.it().getComponent(OverlayComponentType.eOverlayFadeToColour);
			fade.fadeOut();

            // Set here and cleared in onPop, so the screen's flag matches whether this state is on
            // the stack.
            SettlementScreen.it().setIsInSettlement(true);

            // These per-visit flags drive the edge checks in update and must restart on each push.
            iapShowing = false;
            autoButtonSelectDone = false;
        }
		
		public override void onPop()
		{
			base.onPop();
			// The view must leave the hierarchy before the controller is released. The field is
			// nulled so later calls can't reach the freed controller.
			m_homeController.view.removeFromSuperview();
			m_homeController.release();
			m_homeController = null;

            //Convert to new data format by changing m_visitedSettlementLocationCount to look like what is expected by the new location order system
            NSMutableDictionary convertedDictionary = NSMutableDictionary.dictionaryWithCapacity(12);
			for(int i = 1; i < 13; i++) // Location ids start at 1
            {
                string query = NSString.stringWithFormat("SELECT name FROM SettlementLocation WHERE id=%i", i);
                SQLResult result = new SQLResult(Database.it().queryDatabase(query));
                convertedDictionary.setObjectforKey(m_visitedSettlementLocationCount.objectAtIndex(i), result.stringForColumnIndex(0, 0));
            }

            // Pairs with setIsInSettlement(true) in onPush.
            SettlementScreen.it().setIsInSettlement(false);
		}

		public override void onSuspend()
		{
			base.onSuspend();
		}
		
		/// <summary>
		/// Runs when a child state pushed from here pops. Leaving takes priority, then an
		/// immediate-leave request, then a pending location event. Otherwise the home view is
		/// restored.
		/// </summary>
		public override void onResume()
		{
			base.onResume();
			// Any child that returned has ended the transition, so location requests are accepted
			// again.
			m_transitioning = false;
			// The leaving flag is set just before pushing fade_in_black. When that fade returns,
			// the visit ends here.
			if (m_isLeavingSettlement)
			{
				MapStatus mStatus = Adventure.it().getMapStatus();
				int exitEventID = GlobalMembersSettlementLocationHelper.getEventAtSettlementLocation(mStatus.getCurrentLocationID(), WQSettlementLocation.eWQSettlementLocationExitSettlement);
				// An ID above zero means an exit event is set for this location. Clearing it after
				// the request makes it fire once.
				if (exitEventID > 0)
				{
					EventManager.it().requestEventChain(exitEventID);
					GlobalMembersSettlementLocationHelper.clearSettlementLocationEvent(mStatus.getCurrentLocationID(), WQSettlementLocation.eWQSettlementLocationExitSettlement);
				}
				SettlementScreen.it().popState(this);
			}
			else
			{
				Journal.it().showUnlockNotification();
                // Sets the leaving flag and then pushes a fade, so the fade's own return takes the
                // leaving branch above and pops this state.
                if (SettlementScreen.it().shouldLeaveImmediately())
                {
                    m_isLeavingSettlement = true;
					ISettlementState nextState = SettlementStateFactory.it().createObject("fade_in_black");
                    SettlementScreen.it().pushState(nextState);

                }
                else if (m_eventOnResume)
                {
					// m_eventOnResume was set by moveToLocation for locations with a follow-up.
					// Clearing it after the push means the next resume, after settlement_event
					// returns, falls to the restore branch.
					ISettlementState nextState = SettlementStateFactory.it().createObject("settlement_event");
                    SettlementScreen.it().pushState(nextState);
                    m_eventOnResume = false;
                }
                else
                {
                    // The view was faded to zero when a location was entered. It fades back in
                    // only once the arrival event has been pushed; returning from the arrival
                    // event itself also takes this branch.
                    if (m_hasCompletedOnArrivalEvent == true)
                    {
                        UIView.animateWithDurationanimations(0.3f, () => m_homeController.view.alpha = 1.0f);
                    }
                    // The game is saved on every plain return to the home view, not on leave or
                    // event returns.
                    SaveGameManager.it().saveGame();

                    // The selected warrior may have changed inside the child state, so the
                    // controller is updated before refreshing.
                    m_homeController.onWarriorChanged(SettlementScreen.it().getSelectedWarrior());
                    m_homeController.refresh();
                }
			}
		}
		
		/// <summary>
		/// Runs every frame. It refreshes header buttons, watches the purchase overlay, pushes the
		/// arrival event once, and handles leave actions.
		/// </summary>
		public override void update(float timeStep)
		{
			base.update(timeStep);
			OverlayHeaderTab overlayHeaderTab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);

            // The inventory button is re-shown every frame unless a location fade is running.
            if (!m_transitioning) 
			{
			overlayHeaderTab.showInventoryButton();
			}
            if (Adventure.it().getMetaGameController().getOrientation() == GameOrientation.eGameOrientationPortrait)
            {  // is in portrait mode, i.e. useful screen real estate
                // update the character screen
                OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterView);
            }

            //Check if that IAP overlay appeared - if it did, it probably was a successful purchase, and we need to update the characters
            OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
            // Edge detection: while the purchase overlay shows, the flag is set. On the first
            // frame it is gone, the warrior and view refresh once. Showing for 3 frames then
            // hiding gives a single refresh on frame 4.
            if (iap.state == OverlayComponentState.eOverlayComponentShowing)
            {
                iapShowing = true;
            }
            else if (iapShowing)
            {
                iapShowing = false;
                m_homeController.onWarriorChanged(SettlementScreen.it().getSelectedWarrior());
                m_homeController.refresh();
            }
			overlayHeaderTab.hideBackButton();
			overlayHeaderTab.showSettlementTabButton();

			// The arrival event is pushed on the first update after onPush. The flag makes that
			// happen once per instance.
			if (m_hasCompletedOnArrivalEvent == false)
			{
				ISettlementState nextState = SettlementStateFactory.it().createObject("arrival_event");
				SettlementScreen.it().pushState(nextState);
				m_hasCompletedOnArrivalEvent = true;
			}
            else if (!m_transitioning && !iapShowing && !autoButtonSelectDone && UICamera.currentScheme == UICamera.ControlScheme.Controller)
            {   // no transition, no iaps in progress, the iap no longer has focus, and we're still using the controller
                // With a controller scheme, focus goes to the go-adventuring button once per push.
                // This waits until no fade or purchase overlay is active.
                UICamera.selectedObject = m_homeController.m_GoAdventuringButton.unityButton.gameObject;
                autoButtonSelectDone = true;
            }
			
			// Both leave strings clear the action, set the leaving flag and push the black fade.
			// Other actions stay queued because clear is only called on a match.
			IMetaGameAction action = MetaGameActionManager.it().requestAction();
            if (action != null)
            {
                if (action.getActionType() == MetaGameAction.eMetaGameActionBasic)
                {
                    MetaGameActionBasic basicAction = (MetaGameActionBasic)action;
					if (basicAction.getActionString().Equals("back_header_tab"))
					{
						MetaGameActionManager.it().clearAction();
								
						m_isLeavingSettlement = true;
						ISettlementState nextState = SettlementStateFactory.it().createObject("fade_in_black");
						SettlementScreen.it().pushState(nextState);
					}
					if (basicAction.getActionString().Equals("settlement_leave"))
					{
						MetaGameActionManager.it().clearAction();
						m_isLeavingSettlement = true;
						ISettlementState nextState = SettlementStateFactory.it().createObject("fade_in_black");
						SettlementScreen.it().pushState(nextState);
					}
				}
            }
		}

        /// <summary>
        /// Every state in this file returns true here.
        /// </summary>
        public override bool destroyOnPop()
        {
            return true;
        }

        ///////////////////////////////////
        // Member functions              //
        ///////////////////////////////////

        public SettlementHomeController getHomeController()
		{
			return m_homeController;
		}
        /// <summary>
        /// Requests made during a transition are dropped. The ten listed locations fade the home
        /// view to zero over 0.3 s, and the completion callback then calls moveToLocation.
        /// </summary>
        public void onSettlementLocationEnterRequested(WQSettlementLocation settlementLocationID)
        {
			if (m_transitioning) {
				return;
			}
		    switch ( settlementLocationID )
            {
            case WQSettlementLocation.eWQSettlementLocationFirst:
            case WQSettlementLocation.eWQSettlementLocationAlchemist:
			case WQSettlementLocation.eWQSettlementLocationDwarfRunesmith:
            case WQSettlementLocation.eWQSettlementLocationTrainingGrounds:
			case WQSettlementLocation.eWQSettlementLocationTemple:
            case WQSettlementLocation.eWQSettlementLocationMarket:
			case WQSettlementLocation.eWQSettlementLocationAdventurersGuild:
			case WQSettlementLocation.eWQSettlementLocationTeleporter:
			case WQSettlementLocation.eWQSettlementLocationTrollslayerShrine:
			case WQSettlementLocation.eWQSettlementLocationTempleOfSigmar:
                UIView.animateWithDurationanimations(0.3f, () => {
					m_homeController.view.alpha = 0.0f;
				});

                UIView.animateWithDurationanimationscompletion(0.3f, () => {
					m_homeController.view.alpha = 0.0f;
                }, finished => {
					// Runs only after the fade ends, so the location state is pushed over an
					// invisible home view.
					moveToLocation(settlementLocationID);
                });

				break;
			default:
				break;
			}
			// Set after the switch. moveToLocation and onResume clear it again.
			m_transitioning = true;
        }

        /// <summary>
        /// Picks a destination by current region, moves the party there, and builds its quests and
        /// vendors. It then marks an immediate leave and pops the top state. Regions other than the
        /// two tested do nothing.
        /// </summary>
        private void teleportParty()
        {
            MapLocation curMapLocation = Adventure.it().getMapStatus().getCurrentLocation();
            WQMapRegion currentMapRegion = curMapLocation.getRegionID();
            if (currentMapRegion == WQMapRegion.eWQMapRegionFirst)
            {
				Adventure.it().getMapStatus().setCurrentLocation(95);
				Adventure.it().getQuestGenerationStatus().generateNewQuestsAtLocation(95);
				Adventure.it().getMapStatus().regenerateVendors();
				SettlementScreen.it().setLeaveImmediately(true);
				SettlementScreen.it().popState();
			}
			else if (currentMapRegion == WQMapRegion.eWQMapRegionReikland)
			{
				Adventure.it().getMapStatus().setCurrentLocation(37);
				Adventure.it().getQuestGenerationStatus().generateNewQuestsAtLocation(37);
				Adventure.it().getMapStatus().regenerateVendors();
                SettlementScreen.it().setLeaveImmediately(true);
				SettlementScreen.it().popState();
			}
		}
	
        private bool iapShowing;
		/// <summary>
		/// Per-visit count of entries into each location, indexed by location enum value.
		/// </summary>
		private NSMutableArray m_visitedSettlementLocationCount;
		private SettlementHomeController m_homeController;
		private bool m_hasCompletedOnArrivalEvent;
		private bool m_eventOnResume;
		private bool m_isLeavingSettlement;
		/// <summary>
		/// True from a location or leave request until the pushed state has been reached or has
		/// returned.
		/// </summary>
		private bool m_transitioning;
        private bool autoButtonSelectDone;
		
		private  void moveToLocation(WQSettlementLocation settlementLocationID)
        {
            UICamera.selectedObject = null; // clear the next selection, as screen changes cause objects to be destroyed

			// Reads the location's count and stores it plus one at the same index. A count of 2
			// becomes 3. The enum value must be under 13 to fall inside the filled slots.
			int currentVisitCount = m_visitedSettlementLocationCount.objectAtIndex((int)settlementLocationID).intValue();
            currentVisitCount++;
            m_visitedSettlementLocationCount.setObjectatIndexedSubscript(currentVisitCount, (int)settlementLocationID);

			// Each case builds a factory dictionary. Its "type" picks the state class, and for
			// default_location "controller_class" picks the controller. Some cases unlock a
			// journal page and show the notification before the push.
			switch (settlementLocationID)
			{
			case WQSettlementLocation.eWQSettlementLocationMarket:
			{
				NSMutableDictionary dictionaryMarket = new NSMutableDictionary();
				dictionaryMarket.setObjectforKey("market", "type");
				Journal.it().unlockWithPageID(31, true, false, false);
				Journal.it().showUnlockNotification();
				// The "market" type matches SettlementStateMarket's registered name, so no
				// controller class is needed.
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryMarket);
				SettlementScreen.it().pushState(nextState);
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationAdventurersGuild:
			{
				NSMutableDictionary dictionaryAdventurersGuild = new NSMutableDictionary();
				dictionaryAdventurersGuild.setObjectforKey("default_location", "type");
				dictionaryAdventurersGuild.setObjectforKey("SettlementAdventurersGuild", "controller_class");
				Journal.it().unlockWithPageID(179, true, false, false);
				Journal.it().showUnlockNotification();
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryAdventurersGuild);
				SettlementScreen.it().pushState(nextState);
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationTeleporter:
			{
				NSMutableDictionary dictionaryTeleport = new NSMutableDictionary();
				dictionaryTeleport.setObjectforKey("default_location", "type");
				dictionaryTeleport.setObjectforKey("SettlementTeleporter", "controller_class");
				Journal.it().unlockWithPageID(127, true, false, false);
				Journal.it().showUnlockNotification();
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryTeleport);
				SettlementScreen.it().pushState(nextState);
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationFirst:
			{
				// The first enum value opens the alehouse controller, with no journal unlock and
				// no follow-up event.
				NSMutableDictionary dictionaryAleHouse = new NSMutableDictionary();
				dictionaryAleHouse.setObjectforKey("default_location", "type");
				dictionaryAleHouse.setObjectforKey("SettlementAlehouse", "controller_class");
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryAleHouse);
				SettlementScreen.it().pushState(nextState);
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationAlchemist:
			{
				NSMutableDictionary dictionaryAlchemist = new NSMutableDictionary();
				dictionaryAlchemist.setObjectforKey("default_location", "type");
				dictionaryAlchemist.setObjectforKey("SettlementAlchemist", "controller_class");
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryAlchemist);
				SettlementScreen.it().pushState(nextState);
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationTemple:
			{
				NSMutableDictionary dictionaryTemple = new NSMutableDictionary();
				dictionaryTemple.setObjectforKey("default_location", "type");
				dictionaryTemple.setObjectforKey("SettlementTemple", "controller_class");
				Journal.it().unlockWithPageID(28, true, false, false);
				Journal.it().showUnlockNotification();
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryTemple);
				SettlementScreen.it().pushState(nextState);
				// Set after the push, so the settlement_event state is pushed when the temple
				// state returns.
				m_eventOnResume = true;
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationTrollslayerShrine:
			{
				NSMutableDictionary dictionaryTemple = new NSMutableDictionary();
				dictionaryTemple.setObjectforKey("default_location", "type");
				dictionaryTemple.setObjectforKey("SettlementTrollslayerShrine", "controller_class");
				Journal.it().unlockWithPageID(129, true, false, false);
				Journal.it().showUnlockNotification();
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryTemple);
				SettlementScreen.it().pushState(nextState);
				m_eventOnResume = true;
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationDwarfRunesmith:
			{
				NSMutableDictionary dictionaryRunesmith = new NSMutableDictionary();
				dictionaryRunesmith.setObjectforKey("default_location", "type");
				dictionaryRunesmith.setObjectforKey("SettlementRunesmith", "controller_class");
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryRunesmith);
				SettlementScreen.it().pushState(nextState);
				m_eventOnResume = true;
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationTempleOfSigmar:
			{
				NSMutableDictionary dictionaryTempleOfSigmar = new NSMutableDictionary();
				dictionaryTempleOfSigmar.setObjectforKey("default_location", "type");
				dictionaryTempleOfSigmar.setObjectforKey("SettlementTempleOfSigmar", "controller_class");
				Journal.it().unlockWithPageID(128, true, false, false);
				Journal.it().showUnlockNotification();
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryTempleOfSigmar);
				SettlementScreen.it().pushState(nextState);
				m_eventOnResume = true;
			}
				break;
			case WQSettlementLocation.eWQSettlementLocationTrainingGrounds:
			{
				NSMutableDictionary dictionaryTrainingGrounds = new NSMutableDictionary();
				dictionaryTrainingGrounds.setObjectforKey("default_location", "type");
				dictionaryTrainingGrounds.setObjectforKey("SettlementTrainingGrounds", "controller_class");
				Journal.it().unlockWithPageID(180, true, false, false);
				Journal.it().showUnlockNotification();
				ISettlementState nextState = SettlementStateFactory.it().createObject(dictionaryTrainingGrounds);
				SettlementScreen.it().pushState(nextState);
				m_eventOnResume = true;
			}
				break;
			default:
				break;
			}
            
            // The screen records the location entered. The flag is then cleared so later requests
            // are accepted.
            SettlementScreen.it().setCurrentSettlementLocation(settlementLocationID);
			m_transitioning = false;
		}
}
/// <summary>
/// Placeholder state with no views or per-frame work. It only reports its name and asks to be
/// destroyed on pop.
/// </summary>
public class SettlementStateIdle : ISettlementState
	{
        public SettlementStateIdle(NSMutableDictionary dict)
		{
		}
        /// <summary>
        /// Registers "idle" with the factory. No extra callbacks are given.
        /// </summary>
        private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(getNameStatic(), create, null, null);

        public static ISettlementState create(NSMutableDictionary dict)
        {
            return new SettlementStateIdle(dict);
        }
		
		public static string getNameStatic()
        {
            return "idle";
        }
		
		///////////////////////////////////
        // Overriden functions           //
        ///////////////////////////////////
        public override string getNameISettlementState()
        {
            return getNameStatic();
        }

		public override bool respondsToISettlementState(string typeName)
		{
			if (!typeName.Equals(getNameStatic()))
			{
				return base.respondsToISettlementState(typeName);
			}
			return true;
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}

        public override bool destroyOnPop()
        {
            return true;
        }
}
/// <summary>
/// Market screen: fades a market controller in, forwards frames to it, and pops itself after a fade
/// when the header back action arrives.
/// </summary>
public class SettlementStateMarket : ISettlementState
	{
        public SettlementStateMarket(NSMutableDictionary dict)
		{
			m_marketController = null;
			m_transitioning = false;
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
		//////////////////////////////////////////////
        // ISettlementStateRegistrar Static members //
        //////////////////////////////////////////////
        private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(getNameStatic(), create, null, null);

        public static ISettlementState create(NSMutableDictionary dict)
        {
            return new SettlementStateMarket(dict);
        }

        ///////////////////////////////////
        // Static members                //
        ///////////////////////////////////
        public static string getNameStatic()
        {
            return "market";
        }

		///////////////////////////////////
        // Overriden functions           //
        ///////////////////////////////////
        public override string getNameISettlementState()
        {
            return getNameStatic();
        }

		public override bool respondsToISettlementState(string typeName)
		{
			if (!typeName.Equals(getNameStatic()))
			{
				return base.respondsToISettlementState(typeName);
			}
			return true;
		}

		public override void onPush()
		{
			base.onPush();
			// The view starts transparent and fades to full alpha over 0.3 s.
			m_marketController = (SettlementMarketController) new SettlementMarketController().initMarketController();
			SettlementScreen.it().getSettlementBaseView().addSubview(m_marketController.view);
			
			m_marketController.view.alpha = 0.0f;
			UIView.animateWithDurationanimations(0.3f, () => m_marketController.view.alpha = 1.0f);
		}
		
		public override void onPop()
		{
			base.onPop();
			// The view is removed from the hierarchy before the controller is released, and the
			// field is nulled.
			m_marketController.view.removeFromSuperview();
			m_marketController.release();
			m_marketController = null;
		}
		
		public override void update(float timeStep)
		{
			base.update(timeStep);
			OverlayHeaderTab overlayHeaderTab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
			overlayHeaderTab.showInventoryButton();
			
            if (Adventure.it().getMetaGameController().getOrientation() == GameOrientation.eGameOrientationPortrait)
            {  // is in portrait mode, i.e. useful screen real estate
                // update the character screen
                OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterView);
            }
			// Guards against update running before onPush or after onPop.
			if (m_marketController != null)
			{
				m_marketController.update(timeStep);
			}
			
			IMetaGameAction action = MetaGameActionManager.it().requestAction();
			if (action != null) //if we get an action
            {
                if (action.getActionType() == MetaGameAction.eMetaGameActionBasic) // and its a basic action
                {
                    MetaGameActionBasic basicAction = (MetaGameActionBasic)action; // cast it to a basic type action
                    if (basicAction.getActionString().Equals("back_header_tab")) // attempt to leave
                    {
                        // leaveLocation ignores repeats, so the same action on later frames is
                        // harmless.
                        leaveLocation();
                    }
                }
            }
            // Clears every frame whether or not the action was handled, so unhandled actions are
            // dropped while the market is on top.
            MetaGameActionManager.it().clearAction();
		}
                               
        public override bool destroyOnPop()
        {
            return true;
        }
		
		private SettlementMarketController m_marketController;
		private bool m_transitioning;
		
		/// <summary>
		/// Fades the view out over 0.3 s, then pops this state. The flag is never reset because the
		/// state is destroyed on pop.
		/// </summary>
		private  void leaveLocation()
        {
			if (m_transitioning) {
				return;
			}
			UIView.animateWithDurationanimationscompletion(0.3f, () => m_marketController.view.alpha = 0.0f, finished
				=> SettlementScreen.it().popState(this));
			m_transitioning = true;
        }
}
/// <summary>
/// Forwards a button press to the video state's tap handler. respondTo must be set before any press
/// arrives.
/// </summary>
public class VideoTapResponder
	{
		public VideoTapResponder() {}
		public virtual void onButtonPressed(object sender)
		{
			respondTo.onVideoTapped();
		}
		public SettlementStateVideoPlayer respondTo;
		public void release()
		{
		}
	}
/// <summary>
/// Full-screen video state. The player is built on the first update, and leaving runs through a
/// black fade overlay before the state pops.
/// </summary>
public class SettlementStateVideoPlayer : ISettlementState, WQAVPlayerListener
	{
        public SettlementStateVideoPlayer(NSMutableDictionary dict)
		{
			m_isLooping = false;
			m_videoName = null;
			m_videoPlayer = null;
			
			DictionaryValueItem looping;
			
			// The name is read as given. No default is applied when the key is absent.
			m_videoName = (string)dict.objectForKey("video_name");
			
			// "loop" is optional. When it is absent, the video plays once.
			looping = dict.objectForKey("loop");
			if (looping != null)
            {
				m_isLooping = looping.boolValue();
            }
		}

        /// <summary>
        /// Video lifecycle: update acts on the current value, and beginBlackFadeIn and
        /// initialiseVideo move between values.
        /// </summary>
        public enum VideoState
        {
            eVideoInitialise,
            eVideoFadingIn,
            eVideoPlay,
            eVideoFadingOut,
            eVideoFinish
        };
		
		public override void Dispose()
		{
			m_videoName.release();
			base.Dispose();
		}
		
		//////////////////////////////////////////////
        // ISettlementStateRegistrar Static members //
        //////////////////////////////////////////////
        private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(getNameStatic(), create, null, null);

        public static ISettlementState create(NSMutableDictionary dict)
        {
            return new SettlementStateVideoPlayer(dict);
        }

        ///////////////////////////////////
        // Static members                //
        ///////////////////////////////////

        public static string getNameStatic()
        {
            return "video_player";
        }

		///////////////////////////////////
        // Overriden functions           //
        ///////////////////////////////////

        public override string getNameISettlementState()
        {
            return getNameStatic();
        }

		public override bool respondsToISettlementState(string typeName)
		{
			if (!typeName.Equals(getNameStatic()))
			{
				return base.respondsToISettlementState(typeName);
			}
			return true;
		}
		
		/// <summary>
		/// Hides map rendering and the top tab. The state is set so the next update builds the
		/// player.
		/// </summary>
		public override void onPush()
		{
			base.onPush();
			MapScreen.it().setRenderMapScreen(false);
			m_state = VideoState.eVideoInitialise;
			MetaGameController mgc = (MetaGameController)GameControl.it().getCurrentGameViewController();
			mgc.setHideTopTab(true);
		}

		public override void onPop()
		{
			base.onPop();
			// Restores the top tab hidden in onPush before tearing down the views.
			MetaGameController mgc = (MetaGameController)GameControl.it().getCurrentGameViewController();
			mgc.setHideTopTab(false);
			
			if (m_skipButton != null)
			{
				m_skipButton.removeFromSuperview();
				m_skipButton.release();
				m_skipButton = null;
			}
			if (m_tapResponder != null) {
				m_tapResponder.release();
			}
			// Playback stops before the view is detached and released.
			m_videoPlayer.stop();
			m_videoPlayer.removeFromSuperview();
			m_videoPlayer.release();
			m_videoPlayer = null;
		}

		public override void onSuspend()
		{
			base.onSuspend();
		}
		
		/// <summary>
		/// Returning from any state pushed over the video starts the closing fade.
		/// </summary>
		public override void onResume()
		{
			base.onResume();
			beginBlackFadeIn();
		}
		
		public override void update(float timeStep)
		{
			base.update(timeStep);
			
			if (m_videoPlayer != null)
			{
				// The player is stepped every frame once it exists, whatever the current state.
				m_videoPlayer.update(timeStep);
			}
			switch( m_state )
			{
			case VideoState.eVideoInitialise:
			{
				initialiseVideo();
			}
			break;
			case VideoState.eVideoFadingIn:
			{
				// Counts down the fade. Alpha is 1 minus remaining over total: 0.25 of 0.75 s left
				// gives about 0.67. At zero the timer is clamped, alpha is 1, and the state
				// becomes Play.
				m_timerDuration -= timeStep;
				if (m_timerDuration <= 0.0f)
				{
					m_timerDuration = 0.0f;
					m_state = VideoState.eVideoPlay;
				}
				UIView baseView = SettlementScreen.it().getSettlementBaseView();
				baseView.alpha = 1.0f - m_timerDuration / m_totalTimer;
			}
			break;
			case VideoState.eVideoPlay:
			{
			}
			break;
			case VideoState.eVideoFadingOut: {
					OverlayFadeToColour overlay = (OverlayFadeToColour) OverlayManager.it().getComponent(OverlayComponentType.eOverlayFadeToColour);
					// Waits until the black overlay reports showing, so the pop happens behind a
					// covered screen.
					if (overlay.state == OverlayComponentState.eOverlayComponentShowing) {
					m_state = VideoState.eVideoFinish;
					}
				}
				break;
			case VideoState.eVideoFinish: {
				// Alpha is restored, so the settlement view isn't left transparent for whatever
				// state is uncovered.
				UIView baseView2 = SettlementScreen.it().getSettlementBaseView();
				baseView2.alpha = 1.0f;
				SettlementScreen.it().popState(this);
					}
			break;
			default:
				break;
			}
		}

        public override bool destroyOnPop()
        {
            return true;
        }

        public override void onAppEnteredBackground()
        {
            base.onAppEnteredBackground();
            // Stopped in background and restarted in foreground. The null checks cover events
            // before the first update.
            if (m_videoPlayer != null)
            {
                m_videoPlayer.stop();
            }
        }

        public override void onAppEnteredForeground()
        {
            base.onAppEnteredForeground();
            if (m_videoPlayer != null)
            {
                m_videoPlayer.play();
            }
        }
		
		///////////////////////////////////
        // Member functions              //
        ///////////////////////////////////

		public void onPlayerFinished()
		{
			// Listener callback from the player. A non-looping video starts the closing fade when
			// it ends, unless the fade is already running. Looping videos end only by tap or
			// resume.
			if ( !m_isLooping && m_state != VideoState.eVideoFadingOut && m_state != VideoState.eVideoFinish )
            {
				beginBlackFadeIn();
			}
		}

		public void onVideoTapped()
		{
			// Taps count only during Play, so a tap during fades is ignored.
			if (m_state == VideoState.eVideoPlay)
            {
				beginBlackFadeIn();
            }
		}
		
		public VideoState m_state;
		
		public WQAVPlayer getVideoPlayer()
		{
			return m_videoPlayer;
		}
		
		private WQAVPlayer m_videoPlayer;
		private ELROREL.UIButton m_skipButton;
		private string m_videoName;
		private bool m_isLooping;
		private float m_timerDuration;
		private float m_totalTimer;

		private VideoTapResponder m_tapResponder;

		/// <summary>
		/// Sizes the player so that 4:3 content fills the screen's aspect. A 1920 by 1080 screen at
		/// scale 1 gives width 1365.33, x -170.67 and y -128. A 4:3 screen gives 1024 at x 0, y 0.
		/// </summary>
		private  void initialiseVideo()
        {
			float screenWidth = 0, screenHeight = 0;
			float scale = DeviceSettings.it().getScreenScale();
			DeviceSettings.it().getScreenDimensions(ref screenWidth, ref screenHeight);
            // Screen size is converted to points. A scale of zero leaves the raw values rather
            // than dividing by zero.
            if (scale != 0)
            {
                screenWidth = screenWidth / scale;
                screenHeight = screenHeight / scale;
            }
			float screenAspectRatio = screenWidth/screenHeight;
			float contentAspectRatio = 4.0f/3.0f;
            float playerWidth = (1024 * screenAspectRatio) / contentAspectRatio;
            float playerHeight = playerWidth / contentAspectRatio;
			CGRect movieRect = CGRect.Make((-(playerWidth-1024)*0.5f), (-(playerHeight-768)*0.5f), playerWidth, 768);
	
			UIView baseView = SettlementScreen.it().getSettlementBaseView();

            m_videoPlayer = (WQAVPlayer) new WQAVPlayer().initWithFrame(movieRect);
			m_videoPlayer.isLooping = m_isLooping;
			// The state is the listener, so onPlayerFinished is called when the video ends.
			m_videoPlayer.listener = this;
			
			m_videoPlayer.setupPlayerWithFilename(m_videoName);
			m_tapResponder = new VideoTapResponder();
			
			// The responder calls back into this state from a tap.
			m_tapResponder.respondTo = this;
			baseView.addSubview(m_videoPlayer);
			baseView.setAlpha(0.0f);
			GameStartup.suppressPauseOnResume = true;
			m_videoPlayer.play();
			GameStartup.allowPauseCountdown = 2;

			m_state = VideoState.eVideoFinish;
			    
			baseView.alpha = 1.0f;
			// Total and remaining are set equal, so a fade-in starts at alpha 0.
			m_timerDuration = 0.75f;
			m_totalTimer = 0.75f;
		}
		
		/// <summary>
		/// Fades the overlay to black over 0.5 s. Moving to FadingOut makes update wait for the
		/// overlay to show, then finish and pop.
		/// </summary>
		private  void beginBlackFadeIn()
        {
			OverlayFadeToColour overlay = (OverlayFadeToColour)OverlayManager.it().getComponent(OverlayComponentType.eOverlayFadeToColour);
			overlay.setFadeColour(UIColor.blackColor);
			overlay.setFadeDurationInoutDuration(0.5f, 0.5f);
			overlay.fadeIn();
			m_state = VideoState.eVideoFadingOut;
		}
	}
/// <summary>
/// Map screen controller whose buttons start a quest named in the text field, request an event by
/// typed ID, or reveal regions one location at a time.
/// </summary>
public class MetaGameMapController : UIViewController
	{
		private int m_item;
		private int locationID;
		public MetaGameMapController(){}
		private UITextField m_eventID;
		private ELROREL.UIButton m_editorButton;
		private ELROREL.UIButton m_doodadButton;
		private ELROREL.UIButton m_eventButton;
		private ELROREL.UIButton m_questButton;
		public ELROREL.UIButton enterButton;
		
		/// <summary>
		/// Builds the dungeon dictionary from the party units and the layout made by the creator
		/// class named questName. It adds a state list holding one intro state, which gets the
		/// layout's event_intro if any. It then swaps to the dungeon view through the standard
		/// loading controller with no delay.
		/// </summary>
		public virtual void startQuest(string questName)
        {
			Party party = Adventure.it().getParty();
			NSMutableArray playerUnits = GlobalMembersDungeonHelper.createPartyUnitArray(party, ePlayerType.ePlayerLocal);
			
			DungeonCreator dungeonCreator = new DungeonCreator();
			
			// Populate Dictionary to pass to the dungeon controller to start a quest
			// 1. Dictionary with party data
			NSMutableDictionary dungeonDictionary = GlobalMembersDungeonHelper.createDungeonDictionary(playerUnits, eChoreographerType.eChoreographerSinglePlayer);
			
			// 2. Dictionary with quest data
			NSMutableDictionary layoutDictionary = dungeonCreator.createDungeonWithCreatorClass(questName);
			
			dungeonDictionary.setObjectforKey(layoutDictionary, "layout");
			NSMutableArray states = new NSMutableArray();
			//Insert questIntro state for this quest
			NSMutableDictionary introState = new NSMutableDictionary();
			introState.setObjectforKey(DungeonStateIntro.getNameStatic(), "type");
			
			//Check if there is an event attached to the quest
			NSArray event_intro = (NSArray)layoutDictionary.objectForKey("event_intro");
			if (event_intro != null)
			{
				introState.setObjectforKey(event_intro, "event_intro");
			}
			
			states.addObject(introState);
			dungeonDictionary.setObjectforKey(states, "states");
			
			// Create DungeonView Game view
				GameViewOptions dungeonOptions = GameViewOptions.optionsWithName("DungeonController");
			dungeonOptions.objectVar = dungeonDictionary;
			dungeonDictionary.release();
			
			// Pass the game view to the loading controller
			GameViewInit dungeonInit = new GameViewInit("DungeonController", "StandardLoadingController", dungeonOptions);
			GameControl.it().swapGameView(dungeonInit, 0f);
		}
		
		/// <summary>
		/// Hides all the buttons and the field by alpha. A missing field is logged instead of
		/// dereferenced.
		/// </summary>
		public virtual void setButtonModes()
        {
            m_editorButton.alpha = 0.0f;
            m_doodadButton.alpha = 0.0f;
            m_eventButton.alpha = 0.0f;
            if (m_eventID == null)
            {
                UnityEngine.Debug.LogError("m_eventID is null in setButtonModes");
            }
            else
            {
				m_eventID.alpha = 0.0f;
                        }
            m_questButton.alpha = 0.0f;
        }
		
		public virtual void onEventPressed(object sender)
		{
			// The field text is parsed as an integer event ID.
			EventManager.it().requestEventChain(m_eventID.text.intValue());
		}
		
		public virtual void onQuestPressed(object sender)
		{
			// The same field's text is passed as the quest creator class name.
			startQuest(m_eventID.text);
		}
		
		/// <summary>
		/// Pushes a 1.5 s region reveal for locationID, then advances it. It starts at 1 from init,
		/// so the first press reveals 1 and the second reveals 2.
		/// </summary>
		public virtual void onEditorPressed(object sender)
		{
			NSMutableDictionary dicRegionReveal = new NSMutableDictionary();
			dicRegionReveal.setObjectforKey("reveal_region", "type");
			dicRegionReveal.setObjectforKey(NSNumber.numberWithInt(locationID), "location_id");
			dicRegionReveal.setObjectforKey(NSNumber.numberWithFloat(1.5f), "seconds");
			IMetaGameState regionRevealState = MetaGameStateFactory.it().createObject(dicRegionReveal);
			MapScreen.it().pushState(regionRevealState);
			locationID++;
		}

        public virtual void onDoodadPressed(object sender)
        {
        }
		
		/// <summary>
		/// Releases the field and the four buttons before the base dealloc.
		/// </summary>
		private void dealloc()
        {
            m_eventID.release();
			m_eventButton.release();
			m_questButton.release();
			m_editorButton.release();
			m_doodadButton.release();
			base.dealloc();
		}
		
		public override object initWithNibNamebundle(string nibNameOrNil, NSBundle nibBundleOrNil)
		{
			// The nib is looked up by this class's runtime type name. The extension is stripped
			// because the base init takes a bare name.
			string nibFileName = AssetManager.getFilePath(NSString.stringWithFormat("%", GetType().Name), "nib");
			string nibFileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(nibFileName);
			base.initWithNibNamebundle(nibFileNameWithoutExtension, null);
			
			if(this != null)
			{
				locationID = 1;
			}
			return this;
		}
	}

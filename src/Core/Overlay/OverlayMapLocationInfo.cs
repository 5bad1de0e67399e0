using System;
using UnityEngine;


/**
 * This overlay shows different pieces of information related to a location. It is focused on settlements and
 * dungeon locations.
 *
 * Each type of location requires a slightly different setup so it makes sense to create separate cards for each.
 */
public class OverlayMapLocationInfo : OverlayComponent, MessageBoxDelegate, OverlayIAPDelegate
{
	// The icon on the left hand side of the overlay - illustrating what type of location we are dealing with
	WQImageView 							m_outerIcon;

	// The view that our placards are added to
	UIView 									m_placard;

	// Settlement placard - displays basic meta information about the settlement that is selected
	UIView 									m_settlementCard;
	ELROREL.UILabel 								m_settlementName;
	ELROREL.UILabel 								m_settlementType;
	ELROREL.UILabel								m_settlementQuestName;
	ELROREL.UILabel								m_settlementQuestStatus;
	WQImageView 							m_settlementIcon;

	// Settlement locked placard
	UIView									m_settlementLockedCard;
	ELROREL.UILabel 								m_settlementLockedName;
	ELROREL.UILabel 								m_settlementLockedRequirementName;
	WQImageView 							m_settlementLockedView;

	// Red Quest placard - a quest that is associated with the story
	UIView 									m_redQuestCard;
	ELROREL.UILabel 								m_redQuestName;
	ELROREL.UILabel 								m_redQuestRecommendedLevel;
	ELROREL.UILabel 								m_redQuestDenizens;
	ELROREL.UIButton 							m_redQuestButton;

	// Black Quest placard - a quest that is associated with a guild
	UIView 									m_blackQuestCard;
	ELROREL.UILabel 								m_blackQuestName;
	ELROREL.UILabel 								m_blackQuestRecommendedLevel;
	ELROREL.UILabel 								m_blackQuestDenizens;
	ELROREL.UILabel 								m_blackQuestRelatedSettlementName;
	ELROREL.UIButton 							m_blackQuestButton;


	// Item Quest placard - a quest that is associated with obtaining an item
	UIView									m_itemQuestCard;
	ELROREL.UILabel 								m_itemQuestName;
	WQItemView 								m_itemQuestItemView;
	ELROREL.UILabel 								m_itemQuestDenizens;
	ELROREL.UIButton								m_itemButton;
	ELROREL.UIButton 							m_itemQuestButton;
	int 									m_itemTemplateID;

	// Rescue Quest placard - a quest that is associated with rescuing people (from dungeons not roads)
	UIView									m_rescueQuestCard;
	ELROREL.UILabel 								m_rescueQuestName;
	ELROREL.UILabel 								m_rescueQuestDenizens;
	WQImageView 							m_rescueQuestImage;
	ELROREL.UIButton 							m_rescueQuestButton;

	// Kill Quest placard - a quest that is associated with killing someone
	UIView 									m_killQuestCard;
	ELROREL.UILabel 								m_killQuestName;
	ELROREL.UILabel 								m_killQuestDenizens;
	WQImageView 							m_killQuestImage;
	ELROREL.UIButton 							m_killQuestButton;
	
	// The bool to determine if the travel button is available or not.
	bool m_canTravel;

	// The location that is current selcted for display
	MapLocation 							m_selectedMapLocation;

	// The format that is required fot the current selection based on meta information about locations/quests
	eOverlayMapLocationFormat 				m_format;
	
	public OverlayMapLocationInfo()
	{
	}

	override public OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);
		
		name = "Map Location Info";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.25f;
		hideAnimationDuration = 0.25f;
		
		// Pins the overlay bottom-right, pushed further right by the fullscreen extra half width.
		// For example, a core width of 1024, an extra of 64 and a view width of 300 give x = 788.
		targetTransform = new Vector2((m_coreView.bounds.size.width + UIViewController.getFullscreenExtraHalfWidth()) - this.view.bounds.size.width , m_coreView.bounds.size.height - this.view.bounds.size.height);
		
		m_selectedMapLocation = null;
		
		m_canTravel = false;

		return this;
	}

	/// <summary>
	/// Every selection plays the select sound and rebuilds the placard from scratch.
	/// </summary>
	public virtual void onMapLocationSelectedcanTravel(MapLocation mapLocation, bool canTravel)
	{  
		m_selectedMapLocation = mapLocation;
		
		// Set the boolean
		m_canTravel = canTravel;
		
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_select_location, eAudioChannel.eAudioChannelUI, false);
		
		refresh();
	}

	public virtual void onActionPressed(System.Object sender)
	{
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("travel"));

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_select_location, eAudioChannel.eAudioChannelUI, false);
	}

	/// <summary>
	/// Only the white item quest format reacts. It uses the template ID stored by the most recent
	/// setupForWhiteQuestItem.
	/// </summary>
	public virtual void onAlternateActionPressed(System.Object sender)
	{
		// For white quests the alternate action (at present) brings up a card showing the item in further detail
		if(m_format == eOverlayMapLocationFormat.eFormatWhiteQuestItem)
		{
			OverlayItemCard card = (OverlayItemCard) OverlayManager.it().getComponent(OverlayComponentType.eOverlayItemCard);

			card.displayWithItemInstance(m_itemTemplateID);
		}
	}


	// Release the resources associated with this overlay from memory
	void dealloc()
	{
		base.dealloc();
	}

	/// <summary>
	/// Returns false when nothing is selected. The quest setups use this to title their buttons
	/// Replay rather than Travel.
	/// </summary>
	bool isSelectedLocationCurrentLocation()
	{
		if(m_selectedMapLocation != null)
		{
			return (Adventure.it().getMapStatus().getCurrentLocationID() == m_selectedMapLocation.getID());
		}

		return false;
	}

	/// <summary>
	/// clear runs before the null check, so a null selection leaves an empty placard.
	/// </summary>
	void refresh()
	{
		clear();

		if(m_selectedMapLocation == null)
		{
			return;
		}

		m_format = identifyFormatRequired(m_selectedMapLocation);

		switch(m_format)
		{
		case eOverlayMapLocationFormat.eFormatSettlement:
			setupForSettlement();
			break;
		case eOverlayMapLocationFormat.eFormatSettlementLocked:
			setupForSettlementLocked();
			break;
		case eOverlayMapLocationFormat.eFormatBlackQuest:
			setupForBlackQuest();
			break;
		case eOverlayMapLocationFormat.eFormatRedQuest:
			setupForRedQuest();
			break;
		case eOverlayMapLocationFormat.eFormatBlueQuest:
			setupForBlueQuest();
			break;
		case eOverlayMapLocationFormat.eFormatWhiteQuestItem:
			setupForWhiteQuestItem();
			break;
		case eOverlayMapLocationFormat.eFormatWhiteQuestRescue:
			setupForWhiteQuestRescue();
			break;
		case eOverlayMapLocationFormat.eFormatWhiteQuestKill:
		// Any format not listed above falls back to the kill card.
		default:
			setupForWhiteQuestKill();
			break;
		}
	}

	/// <summary>
	/// Settlement checks come first. A settlement in a region whose expansion pack has not been
	/// bought gets the locked format. Dungeons are tested in the order black, red, blue, white, and
	/// any other type is treated as a white kill quest.
	/// </summary>
	eOverlayMapLocationFormat identifyFormatRequired(MapLocation mapLocation)
	{
		MapLocationType type = mapLocation.getLocationType();
		
		if(type.isSettlement() == true)
		{
			//	Determine if the associated region is unlocked
			if(mapLocation.getRegionID() == WQMapRegion.eWQMapRegionReikland && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackSkavenRegion))
			{
				return eOverlayMapLocationFormat.eFormatSettlementLocked;
			}

			//	Determine if the associated region is unlocked
			if(mapLocation.getRegionID() == WQMapRegion.eWQMapRegionAverland && !Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackAverlandRegion))
			{
				return eOverlayMapLocationFormat.eFormatSettlementLocked;
			}

			return eOverlayMapLocationFormat.eFormatSettlement;
		}
		else if(type.isBlackDungeon() == true)
		{
			return eOverlayMapLocationFormat.eFormatBlackQuest;
		}
		else if(type.isRedDungeon() == true)
		{
			return eOverlayMapLocationFormat.eFormatRedQuest;
		}
		else if(type.isBlueDungeon() == true)
		{
			return eOverlayMapLocationFormat.eFormatBlueQuest;
		}
		else if(type.isWhiteDungeon() == true)
		{
			// We've got a bit of work to do, we can take advantage of the fact that the quest mill runs an algorithm
			// on the location and looks up the quest generation sorter for information. Base on this we can decide
			// what is the best way to show this quest.

			NSMutableDictionary setupDictionary = Adventure.it().getQuestGenerationStatus().getQuestSetupForLocation(mapLocation.getID());
			
			// The format for white dungeons comes from the quest mill's stored setup for this
			// location, not from the location type.
			QuestMillSetup setup 				= new QuestMillSetup(setupDictionary);

			// Only the legendary item and rescue rumours get their own cards. The first rumour
			// type and every other type use the kill card.
			switch(setup.getQuestRumourType())
			{
			case RumourType.eRumourTypeFirst:
				return eOverlayMapLocationFormat.eFormatWhiteQuestKill;

			case RumourType.eRumourLegendaryItem:
				return eOverlayMapLocationFormat.eFormatWhiteQuestItem;
				
			case RumourType.eRumourRescue:
				return eOverlayMapLocationFormat.eFormatWhiteQuestRescue;

			default:
				return eOverlayMapLocationFormat.eFormatWhiteQuestKill;
			}
		}
		else
		{
			return eOverlayMapLocationFormat.eFormatWhiteQuestKill;
		}
	}
	/// <summary>
	/// Removes whatever placard was shown by the previous refresh.
	/// </summary>
	void clear()
	{
		// The placard is the only view we add to this overlay explicitly (the others are already included)
		foreach(UIView subview in m_placard.subviews.ToArray())
		{
			subview.removeFromSuperview();
		}

		// Get the outer icon back to it's default state
		m_outerIcon.setImageDefault();
	}

	void setupForSettlement()
	{
		// Set the labels for the topline
		m_settlementName.text = m_selectedMapLocation.getDisplayName();
		m_settlementType.text = m_selectedMapLocation.getLocationType().getName();

		// Determine if we have a quest going on there and present it to the user
		int	activeQuest = 0;

		NSMutableArray hostedQuests = GlobalMembersQuestHelper.getQuestsHostedAtSettlement(m_selectedMapLocation.getID());

		// Find an active quest which is preferred
		foreach(int questID in hostedQuests)
		{
			WQQuestStatus status = GlobalMembersQuestHelper.getQuestStatus(questID);

			// This relies on the status enum ordering every state past Discovered after it.
			if(status >= WQQuestStatus.eWQQuestStatusDiscovered)
			{
				activeQuest = questID;
			}
		}

		// We found a quest, set the bits up
		if(activeQuest != 0)
		{
			// Column values are read from row 0, so the query is expected to return at least one
			// row.
			SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Quests WHERE id=%i", activeQuest)));

			m_settlementQuestName.text = Localisation.GetLocalisedString(result.stringForColumn(0, "display_name"));

			// Set the state info
			WQQuestStatus status = GlobalMembersQuestHelper.getQuestStatus(activeQuest);

			switch(status)
			{
			case WQQuestStatus.eWQQuestStatusCompleted:
				m_settlementQuestStatus.text = Localisation.GetLocalisedString("QUEST_STATE_COMPLETED");
				m_settlementQuestStatus.textColor = GlobalMembersMetaGameEnums.s_colourHighlightGreen;
				break;

			case WQQuestStatus.eWQQuestStatusFailed:
				m_settlementQuestStatus.text = Localisation.GetLocalisedString("QUEST_STATE_FAILED");
				m_settlementQuestStatus.textColor = GlobalMembersMetaGameEnums.s_colourHighlightRed;
				break;

			case WQQuestStatus.eWQQuestStatusDiscovered:
				m_settlementQuestStatus.text = Localisation.GetLocalisedString("QUEST_STATE_DISCOVERED");
				m_settlementQuestStatus.textColor = UIColor.blackColor;
				break;

			// Other statuses past Discovered show a name with no status text.
			default:
				m_settlementQuestStatus.text = string.Empty;
				break;
			}
		}
		else
		{
			m_settlementQuestName.text = String.Empty;
			m_settlementQuestStatus.text = String.Empty;
		}
		
		// Location type IDs 1 and 2 each get their own settlement icon. Every other type shares a
		// third one.
		if(m_selectedMapLocation.getLocationType().getID() == 1)
		{
			m_settlementIcon.setImageID(8);
		}
		else if(m_selectedMapLocation.getLocationType().getID() == 2)
		{
			m_settlementIcon.setImageID(9);
		}
		else
		{
			m_settlementIcon.setImageID(10);
		}
		
		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_settlementCard);
	}

	/// <summary>
	/// The locked case shows a purchase message box instead of a placard, so m_placard stays empty.
	/// For any other region, nothing is shown at all.
	/// </summary>
	void setupForSettlementLocked()
	{
		OverlayMessageBox box = (OverlayMessageBox) OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);

		if(m_selectedMapLocation.getRegionID() == WQMapRegion.eWQMapRegionReikland)
		{
			box.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("UNLOCK_REGION"), Localisation.GetLocalisedString("REGION_REIKLAND"), this);
			box.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_PURCHASE"), Localisation.GetLocalisedString("LOC_CANCEL"));
		}
		else if(m_selectedMapLocation.getRegionID() == WQMapRegion.eWQMapRegionAverland)
		{
			box.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("UNLOCK_REGION_AVERLAND"), Localisation.GetLocalisedString("REGION_AVERLAND"), this);
			box.displayWithRightButtonleftButton(Localisation.GetLocalisedString("LOC_PURCHASE"), Localisation.GetLocalisedString("LOC_CANCEL"));
		}
	}
	/// <summary>
	/// Black quests are looked up by region, not by location or quest ID.
	/// </summary>
	void setupForBlackQuest()
	{
		WQMapRegion regionID = m_selectedMapLocation.getRegionID();

		m_blackQuestName.text = NSString.stringWithFormat("%", Localisation.GetLocalisedString(GlobalMembersQuestHelper.getBlackQuestName(regionID)));
		m_blackQuestRecommendedLevel.text = NSString.stringWithFormat("%: %i", Localisation.GetLocalisedString("LOC_REQUIRES_LEVEL"), GlobalMembersQuestHelper.getMinimumLevelForBlackQuest(regionID));

		MapLocation associatedMapLocation = MapLocationData.it().getMapLocation(GlobalMembersQuestHelper.getBlackQuestAssociatedSettlementMapLocation(regionID));

		m_blackQuestRelatedSettlementName.text = Localisation.GetLocalisedString(associatedMapLocation.getDisplayName());

		// Both the Normal and Highlighted titles are set, so the label does not change while the
		// button is pressed.
		m_blackQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Normal);
		m_blackQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Highlighted);

		WQQuestStatus status = GlobalMembersQuestHelper.getBlackQuestStatus(regionID);

		switch(status)
		{
		case WQQuestStatus.eWQQuestStatusCompleted:
			m_blackQuestDenizens.text = Localisation.GetLocalisedString("QUEST_STATE_COMPLETED");
			m_blackQuestDenizens.textColor = UIColor.greenColor;
			break;

		case WQQuestStatus.eWQQuestStatusFailed:
			m_blackQuestDenizens.text = Localisation.GetLocalisedString("QUEST_STATE_FAILED");
			m_blackQuestDenizens.textColor = UIColor.redColor;
			break;

		// The Discovered status appears as "new" in yellow on this card, unlike the settlement
		// card.
		case WQQuestStatus.eWQQuestStatusDiscovered:
			m_blackQuestDenizens.text = Localisation.GetLocalisedString("QUEST_STATE_NEW");
			m_blackQuestDenizens.textColor = UIColor.yellowColor;
			break;

		default:
			m_blackQuestDenizens.text = String.Empty;
			break;
		}

		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_blackQuestCard);
	}
	void setupForRedQuest()
	{
		int questID = GlobalMembersQuestHelper.getQuestForMapLocation(m_selectedMapLocation.getID());
		int recommendedLevel = GlobalMembersQuestHelper.getMinimumLevelForQuest(questID);

		// As with settlements, the display name is read from row 0 of the result.
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Quests WHERE id=%i", questID)));

		// Set the text
		m_redQuestName.text = NSString.stringWithFormat("%", Localisation.GetLocalisedString(result.stringForColumn(0, "display_name")));
		m_redQuestRecommendedLevel.text = NSString.stringWithFormat("%: %i", Localisation.GetLocalisedString("LOC_REQUIRES_LEVEL"), recommendedLevel);

		m_redQuestDenizens.text = Localisation.GetLocalisedString("DENIZENS_ORCS_AND_GOBLINS");

		m_redQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Normal);
		m_redQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Highlighted);

		// Finish up
		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_redQuestCard);
	}
	/// <summary>
	/// Blue quests reuse the red quest card, with the level and denizen lines blanked.
	/// </summary>
	void setupForBlueQuest()
	{
		// the job taken at the gate, on the quest card
		m_redQuestName.text = Localisation.GetLocalisedString("BLUE_QUEST_OFFER_TITLE");
		m_redQuestRecommendedLevel.text = string.Empty;
		m_redQuestDenizens.text = string.Empty;

		m_redQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Normal);
		m_redQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Highlighted);

		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_redQuestCard);
	}
	void setupForWhiteQuestItem()
	{
		NSMutableDictionary setupDictionary = Adventure.it().getQuestGenerationStatus().getQuestSetupForLocation(m_selectedMapLocation.getID());
		
		QuestMillSetup setup = new QuestMillSetup(setupDictionary);
		
		m_itemQuestName.text = setup.getQuestTitle();
		m_itemQuestDenizens.text = setup.getPrimaryDenizenString();

		NSMutableDictionary questDetails = setup.getQuestDetails();
		// The quest details must contain "item_template_id". The value is kept for
		// onAlternateActionPressed to open the item card.
		m_itemTemplateID = questDetails.objectForKey("item_template_id").intValue();

		ItemInstance instance = new ItemInstance(m_itemTemplateID, -1);
		
		m_itemQuestItemView.setForItemInstance(instance);
		
		m_itemQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Normal);
		m_itemQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Highlighted);
		
		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_itemQuestCard);
	}
	void setupForWhiteQuestRescue()
	{
		NSMutableDictionary setupDictionary = Adventure.it().getQuestGenerationStatus().getQuestSetupForLocation(m_selectedMapLocation.getID());
		
		QuestMillSetup setup = new QuestMillSetup(setupDictionary);
		
		m_rescueQuestName.text = setup.getQuestTitle();
		m_rescueQuestDenizens.text = setup.getPrimaryDenizenString();

		// Uses the same denizen-to-image mapping as the kill card. Any other denizen falls back to
		// the default image.
		if(setup.getPrimaryDenizens() == WQDenizen.eWQDenizenFirst)
		{
			m_rescueQuestImage.setImageID(49);
		}
		else if(setup.getPrimaryDenizens() == WQDenizen.eWQDenizenOrcsGoblins)
		{
			m_rescueQuestImage.setImageID(14);
		}
		else if(setup.getPrimaryDenizens() == WQDenizen.eWQDenizenSkaven)
		{
			m_rescueQuestImage.setImageID(68);
		}
		else if(setup.getPrimaryDenizens() == WQDenizen.eWQDenizenSkeletonsNecromancer)
		{
			m_rescueQuestImage.setImageID(1099);
		}
		else if(setup.getPrimaryDenizens() == WQDenizen.eWQDenizenZombiesVampires)
		{
			m_rescueQuestImage.setImageID(1101);
		}
		else
		{
			m_rescueQuestImage.setImageDefault();
		}

		m_rescueQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Normal);
		m_rescueQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Highlighted);

		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_rescueQuestCard);
	}
	void setupForWhiteQuestKill()
	{
		NSMutableDictionary setupDictionary = Adventure.it().getQuestGenerationStatus().getQuestSetupForLocation(m_selectedMapLocation.getID());
		
		QuestMillSetup setup = new QuestMillSetup(setupDictionary);
		
		m_killQuestName.text = setup.getQuestTitle();
		m_killQuestDenizens.text = setup.getPrimaryDenizenString();

		// Only the listed denizen values change the image.
		switch(setup.getPrimaryDenizens())
		{
		case WQDenizen.eWQDenizenFirst:
			m_killQuestImage.setImageID(49);
			break;
		case WQDenizen.eWQDenizenOrcsGoblins:
			m_killQuestImage.setImageID(14);
			break;
		case WQDenizen.eWQDenizenSkaven:
			m_killQuestImage.setImageID(68);
			break;
		case WQDenizen.eWQDenizenSkeletonsNecromancer:
			m_killQuestImage.setImageID(1099);
			break;
		case WQDenizen.eWQDenizenZombiesVampires:
			m_killQuestImage.setImageID(1101);
			break;

		case WQDenizen.eWQDenizenNone:
		case WQDenizen.eWQDenizenLast:
			m_killQuestImage.setImageDefault();
			break;
		}

		m_killQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Normal);
		m_killQuestButton.setTitleforState(Localisation.GetLocalisedString(isSelectedLocationCurrentLocation() ? "LOC_REPLAY" : "LOC_TRAVEL"), UIControlState.Highlighted);

		m_outerIcon.setImageDefault();

		m_placard.addSubview(m_killQuestCard);
	}

	/// <summary>
	/// Called after a purchase flow. Refreshing re-runs the region checks, so a newly bought region
	/// shows the normal settlement card.
	/// </summary>
	public void onIAPFinished()
	{
		refresh();
	}

	/// <summary>
	/// Only the right button (Purchase) acts. The left button (Cancel) and "no button" leave the
	/// overlay as it is.
	/// </summary>
	public void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
	{
		// Deal with situations where there are no responses
		if(response == eMessageBoxButtonIndex.eMBNoButton)
		{
			return;
		}
		
		// Send the response
		if(response == eMessageBoxButtonIndex.eMBRightButton)
		{
			OverlayIAP iap = (OverlayIAP) OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
			// The IAP screen always opens on the Skaven region pack, whichever locked region was
			// selected.
			iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackSkavenRegion);

			NSMutableDictionary dict = NSMutableDictionary.dictionaryWithObjectsAndKeys("Map Location Info", "Origin", null);
		}
	}
}

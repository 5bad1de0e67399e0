/*
 * Lets the party jump at once to one of three map locations, chosen by button tag 0, 1 or 2.
 * Stirland is always available. The other two need a purchased expansion; without it the IAP
 * overlay opens with this overlay as its delegate, and onIAPFinished re-runs refresh to update
 * button titles. A successful jump rewrites the map status, regenerates quests and vendors, and
 * pushes a reveal state if the destination was not yet discovered.
 */
using ELROREL;
using UnityEngine;

public class OverlayFastTravel : OverlayComponent, OverlayIAPDelegate
{
	private ELROREL.UIButton m_stirlandButton;
	private ELROREL.UIButton m_reiklandButton;
	private ELROREL.UIButton m_averlandButton;
	
	/// <summary>
	/// Map location IDs for the three destinations; refresh also compares them with the current
	/// location.
	/// </summary>
	private const int kStirlandLocationID = 37;
	private const int kRieklandLocationID = 95;
	private const int kAverlandLocationID = 15;

	public OverlayFastTravel()
	{
	}

	public virtual void onTravelPressed(object sender)
	{
		// 0 marks "no destination". An unknown tag leaves it at 0 and the method does nothing.
		int destinationID = 0;
		
		ELROREL.UIButton button = (ELROREL.UIButton)sender;
		
		if (button.tag == 0)
		{
			destinationID = kStirlandLocationID;
		}
		else if (button.tag == 1)
		{
			bool isPurchased = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackSkavenRegion);
			
			if (isPurchased)
			{
				destinationID = kRieklandLocationID;
			}
			else
			{
				// The purchase path returns without travelling; the player has to press the button
				// again after buying.
				OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
				
				iap.iapDelegate = this;
				
				iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackSkavenRegion);

				NSMutableDictionary originParams = NSMutableDictionary.dictionaryWithObjectsAndKeys("Fast Travel", "Origin", null);
				
				return;
			}
		}
		else if (button.tag == 2)
		{
			bool averlandPurchased = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackAverlandRegion);
			
			if (averlandPurchased)
			{
				destinationID = kAverlandLocationID;
			}
			else
			{
				OverlayIAP iap = (OverlayIAP)OverlayManager.it().getComponent(OverlayComponentType.eOverlayIAP);
				
				iap.iapDelegate = this;
				
				iap.showScreenOnSelectedItem(WQExpansionPack.eWQExpansionPackAverlandRegion);

				NSMutableDictionary originParams = NSMutableDictionary.dictionaryWithObjectsAndKeys("Fast Travel", "Origin", null);
				
				return;
			}
		}

		if (destinationID == 0)
		{
			return;
		}

		// Travelling to where the party already is does nothing, which also avoids regenerating
		// quests and vendors there.
		if (Adventure.it().getMapStatus().getCurrentLocationID() == destinationID)
		{
			return;
		}
		
		// Current and target locations are both set to the destination and travel weeks are
		// zeroed, so the move is instant, with no journey left.
		Adventure.it().getMapStatus().setCurrentLocation(destinationID);
		Adventure.it().getMapStatus().setTargetLocation(destinationID);
		Adventure.it().getMapStatus().setWeeksToTravel(0);
		Adventure.it().getMapStatus().setWeeksTravelled(0);

		// Quests and vendors are rebuilt for the new location before the map state is popped.
		Adventure.it().getQuestGenerationStatus().generateNewQuestsAtLocation(destinationID);
		Adventure.it().getMapStatus().regenerateVendors();

		MapScreen.it().popState();
		
		MapLocationStatusMap locationStatusMap = Adventure.it().getMapStatus().getLocationStatusMap();
		
		// A location missing from the status map counts as undiscovered. It is marked discovered
		// and the reveal state is pushed after the pop, so the reveal runs on top of the map.
		if (!locationStatusMap.ContainsKey(destinationID) || locationStatusMap[destinationID] == MapLocationStatus.eMapLocationUndiscovered)
		{
			Adventure.it().getMapStatus().setLocationStatus(destinationID, MapLocationStatus.eMapLocationDiscovered);

			IMetaGameState revealState = MetaGameStateFactory.it().createObject("reveal_init");
			
			MapScreen.it().pushState(revealState);
		}
	}

	public virtual void onCancelPressed()
	{
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("fast_travel_off"));
	}

	public override void gameUpdate(float timeStep)
	{
		base.gameUpdate(timeStep);
		
		// Escape or joystick button 1 cancels only while the component is in its showing state,
		// not during its animations.
		if (this.state == OverlayComponentState.eOverlayComponentShowing)
		{
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
			{
				onCancelPressed();
			}
		}
	}

	private void dealloc()
	{
		m_stirlandButton.release();
		m_reiklandButton.release();
		m_averlandButton.release();

		base.dealloc();
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Fast Travel";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.25f;
		
		hideAnimationDuration = 0.25f;

		OverlayFastTravel overlay = this;
		CGRect coreBounds = m_coreView.bounds;
		float coreWidth = coreBounds.size.width;
		CGRect viewBounds = this.view.bounds;
		float offsetX = (coreWidth - viewBounds.size.width) / 2f;
		CGRect coreBoundsVertical = m_coreView.bounds;
		float coreHeight = coreBoundsVertical.size.height;
		CGRect viewBoundsVertical = this.view.bounds;
		overlay.targetTransform = new UnityEngine.Vector2(offsetX, (coreHeight - viewBoundsVertical.size.height) / 2f);

		return this;
	}

	public override void show()
	{
		base.show();
		
		refresh();
	}

	public override void hide()
	{
		base.hide();
	}

	/// <summary>
	/// Called from show and after an IAP finishes. The Stirland and Reikland buttons are disabled
	/// at their own location. Each expansion button reads "travel" when owned and "purchase"
	/// otherwise, for both the normal and highlighted states.
	/// </summary>
	private void refresh()
	{
		int currentLocationID = Adventure.it().getMapStatus().getCurrentLocationID();
		
		m_stirlandButton.enabled = currentLocationID != kStirlandLocationID;

		m_reiklandButton.enabled = currentLocationID != kRieklandLocationID;
		
		bool skavenPurchased = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackSkavenRegion);
		
		if (skavenPurchased)
		{
			m_reiklandButton.setTitleforState(Localisation.GetLocalisedString("LOC_TRAVEL"), UIControlState.Normal);

			m_reiklandButton.setTitleforState(Localisation.GetLocalisedString("LOC_TRAVEL"), UIControlState.Highlighted);
		}
		else
		{
			m_reiklandButton.setTitleforState(Localisation.GetLocalisedString("LOC_PURCHASE"), UIControlState.Normal);

			m_reiklandButton.setTitleforState(Localisation.GetLocalisedString("LOC_PURCHASE"), UIControlState.Highlighted);
		}

		bool averlandPurchased = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackAverlandRegion);
		
		if (averlandPurchased)
		{
			m_averlandButton.setTitleforState(Localisation.GetLocalisedString("LOC_TRAVEL"), UIControlState.Normal);

			m_averlandButton.setTitleforState(Localisation.GetLocalisedString("LOC_TRAVEL"), UIControlState.Highlighted);
		}
		else
		{
			m_averlandButton.setTitleforState(Localisation.GetLocalisedString("LOC_PURCHASE"), UIControlState.Normal);

			m_averlandButton.setTitleforState(Localisation.GetLocalisedString("LOC_PURCHASE"), UIControlState.Highlighted);
		}
	}

	public void onIAPFinished()
	{
		refresh();
	}
}

/*
 * Fading overlay, centred in the core view, whose label announces a newly discovered map location.
 * setLocation looks the ID up in MapLocationData and picks the dungeon, settlement or generic
 * localised message, testing dungeon first.
 */
using System;
using UnityEngine;


public class OverlayLocationDiscovered : OverlayComponent
{
	ELROREL.UILabel 	m_newDiscovery;
	

	public OverlayLocationDiscovered()
	{
	}
	
	public virtual void setLocation(int locationID)
	{
		MapLocation location = MapLocationData.it().getMapLocation(locationID);
		
		if(location == null)
		{
			// An unknown location ID blanks the label rather than leaving the previous message
			// showing.
			m_newDiscovery.text = String.Empty;
			
			return;
		}
		
		if(location.isDungeon() == true)
		{
			m_newDiscovery.text = Localisation.GetLocalisedString("DISCOVERY_DUNGEON");
		}
		else if(location.isSettlement() == true)
		{
			m_newDiscovery.text = Localisation.GetLocalisedString("DISCOVERY_SETTLEMENT");
		}
		else
		{
			m_newDiscovery.text = Localisation.GetLocalisedString("DISCOVERY_LOCATION");
		}
	}

	public override void dealloc()
	{
		base.dealloc();
	}

	override public OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Location Discovered";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		// Fades take a full second each way, much longer than the item card's 0.35 seconds.
		showAnimationDuration = 1.0f;
		hideAnimationDuration = 1.0f;
		
		targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width)*0.5f, (m_coreView.bounds.size.height - this.view.bounds.size.height)*0.5f);

		return this;
	}
}

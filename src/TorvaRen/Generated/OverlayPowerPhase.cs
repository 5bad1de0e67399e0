/*
 * Runs a small pool of power-phase notification views that fade in while showing and fade out
 * afterwards. Each show method takes a free view from the pool, starts it, increments the active
 * count and asks the overlay manager to show this component. gameUpdate does the fading for every
 * view while the count is non-zero, and decrements the count each time a view finishes fading out.
 * Tapping a notification moves the active camera to the given unit, and selects that unit only
 * during the player turn.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class OverlayPowerPhase: OverlayComponent
{	
	#region Fields

	/// <summary>
	/// Pool of notification views, sorted by compareTag during init so index 0 is the first view in
	/// tag order; showNotificationForStartOfTurn uses that slot directly.
	/// </summary>
	NSArray<PowerPhaseNotificationView> m_notificationViewArray;
	
	/// <summary>
	/// Views started and not yet fully faded out: each successful show adds one, and gameUpdate
	/// removes one when a hidden view's alpha reaches zero.
	/// </summary>
	int m_activeViewCount;
	
	#endregion
	
	#region Methods
	
	public override bool IsModal()
	{
		return false;
	}
	
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if(base.initWithViewofType(view, theType) != null)
		{
			name = "OverlayPowerPhase";
			
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0;
			hideAnimationDuration = 0;
			targetTransform = new Vector2(-UIViewController.getFullscreenExtraHalfWidth(), 0.0f); 
			isPortrait = false;
			
			// Gives every view a back-reference to this overlay before the pool is reordered.
			foreach(PowerPhaseNotificationView notificationView in m_notificationViewArray)
			{
				notificationView.setOverlayPowerPhase(this);
			}
			
			m_notificationViewArray.Sort(PowerPhaseNotificationView.compareTag);
			
			m_activeViewCount = 0;
		}
		
		return this;
	}
	
	public void dealloc()
	{
		m_notificationViewArray.release();
		base.dealloc();
	}
	
	public virtual void reset()
	{
		foreach(PowerPhaseNotificationView notificationView in m_notificationViewArray)
		{
			notificationView.state = PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNHidden;
		}	
	}
	
	/// <summary>
	/// A view is free only when it is not in the showing state and its alpha is at or below zero,
	/// so a view that is still fading out is never reused; returns null when every view is busy.
	/// </summary>
	private PowerPhaseNotificationView getFreeNotificationView()
	{
		foreach(PowerPhaseNotificationView notificationView in m_notificationViewArray)
		{
			if(notificationView.state != PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNShowing && notificationView.alpha <= 0)
				return notificationView;
		}
		return null;
	}
	
	public virtual void showNotificationForStore( UnitTalentPowerStore store)
	{
		PowerPhaseNotificationView notificationView = getFreeNotificationView();
		// With no free view the notification is dropped and the active count is left unchanged.
		if(notificationView == null)
			return;
		notificationView.showStore(store);
		
		m_activeViewCount++;
		
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayPowerPhase);
	}

	public virtual void showNotificationForBerserk(UnitTalentBerserk berserk)
	{
		PowerPhaseNotificationView notificationView = getFreeNotificationView();
		if(notificationView == null)
			return;
		notificationView.showBerserk(berserk);
		
		m_activeViewCount++;
		
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayPowerPhase);
	}

	public virtual void showNotificationForStartOfTurn()
	{
		//Don't show if any notifications are currently active
		if(m_activeViewCount != 0)
			return;
	
		PowerPhaseNotificationView notificationView = (PowerPhaseNotificationView) m_notificationViewArray.objectAtIndex(0);	
		notificationView.showStartOfTurn();
		
		m_activeViewCount++;
		
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayPowerPhase);
	}

	public virtual void onNotificationTapped(Unit unit)
	{
		// Move to unit, and select them
		ELROREL.Camera camera = ELROREL.Camera.getActiveCamera();
		camera.moveToLocation(unit.getPosition(), 0.0f, 0.4f, true);
		
		// The camera always moves, but the unit is selected only when the dungeon state name
		// matches the player-turn state, because only that state is cast to
		// DungeonStatePlayerTurn.
		DungeonState state = Dungeon.it().getState();
		if(state.getNameDungeonState()==DungeonStatePlayerTurn.getNameStatic())
		{

			DungeonStatePlayerTurn playerTurnState = (DungeonStatePlayerTurn)state;
			playerTurnState.selectUnit(unit);
		}
	}

	public override void gameUpdate(float timeStep)
    {
		// With no active views the loop and the show request are skipped entirely.
		if(m_activeViewCount != 0)
		{
	        foreach(PowerPhaseNotificationView notificationView in m_notificationViewArray)
			{
				//Fade in
				float alpha = notificationView.alpha;
				
				PowerPhaseNotificationView.PowerPhaseNotificationViewState state = notificationView.state;
				if(state == PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNShowing)
				{
					if(alpha < 1)
					{
						// Alpha rises at 2 per second, so a view goes from 0 to 1 in about 0.5 s;
						// for example, alpha 0.4 with timeStep 0.1 becomes 0.6.
						notificationView.setAlpha((alpha + timeStep * 2));
					}
					
					notificationView.update(timeStep);
				}
				else
				{	
					// A non-showing view already at alpha 0 is skipped, so the count drops only
					// once per fade-out.
					if(alpha > 0)
					{
						float newAlpha = alpha - (timeStep * 2);
						// When this step would take alpha to zero or below, the view is reset
						// instead, e.g. alpha 0.1 with timeStep 0.1 gives -0.1, which triggers the
						// reset.
						if(newAlpha > 0)
						{
							notificationView.setAlpha(newAlpha);
						}
						else
						{
							notificationView.reset();
							m_activeViewCount--;
						}
					}
				}
			}
						
			// The show request is repeated every frame while any view is active.
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayPowerPhase);
		}
    }
    #endregion
}

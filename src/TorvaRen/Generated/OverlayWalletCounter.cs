/*
 * Shows a gold counter that ticks up to the party wallet's new total. displayGoldGiveoverSeconds
 * adds the gold first, then animates the counter to the resulting total over the given seconds.
 * gameUpdate keeps requesting this component while the display flag is set and advances the
 * counter once it is ready. When the seconds run out, it clears both flags.
 */
using UnityEngine;
using ExtensionMethods;

public class OverlayWalletCounter: OverlayComponent
{
	#region Fields

	private RGLabelCounter m_counter;
	
	private bool m_display;
	private bool m_ready;
	private float m_seconds;

	#endregion
	
	#region Methods

	public override bool IsModal()
	{
		return false;
	}

	public virtual void displayGoldGiveoverSeconds(int goldAmount, float seconds)
	{
		m_display = true;
		// Ready is set here as well as in onAnimationInFinished, so counting starts without
		// waiting for the fade-in.
		m_ready = true;
		
		(Adventure.it().getParty().getWallet()).addGold(goldAmount);
		
		m_seconds = seconds;
		m_counter.setIntegerValueoverSeconds((Adventure.it().getParty().getWallet()).getGold(), seconds);
	}

	public override void dealloc ()
	{
		base.dealloc ();
	}
	
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);
		name = "Wallet Counter";
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		showAnimationDuration = 0.5f;
		hideAnimationDuration = 0.5f;
		
		// Places the view against the right edge of the core view.
		targetTransform = new Vector2(m_coreView.bounds.size.width - this.view.bounds.size.width, 0.0f); 
		
		m_display = false;
		m_ready = false;
		m_seconds = 0;
		
		return this;
	}
	
	public override void show()
	{
		base.show();
	}

	public override void onAnimationInFinished()
	{
		base.onAnimationInFinished();
		m_ready = true;
	}
	
	public override void gameUpdate(float timeStep)
	{		
		if(!m_display) 
			return;

		// The show request repeats every frame while displaying, even before the counter is ready.
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayWalletCounter);

		if(!m_ready)
			return;
		
		m_counter.updateLabel(timeStep);

		m_seconds -= timeStep;
		
		// When the countdown ends the flags reset; for example, 2 seconds at a timeStep of 1/60
		// ends after about 120 frames.
		if(m_seconds <= 0)
		{
			m_display = false;
			m_ready = false;
			m_seconds = 0;
		}
	}
	#endregion
}

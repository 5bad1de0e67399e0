/*
 * Shows a centred wait message: setupWithMessage sets the label text and raises a display flag.
 * While that flag is set, gameUpdate asks the overlay manager every frame to show the wait-spinner
 * component; hideMessage clears the flag.
 */
using UnityEngine;
using ExtensionMethods;
using ELROREL;

public class OverlayWaitController:OverlayComponent
{
	#region Fields

	private ELROREL.UILabel m_message;
	private bool m_displaying;

	#endregion

	#region Methods

	public virtual void setupWithMessage(string message)
	{
		m_message.text = message;
		
		m_displaying = true;
	}
	
	public virtual void hideMessage()
	{
		m_displaying = false;
	}
	
	public override void dealloc()
	{
		m_message.release();
		
		base.dealloc();
	}
	
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);
		
		name = "Wait";
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		showAnimationDuration = 0.2f;
		hideAnimationDuration = 0.2f;
		
		// Centres the view in the core view's bounds; for example, a 1024-wide core view with a
		// 200-wide view gives x = 412.
		targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2,
			(m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);
		
		return this;
		
	}
	
	
	public override void gameUpdate(float timeStep)
	{
		if(m_displaying) 
		{
			
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayWaitSpinner);
		}
		
	}
	#endregion
}

/*
 * Fading overlay placed against the core view's right edge and top, whose button sends an "ok"
 * action to MetaGameActionManager.
 */
using System;
using UnityEngine;


public class OverlayMapEventText : OverlayComponent
{
	public ELROREL.UILabel 	title;
	public ELROREL.UILabel 	body;
	public ELROREL.UIButton button;

	public OverlayMapEventText()
	{
	}

	override public OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);
		
		name = "Map Event Text";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.25f;
		hideAnimationDuration = 0.25f;
		
		// Puts the right edges flush: a core width of 1024 and an overlay width of 300 give x =
		// 724, with y kept at 0.
		targetTransform = new Vector2(m_coreView.bounds.size.width - this.view.bounds.size.width, 0);

		return this;
	}
	
	public virtual void onButtonPressed(System.Object sender)
	{
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("ok"));
	}

	public override void dealloc()
	{
		base.dealloc();
	}
}

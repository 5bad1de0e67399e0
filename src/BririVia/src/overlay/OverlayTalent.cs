/*
 * Shows a modal talent panel that hosts an ability controller's view for a given talent ID. A
 * display call attaches that view, fills it, turns DungeonFocus off and sets m_display. gameUpdate
 * then asks OverlayManager to show this component on every frame while m_display holds, and resets
 * the scroll view once the component reaches the showing state. onFinishPressed, also wired to the
 * scroll view's escape key, turns DungeonFocus back on and clears m_display. When the hide
 * animation ends, the controller view is detached so the next display call can attach it again.
 */
using System;
using UnityEngine;

public class OverlayTalent : OverlayComponent
{
	private UIView m_talentView;
	private AbilityViewController m_abilityController;
	private bool m_display;
	private bool scrollbarUpdatePending;
	
	public OverlayTalent()
	{
	}
	
	public virtual void displayWithTalentID(int talentID)
	{
		m_talentView.addSubview(m_abilityController.view);
		m_abilityController.setForTalentID(talentID);
		DungeonFocus.Enable(false);
		m_display = true;
		scrollbarUpdatePending = true;
	}
	
	public virtual void displayWithTalentIDwithDesc(int talentID, string talentDesc)
	{
		m_talentView.addSubview(m_abilityController.view);
		m_abilityController.setForTalentIDwithDesc(talentID, talentDesc);
		DungeonFocus.Enable(false);
		m_display = true;
		scrollbarUpdatePending = true;
	}
	
	public virtual void onFinishPressed()
	{
		DungeonFocus.Enable(true);
		m_display = false;
	}
	
	public override void dealloc()
	{
		if (m_abilityController.view.superview != null)
		{
			m_abilityController.view.removeFromSuperview();
		}
		
		m_abilityController.release();
		m_abilityController = null;
		m_talentView.release();
		
		base.dealloc();
	}
	
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);
		
		name = "Talent";
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		showAnimationDuration = 0.35f;
		hideAnimationDuration = 0.35f;
		// Centres the panel inside the core view, for example (1024 - 600) / 2 = 212 horizontally.
		targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2, (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);
		
		m_abilityController = null;
		m_display = false;
		
		m_abilityController = (AbilityViewController) new AbilityViewController().initController();

        // Removes the key navigation from the panel's button so that escape on the scroll view is
        // what closes the panel.
        UIKeyNavigation item = this.view.unityPanel.transform.FindChild("view/button").gameObject.GetComponent<UIKeyNavigation>();
        if (item != null) {
        	UnityEngine.Object.Destroy(item);
        }

		
        m_abilityController.m_abilityDragger.unityWidget.GetComponent<ScrollViewKeyControls>().OnEscape = this.onFinishPressed;

		return this;
	}
	
	public override void onAnimationOutFinished()
	{
		base.onAnimationOutFinished();
		
		if (m_abilityController.view.superview != null)
		{
			m_abilityController.view.removeFromSuperview();
		}
	}

	public override void gameUpdate(float timeStep)
	{
		if (!m_display)
		{
			return;
		}
		
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayTalent);
		
		// The scroll reset waits until the component reports the showing state, and the pending
		// flag makes it run once per display call.
		if (scrollbarUpdatePending && state == OverlayComponentState.eOverlayComponentShowing)
		{
			scrollbarUpdatePending = false;
			m_abilityController.m_abilityScrollView.contentOffset = Vector2.zero;
			if (m_abilityController.m_abilityScrollView.unityScrollView != null) {
				m_abilityController.m_abilityScrollView.unityScrollView.UpdateScrollbars();
			}
		}
	}

	public bool isDisplaying()
	{
		return m_display;
	}
	
	public override bool IsModal ()
	{
		return true;
	}
}

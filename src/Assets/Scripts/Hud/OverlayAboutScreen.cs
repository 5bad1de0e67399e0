/*
 * A modal about overlay that fades in and out over 0.75 seconds, sits centred horizontally, and
 * opens external pages from its social and email buttons. show sets m_continueShowing. While that
 * flag is true, each gameUpdate asks OverlayManager to show this component again. The continue
 * button, Escape or joystick button 1 clears the flag, which stops those requests. In TV mode,
 * init strips key navigation from the three link buttons.
 */
using System;

using Object = UnityEngine.Object;

public class OverlayAboutScreen : OverlayComponent
{
	private ELROREL.UIButton m_continueButton;
	/// <summary>
	/// Set by show and cleared by continue or the back keys; gameUpdate keeps re-requesting this
	/// overlay only while it is true.
	/// </summary>
	private bool m_continueShowing;
	private ELROREL.UIButton m_twitterButton;
	private ELROREL.UIButton m_facebookButton;
	private ELROREL.UIButton m_emailButton;

	public OverlayAboutScreen()
	{
	}

	//@Override
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if (base.initWithViewofType(view, theType) != null)
		{
			this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
			this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			this.showAnimationDuration = 0.75f;
			this.hideAnimationDuration = 0.75f;
			// Centres horizontally: a core width of 1024 and a view width of 800 give an x offset
			// of (1024 - 800) / 2 = 112, with y kept at 0.
			targetTransform = new UnityEngine.Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2, 0);
			isPortrait = false;

			// Removing UIKeyNavigation takes these three buttons out of key and controller focus
			// movement.
			if (GameStartup.tvMode)
 			{
                Object.Destroy(m_twitterButton.unityButton.GetComponent<UIKeyNavigation>());
                Object.Destroy(m_facebookButton.unityButton.GetComponent<UIKeyNavigation>());
                Object.Destroy(m_emailButton.unityButton.GetComponent<UIKeyNavigation>());
 			}
		}

		return this;
	}

	public virtual void onContinueTapped()
	{
		m_continueShowing = false;
	}

	public virtual void onTwitterTapped()
	{
		UnityEngine.Application.OpenURL("https://twitter.com/ExampleStudio");
	}

	public virtual void onEmailTapped()
	{
		UnityEngine.Application.OpenURL("mailto:support@studio.example");
	}

	public virtual void onFacebookTapped()
	{
		UnityEngine.Application.OpenURL("https://www.facebook.com/pages/Example-Studio/000000000000000?ref=ts&fref=ts");
	}

	//@Override
	public override void dealloc()
	{
		m_continueButton.release();

		base.dealloc();
	}

	//@Override
	public override void show()
	{
		base.show();

		m_continueShowing = true;
	}

	//@Override
	public override void gameUpdate(float timeStep)
	{
		// The back check runs before the flag check, so a back press wins and no show request is
		// made that frame.
		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1))
		{
			m_continueShowing = false;
			return;
		}

		if (m_continueShowing)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayAboutScreen);
		}
	}

	public override bool IsModal()
	{
		return true;
	}
}

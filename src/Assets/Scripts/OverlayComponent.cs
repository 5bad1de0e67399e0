/*
 * Base class for overlay screens, each loaded from a nib named after its concrete type. show
 * readies a hidden overlay and puts it at the start of its show animation. addComponentToView
 * inserts the view into the core view and starts TransitionToShow. updateComponent then moves a
 * 0-to-1 progress m_t each frame, fading alpha or sliding between initialTransform and
 * targetTransform. hide runs m_t back to 0 and ends in Hidden, and removeComponentFromView
 * detaches the view. The screen transform is cached and written to the view only when it has
 * changed.
 */
using UnityEngine;
using System;
using System.IO;

public class OverlayComponent : UIViewController
{
    protected UIView m_coreView;

    /// <summary>
    /// Animation progress, from 0 (hidden) to 1 (fully shown). The same value rises on show and
    /// falls on hide.
    /// </summary>
    private float m_t;

    public OverlayComponentType type;

	public int layerIndex;
	public string name;

	public bool isPortrait;
    public OverlayComponentState state;

    public float            showAnimationDuration;
    public float            hideAnimationDuration;
    public OverlayAnimation showAnimation;
    public OverlayAnimation hideAnimation;

    public bool             isEnabled;

    public Vector2          initialTransform = new Vector2(0f, 0f);
    public Vector2          targetTransform = new Vector2(0f, 0f);

    /// <summary>
    /// Set whenever screenTransform is assigned. updateComponent copies mScreenTransform onto the
    /// view only while this is set, then clears it.
    /// </summary>
    private bool screenTransformDirty = true;
    private Matrix3D mScreenTransform = new Matrix3D();

    public Matrix3D screenTransform 
    {
        get { return mScreenTransform; }
        set { mScreenTransform = value; screenTransformDirty |= true; }
    }

    public virtual UIKeyNavigation GetDefaultKeyNav()
    {
        return null;
    }

    public virtual String GetTypeNameForNib()
    {
        return GetType().Name;
    }

    public virtual OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        // Without a view there is no overlay, so this returns null; the combat complete overlay
        // skips its own setup when that happens.
        if (view == null)
        {
            return null;
        } 
        String nibName = GetTypeNameForNib();
        // The nib path is looked up by type name through the asset manager, then the nib is loaded
        // by its bare file name without folder or extension.
        String nibFilename = AssetManager.getFilePath(NSString.stringWithFormat("%s", nibName), "nib");

        String nibFilenameNoFolder = Path.GetFileNameWithoutExtension(nibFilename);

        this.initWithNibNamebundle(nibFilenameNoFolder, null);
        if (this != null)
        {
            this.m_coreView = view;
            // Starts invisible; show sets the alpha for each animation kind.
            this.view.alpha = 0.0f;

            this.type = theType;

            // Layer order follows the enum value of the type.
            this.layerIndex = (int)theType;
            this.state = OverlayComponentState.eOverlayComponentHidden;

            this.showAnimation = OverlayAnimation.eOverlayAnimationNone;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationNone;

            this.showAnimationDuration = 0f;
            this.hideAnimationDuration = 0f;
            this.isEnabled = false;

            this.initialTransform = new Vector2(0f, 0f);
            this.targetTransform = new Vector2(0f, 0f);

            this.isPortrait = false;

            this.screenTransform = CGAffineTransform.Identity();

            this.m_t = 0f;
        }
        return this;
    }

    public virtual void show()
    {
        // Calls made while the overlay is already shown or on its way in are ignored.
        if (this.state == OverlayComponentState.eOverlayComponentShowing || this.state == OverlayComponentState.eOverlayComponentTransitionToShow || this.state == OverlayComponentState.eOverlayComponentReadyToShow)
        {
            return;
        }
        // From Hidden the overlay is only readied and placed at the start of its animation;
        // addComponentToView begins the transition. A fade starts at alpha 0 at the target
        // position. A slide starts off an edge; for example, SlideFromBottom starts at y equal to
        // the core view height.
        if (this.state == OverlayComponentState.eOverlayComponentHidden)
        {
            this.state = OverlayComponentState.eOverlayComponentReadyToShow;
            switch (this.showAnimation)
            {
                case OverlayAnimation.eOverlayAnimationNone:
                    this.view.alpha = 1f;
                    this.initialTransform = this.targetTransform;
                    this.screenTransform = CGAffineTransform.MakeTranslation((float)this.targetTransform.x, (float)this.targetTransform.y);
                    break;
                case OverlayAnimation.eOverlayAnimationFade:
                    this.view.alpha = 0f;
                    this.initialTransform = this.targetTransform;
                    this.screenTransform = CGAffineTransform.MakeTranslation((float)this.targetTransform.x, (float)this.targetTransform.y);
                    break;
                case OverlayAnimation.eOverlayAnimationSlideFromBottom:
                    this.view.alpha = 1f;
                    this.initialTransform = new Vector2((float)this.targetTransform.x, m_coreView.bounds.size.height);
                    this.screenTransform = CGAffineTransform.MakeTranslation((float)this.initialTransform.x, (float)this.initialTransform.y);
                    break;
                case OverlayAnimation.eOverlayAnimationSlideFromLeft:
                    this.view.alpha = 1f;
                    // Left and right slides start beyond the core view by the extra fullscreen
                    // half width, so the view begins fully off screen.
                    this.initialTransform = new Vector2(-view.bounds.size.width - UIViewController.getFullscreenExtraHalfWidth(), (float)this.targetTransform.y);
                    this.screenTransform = CGAffineTransform.MakeTranslation((float)this.initialTransform.x, (float)this.initialTransform.y);
                    break;
                case OverlayAnimation.eOverlayAnimationSlideFromRight:
                    this.view.alpha = 1f;
                    this.initialTransform = new Vector2(m_coreView.bounds.size.width + UIViewController.getFullscreenExtraHalfWidth(), (float)this.targetTransform.y);
                    this.screenTransform = CGAffineTransform.MakeTranslation((float)this.initialTransform.x, (float)this.initialTransform.y);
                    break;
                case OverlayAnimation.eOverlayAnimationSlideFromTop:
                    this.view.alpha = 1f;
                    this.initialTransform = new Vector2((float)this.targetTransform.x, -view.bounds.size.height);
                    this.screenTransform = CGAffineTransform.MakeTranslation((float)this.initialTransform.x, (float)this.initialTransform.y);
                    break;
                default:
                    break;
            }
        }
        else if (this.state == OverlayComponentState.eOverlayComponentTransitionToHide)
        {
            this.state = OverlayComponentState.eOverlayComponentTransitionToShow;
        }
    }

    public virtual void hide()
    {
        if (this.state == OverlayComponentState.eOverlayComponentHidden || this.state == OverlayComponentState.eOverlayComponentTransitionToHide || this.state == OverlayComponentState.eOverlayComponentReadyToHide)
        {
            return;
        }
        // isEnabled drops as soon as hiding starts and comes back only when a show finishes.
        this.isEnabled = false;
        this.state = OverlayComponentState.eOverlayComponentTransitionToHide;
    }

    public virtual void addComponentToView()
    {
        bool added = false;
        // Searches lower types from the nearest downward. The first overlay that exists and is
        // neither ReadyToShow nor Hidden sets the insertion point. If none is found, the view is
        // added on top with addSubview.
        for (int i = (int)this.type - 1; i >= 0; --i)
        {
            OverlayComponent lowerComponent = OverlayManager.it().getComponent((OverlayComponentType)i);
            if (lowerComponent != null && lowerComponent.state != OverlayComponentState.eOverlayComponentReadyToShow && lowerComponent.state != OverlayComponentState.eOverlayComponentHidden)
            {
                this.m_coreView.insertSubviewbelowSubview(this.view, lowerComponent.view);
                added = true;
                break;
            }
        }
        this.state = OverlayComponentState.eOverlayComponentTransitionToShow;
        if (!added)
        {
            this.m_coreView.addSubview(this.view);
        }
    }

    public virtual void removeComponentFromView()
    {
        this.state = OverlayComponentState.eOverlayComponentHidden;
        this.view.removeFromSuperview();
    }

    public virtual OverlayComponentState getComponentState()
    {
        return state;
    }

    public virtual void onAnimationInFinished()
    {
        // Only a show transition completes here, so portrait overlays are reported to the overlay
        // manager once per show.
        if (this.state == OverlayComponentState.eOverlayComponentTransitionToShow)
        {
            if (this.isPortrait)
            {
                OverlayManager.it().onPortraitOverlayAdded();
            }
            this.state = OverlayComponentState.eOverlayComponentShowing;
            this.isEnabled = true;
        }
    }

    public virtual void onAnimationOutFinished()
    {
        if (this.state == OverlayComponentState.eOverlayComponentTransitionToHide)
        {
            if (this.isPortrait)
            {
                OverlayManager.it().onPortraitOverlayRemoved();
            }
            // The state becomes ReadyToHide, not Hidden; updateComponent sets Hidden right after
            // this call returns.
            this.state = OverlayComponentState.eOverlayComponentReadyToHide;
        }
    }

    public virtual void onOrientationChanged(GameOrientation orientation)
    {
    }

    public virtual void updateComponent(float timeStep)
    {
        // Outside the two transitions, only a pending transform is applied.
        if (this.state != OverlayComponentState.eOverlayComponentTransitionToShow && this.state != OverlayComponentState.eOverlayComponentTransitionToHide)
        {
            if( screenTransformDirty )
            {
                this.view.transform = mScreenTransform;
                screenTransformDirty = false;
            }
            return;
        }
        if (this.state == OverlayComponentState.eOverlayComponentTransitionToShow)
        {
            if (m_t <= 1f)
            {
                // Each frame adds timeStep over the duration plus 0.01. With 0.25 s and a 1/60 s
                // step, m_t rises about 0.077 per frame and passes 1 on the 14th frame. A zero
                // duration gives an infinite step, so the animation finishes in one frame.
                m_t += timeStep / this.showAnimationDuration + 0.01f;
                if (m_t > 1f)
                {
                    m_t = 1f;
                    this.onAnimationInFinished();
                    // onAnimationInFinished already sets Showing when it sees TransitionToShow;
                    // this line also covers an override that does not call the base.
                    this.state = OverlayComponentState.eOverlayComponentShowing;
                }
            }
        }
        else if (this.state == OverlayComponentState.eOverlayComponentTransitionToHide && m_t >= 0f)
        {
            m_t -= timeStep / this.hideAnimationDuration + 0.01f;
            if (m_t < 0f)
            {
                m_t = 0f;
                this.onAnimationOutFinished();
                this.state = OverlayComponentState.eOverlayComponentHidden;
            }
        }
        // Both directions use showAnimation to pick the effect.
        switch (this.showAnimation)
        {
            case OverlayAnimation.eOverlayAnimationFade:
                this.view.alpha = m_t;
			// The panel's GameObject is switched off only at exactly zero progress, so a fully
			// faded overlay is inactive.
			if (view.unityPanel != null)
                view.unityPanel.gameObject.SetActive(m_t == 0.0f ? false : true);
                break;
            case OverlayAnimation.eOverlayAnimationSlideFromLeft:
            case OverlayAnimation.eOverlayAnimationSlideFromRight:
            case OverlayAnimation.eOverlayAnimationSlideFromTop:
            case OverlayAnimation.eOverlayAnimationSlideFromBottom:
                // Straight-line interpolation: an initial (0, 768), a target (0, 100) and m_t =
                // 0.5 give (0, 434).
                Vector2 transformMatrix = new Vector2(this.initialTransform.x + (float)this.m_t * (this.targetTransform.x - this.initialTransform.x), this.initialTransform.y + (float)this.m_t * (this.targetTransform.y - this.initialTransform.y));
                this.screenTransform = CGAffineTransform.MakeTranslation((float)transformMatrix.x, (float)transformMatrix.y);
                break;
            default:
                break;
        }
        if( screenTransformDirty )
        {
            view.transform = mScreenTransform;
            screenTransformDirty = false;
        }

    }

    /// <summary>
    /// Per-frame hook for subclass logic, separate from the transition animation in
    /// updateComponent.
    /// </summary>
    public virtual void gameUpdate(float timeStep)
    {
    }

    public override void dealloc()
    {
        this.name = null;

        base.dealloc();
    }

    void didReceiveMemoryWarning()
    {
    }

    public virtual bool IsModal()
    {
        return true;
    }
}

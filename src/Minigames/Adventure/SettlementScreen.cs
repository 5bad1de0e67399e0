/*
 * A reference-counted singleton that drives the settlement screen. initialise creates or reuses
 * the instance and adds a reference. destroy removes one reference and disposes the instance when
 * the count hits zero or when forced. The instance holds an ISettlementState stack, seeded with
 * idle by postInitialise, and passes frame updates and app background or foreground events to it.
 * It also manages a looping video or a still image inserted behind the base controller's first
 * subview. The selected warrior, settlement location and two flags are stored for states to read
 * and write.
 */
using ELROREL;
using UnityEngine;

public class SettlementScreen : RGSingleton
{
    /// <summary>
    /// Static and public, so the count is not reset by Dispose. After a forced destroy it keeps
    /// whatever value remained, and the next initialise counts up from there.
    /// </summary>
    public static int s_refCount;
    private WQWarriorType m_warrior;
    private SettlementBaseController m_settlementBaseController;
    private WQAVPlayer m_videoBackground;
    private UIImageView m_imageBackground;

    StateStack<ISettlementState> m_stateStack = new StateStack<ISettlementState >();
    private WQSettlementLocation  m_currentSettlementLocation;
    private bool m_leaveImmediately;
    private bool m_isInSettlement;
    public SettlementScreen() : base(0)
    {
        m_warrior = WQWarriorType.eWQWarriorNone;
        m_settlementBaseController = null;
        m_videoBackground = null;
        m_imageBackground = null;
        m_isInSettlement = false;
        m_currentSettlementLocation = WQSettlementLocation.eWQSettlementLocationNone;
    }

    private static SettlementScreen s_singleton = null;

    /// <summary>
    /// Example: two initialise calls give a count of 2. One destroy leaves 1 and keeps the
    /// instance. A second destroy reaches 0, disposes it and clears s_singleton.
    /// </summary>
    public static SettlementScreen initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new SettlementScreen();
        }
        s_singleton.addReference();
        return s_singleton;
    }

    public static void destroy(int forced = 0)
    {
        if (s_singleton != null)
        {
            s_singleton.removeReference(1);
            // A non-zero forced argument disposes even while other references remain.
            if (s_singleton.getReferenceCount() == 0 || forced != 0)
            {
                if (s_singleton != null)
                {
                    s_singleton.Dispose();
                }
                s_singleton = null;
            }
        }
    }

    /// <summary>
    /// Returns null before initialise and after the final destroy.
    /// </summary>
    public static SettlementScreen it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return (s_singleton != null);
    }

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }
    public void addReference()
    {
        ++s_refCount;
    }
    public int getReferenceCount()
    {
        return s_refCount;
    }
    /// <summary>
    /// Must be called once after initialise, before the first gameUpdate; until then the state
    /// stack is empty.
    /// </summary>
    public void postInitialise()
    {
        ISettlementState initial = SettlementStateFactory.it().createObject("idle");
        this.pushState(initial);
    }
    public void pushState(ISettlementState newState)
    {
        m_stateStack.pushState(newState);
    }
    /// <summary>
    /// The argument is ignored; the top state is popped either way.
    /// </summary>
    public void popState(ISettlementState topState)
    {
        m_stateStack.popState();
    }
    public void popState()
    {
        m_stateStack.popState();
    }
    public override void gameUpdate(float timeDelta)
    {
        // States update before the video player within the same frame.
        m_stateStack.update(timeDelta);

        if (m_videoBackground != null)
        {
            m_videoBackground.update(timeDelta);
        }
    }
    public void setSelectedWarrior(WQWarriorType warrior)
    {
        m_warrior = warrior;
    }
    public WQWarriorType getSelectedWarrior()
    {
        return m_warrior;
    }
    public void setSettlementBaseController(SettlementBaseController controller)
    {
        m_settlementBaseController = controller;
    }
    public UIView getSettlementBaseView()
    {
        // Requires setSettlementBaseController to have been called; the same holds for startVideo
        // and showBackgroundImage.
        return m_settlementBaseController.view;
    }
    public SettlementBaseController getSettlementBaseController()
    {
        return m_settlementBaseController;
    }
    public void startVideo(string name)
    {
        // Any existing video is detached and released first, so only one player exists at a time.
        if (m_videoBackground != null)
        {
            if (m_videoBackground.superview != null)
            {
                m_videoBackground.removeFromSuperview();
            }

            m_videoBackground.release();
            m_videoBackground = null;
        }

        UIView backgroundView = m_settlementBaseController.view;
        // The first subview is treated as the texture layer. Backgrounds are inserted below it, so
        // that layer stays on top.
        UIView backgroundTextureView = backgroundView.subviews.objectAtIndex(0);

        //setup the video player
        float width = 0f;
        float height = 0f;

        float scale = DeviceSettings.it().getScreenScale();
        DeviceSettings.it().getScreenDimensions(ref width, ref height);

        if (scale != 0f)
        {
            width /= scale;
            height /= scale;
        }

        // Sizes a 4:3 video to cover a 1024x768 frame for the screen's aspect and centers it.
        // Example: a 1024x576 screen gives aspect 1.778, videoWidth 1365.3 and videoHeight 1024,
        // so the rect is (-170.7, -128, 1365.3, 1024). A 4:3 screen gives exactly (0, 0, 1024,
        // 768).
        float aspect = width / height;
        float imageAspect = 4f / 3f;
        float videoWidth = 1024f * aspect / imageAspect;
        float videoHeight = videoWidth / imageAspect;

        CGRect videoRect = CGRect.Make(-(videoWidth - 1024f) * 0.5f, -(videoHeight - 768f) * 0.5f, videoWidth, videoHeight);

        m_videoBackground = new WQAVPlayer().initWithFrame(videoRect) as WQAVPlayer;
        m_videoBackground.isLooping = true;
        m_videoBackground.setupPlayerWithFilename(name);

        backgroundView.insertSubviewbelowSubview(m_videoBackground, backgroundTextureView);
        m_videoBackground.play();
    }
    public void stopVideo()
    {
        if (m_videoBackground == null)
        {
            return;
        }

        if (m_videoBackground.superview != null)
        {
            m_videoBackground.removeFromSuperview();
        }

        m_videoBackground.release();
        m_videoBackground = null;
    }

    /// <summary>
    /// Replaces any earlier image. The new one fills the base view's bounds at the origin, behind
    /// the texture layer.
    /// </summary>
    public void showBackgroundImage(string name)
    {
        if (m_imageBackground != null)
        {
            if (m_imageBackground.superview != null)
            {
                m_imageBackground.removeFromSuperview();
            }

            m_imageBackground.release();
            m_imageBackground = null;
        }

        UIView backgroundView = m_settlementBaseController.view;
        UIView backgroundTextureView = backgroundView.subviews.objectAtIndex(0);

        CGRect baseFrame = backgroundView.frame;
        CGRect imageFrame = CGRect.Make(0f, 0f, baseFrame.size.width, baseFrame.size.height);

        m_imageBackground = new UIImageView().initWithFrame(imageFrame) as UIImageView;
        m_imageBackground.image = UIImage.imageNamed(name);
        backgroundView.insertSubviewbelowSubview(m_imageBackground, backgroundTextureView);
    }

    public void hideBackgroundImage()
    {
        if (m_imageBackground == null)
        {
            return;
        }

        if (m_imageBackground.superview != null)
        {
            m_imageBackground.removeFromSuperview();
        }

        m_imageBackground.release();
        m_imageBackground = null;
    }

    public void setLeaveImmediately(bool on)
    {
        m_leaveImmediately = on;
    }
    public bool shouldLeaveImmediately()
    {
        return m_leaveImmediately;
    }

    public void setIsInSettlement(bool inSettlement)
    {
        m_isInSettlement = inSettlement;
    }
    public bool isInSettlement()
    {
        return m_isInSettlement;
    }
    public WQSettlementLocation getCurrentSettlementLocation()
    {
        return m_currentSettlementLocation;
    }
    public void setCurrentSettlementLocation(WQSettlementLocation location)
    {
        m_currentSettlementLocation = location;
    }

    public void onAppEnteredBackground()
    {
        // Only the top state is notified. The video is stopped here and played again in
        // onAppEnteredForeground.
        ISettlementState currentState = m_stateStack.getState();
        currentState.onAppEnteredBackground();

        if (m_videoBackground != null)
        {
            m_videoBackground.stop();
        }
    }

    public void onAppEnteredForeground()
    {
        ISettlementState currentState = m_stateStack.getState();
        currentState.onAppEnteredForeground();

        if (m_videoBackground != null)
        {
            m_videoBackground.play();
        }
    }

    /// <summary>
    /// Releases any video or image background still held, then hands off to base disposal.
    /// </summary>
    public override void Dispose()
    {
        if (m_videoBackground != null)
        {
            m_videoBackground.release();
            m_videoBackground = null;
        }

        if (m_imageBackground != null)
        {
            m_imageBackground.release();
            m_imageBackground = null;
        }

        base.Dispose();
    }
}

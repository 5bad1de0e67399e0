/*
 * A modal message box overlay with left, centre and right buttons. Callers first call a prepare
 * method to set the text and one of two delegate kinds and to hide every button, then a display
 * method to reveal one or two buttons and ask OverlayManager to show the box. A tap, or Escape or
 * joystick button 1 in gameUpdate, clears the display state and passes the button's tag once to
 * whichever delegate is set.
 */
using System;
using UnityEngine;

public class OverlayMessageBox : OverlayComponent
{
    /// <summary>
    /// Sorted by tag in initWithViewofType. Lookups by (int)eMessageBoxButtonIndex depend on the
    /// tags lining up with the enum values.
    /// </summary>
    private NSArray<ELROREL.UIButton> m_buttonArray;
    private ELROREL.UILabel m_titleLabel ;
    private ELROREL.UILabel m_mainTextLabel;

    protected bool m_prepared;
    /// <summary>
    /// While this is true, both prepare methods and displayWithRightButtonleftButton return early,
    /// so the box on screen keeps its text and callback.
    /// </summary>
    protected bool m_displaying;

    protected CMessageBoxDelegate m_cdelegate;
    /// <summary>
    /// After a prepare call, at most one of the two delegates is set. onButtonTapped checks
    /// m_delegate first.
    /// </summary>
    protected MessageBoxDelegate m_delegate;

    public OverlayMessageBox()
    {
    }

    /// <summary>
    /// Hides every button by setting its alpha to 0, so the display call that follows decides which
    /// buttons appear. The message must not be null, because it is trimmed.
    /// </summary>
    public virtual void prepareToDisplayMessagewithTitlecdelegate(string message, string title,
        CMessageBoxDelegate delegateVar)
    {
        if (m_displaying)
        {
            return;
        }

        m_mainTextLabel.setText(message.Trim());
        m_titleLabel.setText(title);

        foreach (ELROREL.UIButton butt in m_buttonArray) 
        {
            butt.setAlpha(0f);
        }

        m_cdelegate = delegateVar;
        m_delegate = null;
        m_prepared = true;
    }

    /// <summary>
    /// The same as the other prepare method, except that it stores the other delegate kind and
    /// clears the first.
    /// </summary>
    public virtual void prepareToDisplayMessagewithTitledelegate(string message, string title,
        MessageBoxDelegate delegateVar)
    {
        if (m_displaying)
        {
            return;
        }

        m_mainTextLabel.setText(message.Trim());
        m_titleLabel.setText(title);

        foreach (ELROREL.UIButton butt in m_buttonArray) 
        {
            butt.setAlpha(0f);
        }

        m_cdelegate = null;
        m_delegate = delegateVar;
        m_prepared = true;
    }

    /// <summary>
    /// Sets the same text for the Normal and Highlighted states so the label stays the same when
    /// the button is pressed.
    /// </summary>
    public void updateButtonText(string title, eMessageBoxButtonIndex buttonIndex)
    {
        ELROREL.UIButton button = m_buttonArray.objectAtIndex((int) buttonIndex);
        button.setTitleforState(title, UIControlState.Normal);
        button.setTitleforState(title, UIControlState.Highlighted);
    }

    public ELROREL.UIButton getButton(eMessageBoxButtonIndex buttonIndex)
    {
        return m_buttonArray.objectAtIndex((int) buttonIndex);
    }

    /// <summary>
    /// Unlike the two-button version, this does not check m_displaying and leaves m_prepared set.
    /// </summary>
    public virtual void displayWithCenterButton(string title)
    {
        ELROREL.UIButton button = m_buttonArray.objectAtIndex((int) eMessageBoxButtonIndex.eMessageBoxButtonIndexCenter);
        button.setAlpha(1.0f);
        button.setTitleforState(title, UIControlState.Normal);
        button.setTitleforState(title, UIControlState.Highlighted);

        m_displaying = true;

        OverlayManager.it().showComponent(OverlayComponentType.eOverlayMessageBox);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_error,
            eAudioChannel.eAudioChannelUI, false);
    }

    /// <summary>
    /// Shows the right and left buttons and, like the centre-button version, plays the error sound.
    /// </summary>
    public virtual void displayWithRightButtonleftButton(string rightTitle, string leftTitle)
    {
        if (m_displaying)
        {
            return;
        }

        ELROREL.UIButton rightButton = m_buttonArray.objectAtIndex((int) eMessageBoxButtonIndex.eMessageBoxButtonIndexRight);
        rightButton.setAlpha(1.0f);
        rightButton.setTitleforState(rightTitle, UIControlState.Normal);
        rightButton.setTitleforState(rightTitle, UIControlState.Highlighted);

        ELROREL.UIButton leftButton = m_buttonArray.objectAtIndex((int) eMessageBoxButtonIndex.eMessageBoxButtonIndexLeft);
        leftButton.setAlpha(1.0f);
        leftButton.setTitleforState(leftTitle, UIControlState.Normal);
        leftButton.setTitleforState(leftTitle, UIControlState.Highlighted);

        m_displaying = true;

        OverlayManager.it().showComponent(OverlayComponentType.eOverlayMessageBox);

        m_prepared = false;

        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_error,
            eAudioChannel.eAudioChannelUI, false);
    }

    public virtual void clearDelegates()
    {
        m_cdelegate = null;
        m_delegate = null;
    }

    public void stopDisplaying()
    {
        m_displaying = false;
        m_prepared = false;
    }

    /// <summary>
    /// Both flags are cleared before the callback runs, so the callback can prepare and display a
    /// new box at once instead of being blocked by m_displaying.
    /// </summary>
    public virtual void onButtonTapped(object sender)
    {
        m_displaying = false;
        m_prepared = false;
        var button = (ELROREL.UIButton) sender;

        // The field is cleared before the call so that a second tap cannot fire the same callback
        // again, and so that a delegate set by the callback is not wiped out afterwards.
        if (m_delegate != null)
        {
            var delegateCopy = m_delegate;
            m_delegate = null;
            // The sender must be a UIButton, otherwise the cast throws. Its tag is passed on as
            // the button index.
            delegateCopy.onMessageBoxButtonSelected((eMessageBoxButtonIndex) button.tag);
        }
        else if (m_cdelegate != null)
        {
            var delegateCopy = m_cdelegate;
            m_cdelegate = null;
            delegateCopy.onMessageBoxButtonSelected((eMessageBoxButtonIndex) button.tag);
        }

        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select,
            eAudioChannel.eAudioChannelUI, false);
    }

    public virtual bool isDisplaying()
    {
        return m_displaying;
    }
    #region UIViewController

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            showAnimation = OverlayAnimation.eOverlayAnimationFade;
            hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            showAnimationDuration = 0.25f;
            hideAnimationDuration = 0.25f;
            // Centres the view in m_coreView. For example, a core width of 1024 and a view width
            // of 600 give x = (1024 - 600) / 2 = 212.
            targetTransform = new Vector2(((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2), ((m_coreView.bounds.size.height - this.view.bounds.size.height) / 2));
            isPortrait = false;
            m_delegate = null;
            m_cdelegate = null;
            m_displaying = false;
            m_prepared = false;

            m_buttonArray.Sort(UIView.compareTag);
        }

        return this;
    }

    public override void dealloc()
    {
        m_buttonArray.release();
        m_titleLabel.release();
        m_mainTextLabel.release();
        base.dealloc();
    }

    /// <summary>
    /// Asks for the box to be shown again on every frame while it is displaying.
    /// </summary>
    public override void gameUpdate(float timeStep)
    {
        if (m_displaying)
        {
            OverlayManager.it().showComponent(OverlayComponentType.eOverlayMessageBox);

            // The key acts as a cancel. If the left button is visible, it fires only when that
            // button's title is the localised LOC_CANCEL. In that case the centre button is not
            // checked, and the right button is never triggered by the key.
            if ((Input.GetKeyDown(KeyCode.Escape)) || (Input.GetKeyDown(KeyCode.JoystickButton1)))
            {
                int buttonIndex = (int) eMessageBoxButtonIndex.eMessageBoxButtonIndexCenter;

                // If the left button is on screen, take this as the button selection
                if (m_buttonArray.objectAtIndex(
                        (int) eMessageBoxButtonIndex.eMessageBoxButtonIndexLeft).alpha > 0.0f)
                {
                    string normalTitle = m_buttonArray.objectAtIndex((int) eMessageBoxButtonIndex.eMessageBoxButtonIndexLeft) != null ? m_buttonArray.objectAtIndex((int) eMessageBoxButtonIndex.eMessageBoxButtonIndexLeft).getTitleNormal() : null;

                    if (m_buttonArray.objectAtIndex(
                            (int) eMessageBoxButtonIndex.eMessageBoxButtonIndexLeft).IsVisibleAndClickable() &&
                        normalTitle == Localisation.GetLocalisedString("LOC_CANCEL"))
                    {
                        onButtonTapped(m_buttonArray.objectAtIndex(
                            (int) eMessageBoxButtonIndex.eMessageBoxButtonIndexLeft));
                    }
                }
                else if (m_buttonArray.objectAtIndex(buttonIndex).alpha > 0.0f)
                {
                    // With only the centre button visible, the key fires it only when its title is
                    // the localised LOC_OK or LOC_CONTINUE.
                    string normalTitle = m_buttonArray.objectAtIndex(buttonIndex) != null ? m_buttonArray.objectAtIndex(buttonIndex).getTitleNormal() : null;

                    if (m_buttonArray.objectAtIndex(buttonIndex).
                        IsVisibleAndClickable() &&
                        (normalTitle == Localisation.GetLocalisedString("LOC_OK") ||
                         normalTitle == Localisation.GetLocalisedString("LOC_CONTINUE")))
                    {
                        onButtonTapped(m_buttonArray.objectAtIndex(buttonIndex));
                    }
                }
            }
        }
    }

    #endregion
}

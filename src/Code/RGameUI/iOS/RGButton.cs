/*
 * Defines button subclasses that adjust themselves when they are loaded or initialised. They can
 * localise the title for the normal, highlighted and selected states, switch the title font, or
 * attach a long-press recognizer that runs a stored action.
 */
using System;

//---------------------------------------------------------------------------------------------------

public class RGButton : ELROREL.UIButton
{
}
//---------------------------------------------------------------------------------------------------

public class RGButtonLocalised : RGButton
{
    public override void awakeFromNib()
    {
        base.awakeFromNib();
        // The title text from the nib is used as the localisation key, and the result replaces the
        // title for three control states.
        string localisedtext = Localisation.GetLocalisedString(titleLabel.text);

        setTitleforState(localisedtext, UIControlState.Normal);
        setTitleforState(localisedtext, UIControlState.Highlighted);
        setTitleforState(localisedtext, UIControlState.Selected);
    }
}
//---------------------------------------------------------------------------------------------------

public class RGButtonCaslon : RGButtonLocalised
{
    public override void awakeFromNib()
    {
        // Runs after the base class has localised the title, then swaps in the font named by
        // s_fontNames[2] while keeping the nib's point size.
        base.awakeFromNib();
        this.titleLabel.font = ELROREL.UIFont.fontWithNamesize(GlobalMembersRGLabel.s_fontNames[2], this.titleLabel.font.pointSize);
    }
}
//---------------------------------------------------------------------------------------------------

public class RGButtonCaslonItalic : RGButtonLocalised
{
    public override void awakeFromNib()
    {
        base.awakeFromNib();

        // Uses the same font entry and the same point-size rule as RGButtonCaslon.
        this.titleLabel.font = ELROREL.UIFont.fontWithNamesize(GlobalMembersRGLabel.s_fontNames[2], this.titleLabel.font.pointSize);
    }
}
//---------------------------------------------------------------------------------------------------

public class RGButtonWithLongPress : ELROREL.UIButton, UIGestureRecognizerDelegate
{
    public delegate void LongPressAction();
    private LongPressAction m_longPressAction; 

    void dealloc()
    {
        base.dealloc();
    }

    public override UIView initWithFrame(CGRect frame)
    {
        base.initWithFrame(frame);
        if (this != null)
        {
            // This button is both the action target and the recognizer delegate; both initialisers
            // add the recognizer, so nib-loaded and code-created buttons behave alike.
            UILongPressGestureRecognizer longPress = new UILongPressGestureRecognizer().initWithTargetaction(this, new UILongPressGestureRecognizer.ActionDelegate(onLongPress));
            longPress.delegateVar = this;

            //click through bug fix	
            longPress.minimumPressDuration = 2;
            // A press must last 2 seconds before onLongPress fires; with touch cancelling off, the
            // button still gets its own touches, so ordinary taps keep working.
            longPress.setCancelsTouchesInView(false);
            addGestureRecognizer(longPress);
        }

        return this;
    }
    public override System.Object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        if (this != null)
        {
            UILongPressGestureRecognizer longPress = new UILongPressGestureRecognizer().initWithTargetaction(this, new UILongPressGestureRecognizer.ActionDelegate(onLongPress));
            longPress.delegateVar = this;

            //click through bug fix	
            longPress.minimumPressDuration = 2;
            longPress.setCancelsTouchesInView(false);
            addGestureRecognizer(longPress);
        }
        return this;
    }

    void onLongPress(UILongPressGestureRecognizer gestureRecogniser)
    {
        // Does nothing when no action has been stored.
        if (m_longPressAction != null)
        {
            m_longPressAction.Invoke();
        }
    }
}

/*
 * Text view over an NGUI UILabel, where font and text read and write the label directly.
 * contentOffset uses the parent's scroll view and panel when both exist. In that case the getter
 * flips the clip offset's y so it points up, and the setter moves by the difference. Otherwise the
 * offset is only stored in a field, and nothing moves.
 */
using UnityEngine;

public class UITextView : UIView
{
    public UIColor textColor;
    public bool editable;
    private Vector2 mContentOffset;
    public CGSize contentSize;

    public UITextView()
    {
        // Do nothing
    }

    /// <summary>
    /// The label is handed to the base view, which the font and text accessors later cast back to
    /// UILabel.
    /// </summary>
    public UITextView(UILabel widget)
        : base(widget)
    {
        // Do nothing
    }

    public ELROREL.UIFont font
    {
        get
        {
            // A new font object is built on each read, pairing the label's TrueType font with its
            // size.
            return new ELROREL.UIFont { unityFont = ((UILabel)this.unityWidget).trueTypeFont, pointSize = ((UILabel)this.unityWidget).fontSize };
        }
        set
        {
            ((UILabel)this.unityWidget).trueTypeFont = value.unityFont;
            ((UILabel)this.unityWidget).fontSize = value.pointSize;
        }
    }

    public string text
    {
        get
        {
            return ((UILabel)this.unityWidget).text;
        }
        set
        {
            ((UILabel)this.unityWidget).text = value;
            // Do nothing else right now
        }
    }

    public Vector2 contentOffset
    {
        get
        {
            // All four checks must pass; without a parent scroll view and panel, the stored
            // fallback is returned.
            if (this.unityWidget != null &&
                this.unityWidget.transform.parent != null &&
                this.unityWidget.transform.parent.GetComponent<UIScrollView>() != null &&
                this.unityWidget.transform.parent.GetComponent<UIPanel>() != null)
            {
                var coordinate = this.unityWidget.transform.parent.GetComponent<UIPanel>().clipOffset;
                // Flip Y coordinate because Unity GUI is y-down
                coordinate.y = -coordinate.y;
                return coordinate;
            }
            // Only return this when nothing else is available
            return this.mContentOffset;
        }
        set
        {
            if (this.unityWidget != null && 
                this.unityWidget.transform.parent != null &&
                this.unityWidget.transform.parent.GetComponent<UIScrollView>() != null &&
                this.unityWidget.transform.parent.GetComponent<UIPanel>() != null)
            {
                // For example, a clip offset of (0,-30) reads as (0,30); a target of (0,100) gives
                // a delta of (0,70), and x is negated before MoveRelative.
                var coordinate = this.unityWidget.transform.parent.GetComponent<UIPanel>().clipOffset;
                // Flip Y coordinate because Unity GUI is y-down
                coordinate.y = -coordinate.y;
                var absoluteCoordinate = value - coordinate;
                // Flip X coordinate
                absoluteCoordinate.x = -absoluteCoordinate.x;
                this.unityWidget.transform.parent.GetComponent<UIScrollView>().MoveRelative(absoluteCoordinate);
            }
            else
            {
                // Only stored, so a later read returns it unchanged until a scrolling parent
                // appears.
                this.mContentOffset = value;
            }
        }
    }

    public void scrollRangeToVisible(int min, int max)
    {
        // Do nothing right now
    }

    public void setText(string s)
    {
        this.text = s;
    }

    public void setFont(ELROREL.UIFont f)
    {
        this.font = f;
    }
}

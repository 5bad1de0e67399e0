/*
 * Wraps NGUI widgets in UIKit-style classes so calling code can use label, font and button objects
 * whose properties read and write the NGUI component held in unityWidget. UIButton tracks the NGUI
 * button, a second colour component for its label and the starting sprite used for the selected
 * look. UIButtonAttachment sits on the NGUI button's GameObject and builds the wrapper in Awake.
 * It forwards clicks by reflection to a method on messageTarget and swaps the first child label
 * between normal and highlighted titles as the button state changes.
 */
using UnityEngine;

namespace ELROREL
{

/// <summary>
/// Pairs a point size with a Unity Font; fontWithNamesize loads the font from Resources by path,
/// and Resources.Load gives null when nothing is found, leaving unityFont null.
/// </summary>
public class UIFont
{
    public int pointSize;
    public Font unityFont;

    public UIFont ()
    {
    }

    public static UIFont fontWithNamesize(string name, int size)
    {
        UIFont f = new UIFont();
        f.pointSize = size;
        f.unityFont = (Font)Resources.Load(name, typeof(Font));
        return f;
    }

    public CGSize sizeConstrainedToSize(string text, CGSize constraint)
    {
        throw new System.Exception();
    }
}

/// <summary>
/// Every property casts unityWidget to NGUI's label type, so the wrapped widget must be a
/// global::UILabel before any property is used.
/// </summary>
public class UILabel : UIView
{
    public bool adjustsFontSizeToFitWidth = false;

    public UILabel ()
        : base()
    {

    }

    public UILabel (global::UILabel lab)
        : base()
    {
        unityWidget = lab;
    }

    public string text {
        get {
            return ((global::UILabel)unityWidget).text;
        }
        set {
            ((global::UILabel)unityWidget).text = value;
        }
    }

    public UIColor textColor {
        get {
            return new UIColor(((global::UILabel)unityWidget).color);
        }
        set {
            ((global::UILabel)unityWidget).color = value.color;
        }
    }

    /// <summary>
    /// Setting a shadow colour also switches the label's effect style to Shadow; reading returns
    /// effectColor whatever the style.
    /// </summary>
    public UIColor shadowColor {
        get {
            return new UIColor(((global::UILabel)unityWidget).effectColor);
        }
        set {
            ((global::UILabel)unityWidget).effectColor = value.color;
            ((global::UILabel)unityWidget).effectStyle = global::UILabel.Effect.Shadow;
        }
    }

    public CGSize shadowOffset {
        get {
            return new CGSize(((global::UILabel)unityWidget).effectDistance.x, ((global::UILabel)unityWidget).effectDistance.y);
        }
        set {
            ((global::UILabel)unityWidget).effectDistance = new Vector2(value.width, value.height);
        }
    }

    /// <summary>
    /// The getter builds a fresh UIFont from the label on each read, so changing that copy has no
    /// effect until it is assigned back.
    /// </summary>
    public UIFont font {
        get {
            UIFont f = new UIFont();
            f.unityFont = ((global::UILabel)unityWidget).trueTypeFont;
            f.pointSize = ((global::UILabel)unityWidget).fontSize;
            return f;
        }
        set {
            ((global::UILabel)unityWidget).trueTypeFont = value.unityFont;
            ((global::UILabel)unityWidget).fontSize = value.pointSize;
        }
    }
    /// <summary>
    /// Write-only; alignments other than the three handled leave the label's alignment unchanged.
    /// </summary>
    public NSTextAlignment textAlignment  {
        set {
            switch(value) {
            case NSTextAlignment.Center:
                ((global::UILabel)unityWidget).alignment = NGUIText.Alignment.Center;
                break;
            case NSTextAlignment.Left:
                ((global::UILabel)unityWidget).alignment = NGUIText.Alignment.Left;
                break;
            case NSTextAlignment.Right:
                ((global::UILabel)unityWidget).alignment = NGUIText.Alignment.Right;
                break;
            }
        }
    }

    public void setFont(UIFont f)
    {
        font = f;
    }

    public void setText(string s)
    {
        text = s;
    }

    public void setTextColor(UIColor col)
    {
        textColor = col;
    }

    /// <summary>
    /// A new NGUI label is created only when none is wrapped yet; it goes on the UI layer with a
    /// top-left pivot before the base class applies the frame. An already wrapped label keeps its
    /// own layer and pivot.
    /// </summary>
    public override UIView initWithFrame (CGRect frame)
    {
        if (unityWidget == null) {
            unityWidget = new GameObject().AddComponent<global::UILabel>();
            unityWidget.gameObject.layer =LayerMask.NameToLayer("UI"); //the layer mask in NGUI for UI items
            unityWidget.pivot = UIWidget.Pivot.TopLeft;
        }
        base.initWithFrame(frame);
        unityWidget.name = "Label";
        return this;
    }


}

public class UIButton : UIView
{
    private bool mSelected = false;
    public UILabel titleLabel;
    public global::UIButton unityButton;
    public UIButtonColor unityLabelColor;
    /// <summary>
    /// The normal sprite captured when an existing button is wrapped, restored when selected is
    /// cleared.
    /// </summary>
    string initialSprite = string.Empty;

    public UIButton ()
        : base()
    {
    }

    /// <summary>
    /// Wraps an existing NGUI button; the wrapped widget is the tween target's widget when one is
    /// set, otherwise the widget on the button's own object.
    /// </summary>
    public UIButton (global::UIButton but)
        : base()
    {
        unityButton = but;
        if (unityButton.tweenTarget == null) {
            unityWidget = but.gameObject.GetComponent<UIWidget>();
        } else {
            unityWidget = unityButton.tweenTarget.GetComponent<UIWidget>();
        }

        if (unityButton != null) {
            initialSprite = unityButton.normalSprite;
            var components = unityButton.gameObject.GetComponents<UIButtonColor>();
            // NGUI's button type is itself a UIButtonColor, so this skips it and keeps any other
            // colour component; if several qualify, the last one found wins.
            foreach (var component in components) {
                if (component as global::UIButton == null && unityButton != component)
                    unityLabelColor = component;
            }
        }
    }

    public bool selected {
        get { return mSelected; }
        set {
            mSelected = value;
            if (unityButton != null) {
                // Selection shows the pressed sprite as the normal sprite: with normal "btn" and
                // pressed "btn_down", selecting shows "btn_down" and deselecting goes back to
                // "btn".
                unityButton.normalSprite = value ? unityButton.pressedSprite : initialSprite;
            }
        }
    }

    public override int tag {
        get {
            if (unityButton != null) {
                int tagVal = -1;
                // The tag lives in the GameObject's tag string; a tag that is not a number reads
                // as 0, because TryParse sets its out value to 0 on failure.
                System.Int32.TryParse(unityButton.gameObject.tag, out tagVal);
                return tagVal;
            } else {
                return base.tag;
            }
        }
        set {
            if (unityButton != null) {
                unityButton.gameObject.tag = value.ToString();
            } else {
                base.tag = value;
            }
        }
    }

    public override bool IsVisibleAndClickable ()
    {
        if (!enabled || alpha == 0.0f || unityWidget == null || !unityWidget.gameObject.activeInHierarchy) return false;
        RaycastHit hit;
        
        // Super expensive, but if the ray hits a collider instead of the original one, the button is not visible,
        // -or is overlapped by something else and is therefore not clickable
        Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(unityWidget.transform);
        UnityEngine.Camera cam = UICamera.FindCameraForLayer(unityWidget.gameObject.layer).camera;
        // The ray starts from the screen point of the widget bounds' centre moved 5 world units
        // along -z, and counts only when the first hit is this button's own collider.
        Vector3 origin = cam.WorldToScreenPoint(bounds.center + Vector3.back * 5f);
        if (UICamera.Raycast(origin, out hit))
        {
            if (hit.collider == unityButton.collider) return true;
        }
        
        return false;
    }

    public void setSelected(bool s)
    {
        selected = s;
    }
    
    public bool isSelected()
    {
        return selected;
    }

    public string getTitleNormal() {
        UIButtonAttachment atch = unityButton.GetComponent<UIButtonAttachment>();
        if (atch != null) {
            return atch.normalText;
        }
        return string.Empty;
    }
    /// <summary>
    /// Titles live on the button's UIButtonAttachment, and with none present the call does nothing.
    /// Setting a highlighted title marks it as set, so UpdateText stops copying the normal text
    /// into it, and the label is refreshed at once.
    /// </summary>
    public void setTitleforState(string title, UIControlState state)
    {
        UIButtonAttachment atch = unityButton.GetComponent<UIButtonAttachment>();
        if (atch != null) {
            switch (state)
            {
                case UIControlState.Normal: {
                        atch.normalText = title;
                    } break;
                case UIControlState.Highlighted: {
                        atch.highlightedText = title;
                        atch.highlightedTextSet = true;
                    } break;
                case UIControlState.Selected:
                    Debug.LogError("TODO: implemented selected text"); 
                    break;
                default: break;
            }
            atch.UpdateText();
        }
    }

    /// <summary>
    /// A callback component is added and wired only when the widget has none; if one already
    /// exists, its action and sender stay as they were.
    /// </summary>
    public void addTargetactionforControlEvents(UIButtonCallback.CallbackDelegate action, UIControlEvent events)
    {
        UIButtonCallback btnCallback = unityWidget.GetComponent<UIButtonCallback>();
        if (btnCallback == null) {
            btnCallback = unityWidget.gameObject.AddComponent<UIButtonCallback>();
            btnCallback.action = action;
            btnCallback.userSender = this;
        }
    }

    /// <summary>
    /// Always builds a fresh GameObject holding a plain widget, an NGUI button and a box collider;
    /// autoResizeBoxCollider keeps the collider matched to the widget's size as the frame is
    /// applied.
    /// </summary>
    public override UIView initWithFrame (CGRect frame)
    {
        unityWidget = new GameObject().AddComponent<UIWidget>();
        unityWidget.gameObject.layer =LayerMask.NameToLayer("UI"); //the layer mask in NGUI for UI items
        unityWidget.pivot = UIWidget.Pivot.TopLeft;
        unityButton = unityWidget.gameObject.AddComponent<global::UIButton>();
        unityWidget.gameObject.AddComponent<BoxCollider>();
        unityWidget.autoResizeBoxCollider = true;
        base.initWithFrame(frame);
        unityWidget.name = this.GetType().Name;

        return this;
    }

    public override bool enabled {
        get {
            return unityButton.isEnabled;
        }
        set {
            // With a tween target, disabling forces the Disabled look, while enabling resets to
            // Normal only from Disabled, so a hover or pressed look is kept. The label colour
            // component below follows the same enabled state.
            if (unityButton.tweenTarget != null) {
                if (value) {
                    if (unityButton.state == UIButtonColor.State.Disabled) {
                        unityButton.SetState(UIButtonColor.State.Normal, true);
                    }
                } else {
                    unityButton.SetState(UIButtonColor.State.Disabled, true);
                }
            }
            unityButton.isEnabled = value; 

            if (unityLabelColor != null) {
                unityLabelColor.SetState(value ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            }
        }
    }

    /// <summary>
    /// Applies the alpha to every child label, inactive ones included. When alpha is 0 it hides the
    /// labels and the button object, and any other value shows them again.
    /// </summary>
    public override void SetAdditionalWidgetsAlpha(float a) {
        if (unityButton != null) {
            var labels = unityButton.GetComponentsInChildren<global::UILabel>(true);
            foreach(var label in labels) {
                label.alpha = a;
                label.gameObject.SetActive(a != 0);
            }
            unityButton.gameObject.SetActive(a != 0);
            if (a == 0.0f && unityWidget != null) {
                unityWidget.alpha = 0.0f; //hack
            }
        }

    }
}

}

public class UIButtonAttachment : MonoBehaviour {
    public ELROREL.UIButton button;
    public object messageTarget;
    /// <summary>
    /// Not serialized, so each instance starts false; it becomes true through setTitleforState or
    /// the first hover or press with no highlighted title.
    /// </summary>
    [System.NonSerialized]
    public bool highlightedTextSet = false;

    public string normalText;
    public string highlightedText;
   
	/// <summary>
	/// Wraps the NGUI button on this same object; the wrapper's constructor reads that button, so
	/// it must be present. At Start, an empty normal title takes the first child label's text.
	/// </summary>
	public void Awake() {
        button = new ELROREL.UIButton(GetComponent<UIButton>());
	}

    public void Start() {
        //initialize the texts
        var label = GetComponentInChildren<UILabel>();
        if (label != null && string.IsNullOrEmpty(normalText)) {
            normalText = label.text;
        }

    }
    
    public void OnClick() {
        
        // The callback name comes from NGUIButtonCallback on this object with trailing colons
        // removed, so "closeTapped:" becomes "closeTapped". It is looked up among public and
        // non-public instance methods of messageTarget.
        string callbackFnName = GetComponent<NGUIButtonCallback>().onPressedCallback;
        if (messageTarget != null) {         
            System.Reflection.MethodInfo method = messageTarget.GetType().GetMethod(
                callbackFnName.TrimEnd(":".ToCharArray()),
                System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public);
            if (method != null) {
                // A method with no parameters is called bare, and one whose first parameter
                // accepts the wrapper button gets it; any other gets a single null argument. The
                // label refresh afterwards shows any title change the callback made.
                if (method.GetParameters().Length == 0) {
                    method.Invoke(messageTarget, new object [] {});
                } else if (method.GetParameters()[0].ParameterType.IsInstanceOfType(button)) {
                    method.Invoke(messageTarget, new object [] {button});
                } else {
                    method.Invoke (messageTarget, new object[1]);
                }
            }
        }
        UpdateText();
    }

    public void OnHover(bool hovering) {
        UpdateText();
        //Set the Highlighted texts
    }

    public void OnPress(bool pressed) {
        //Set the Highlighted texts
        UpdateText();
    }

    /// <summary>
    /// Only the first label found, inactive ones included, is written: Normal and Disabled show
    /// normalText, Hover and Pressed show highlightedText. With no highlighted title set, the
    /// current normal text is copied once and marked set, so a button titled "Play" shows "Play" on
    /// hover. After that copy, later normal titles are not carried over to the highlight.
    /// </summary>
    public void UpdateText() {
        var labels = GetComponentsInChildren<UILabel>(true);
        if (labels.Length >= 1) {
            switch(GetComponent<UIButton>().state) {
            case UIButtonColor.State.Normal:
            case UIButtonColor.State.Disabled:
                labels[0].text = normalText;
                break;
            case UIButtonColor.State.Hover:
            case UIButtonColor.State.Pressed:
                if (!highlightedTextSet) {
                    highlightedText = normalText;
                    highlightedTextSet = true;
                }
                labels[0].text = highlightedText;
                break;
            default: break;
            }
        }
    }
}

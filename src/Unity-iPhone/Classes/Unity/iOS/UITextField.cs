/*
 * Text field wrapper over an NGUI UIInput. The text getter reads the input's label, and the setter
 * writes both the label and the input's value. font reads and writes the TrueType font and size on
 * the widget cast to UILabel. The UIInput constructor takes its widget from the input's own
 * UIWidget.
 */
using UnityEngine;

public class UITextField : UIView
{
    public UITextFieldDelegate delegateVar;
    public UIInput unityInput;

    public UITextField()
    {
        // Do nothing
    }

    public UITextField(UIInput input)
    {
        this.unityInput = input;
        this.unityWidget = input.GetComponent<UIWidget>();
    }

    public string text
    {
        get
        {
            return this.unityInput.label.text;
        }
        set
        {
            // The label is written first, then the input value, so both show the same string.
            this.unityInput.label.text = value;
            this.unityInput.value = value;
        }
    }

    public ELROREL.UIFont font
    {
        // The UILabel cast throws if the widget is any other widget type.
        get
        {
            return new ELROREL.UIFont
            {
                unityFont = ((UILabel)this.unityWidget).trueTypeFont, 
                pointSize = ((UILabel)this.unityWidget).fontSize
            };
        }
        set
        {
            ((UILabel)this.unityWidget).trueTypeFont = value.unityFont;
            ((UILabel)this.unityWidget).fontSize = value.pointSize;
        }
    }

    public void setFont(ELROREL.UIFont f)
    {
        this.font = f;
    }

    public void setText(string s)
    {
        this.text = s;
    }

    public void release()
    {
        // Do nothing
    }

    public void resignFirstResponder()
    {
    }
}

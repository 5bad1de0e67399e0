/*
 * Holds a slider value that defaults to 0.5 or is copied from an NGUI slider. setValue also pushes
 * the value to the widget's UISlider when a widget exists.
 */
using UnityEngine;

namespace ELROREL
{
    public class UISlider : UIView
    {
        public float value;

        public UISlider()
        {
            this.value = 0.5f;
        }

        public UISlider(global::UISlider slider)
        {
            value = slider.value;
        }

        public void setValue(float val)
        {
            value = val;
            if (unityWidget != null)
            {
                unityWidget.GetComponent<global::UISlider>().value = val;
            }
        }
    }
}

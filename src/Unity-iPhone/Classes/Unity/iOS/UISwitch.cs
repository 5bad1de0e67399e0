/*
 * Switch state that uses the widget's UIToggle when a widget is attached and otherwise the on
 * field; setOn updates on in both cases.
 */
using UnityEngine;

public class UISwitch : UIView
{
	public bool on;
	public UISwitch () : base()
	{
	}

	public bool isOn()
	{
		if (unityWidget != null)
			return unityWidget.GetComponent<UIToggle>().value;
		else
			return on;
	}

	public void setOn(bool o)
	{
		if (unityWidget != null)
			unityWidget.GetComponent<UIToggle>().value = o;
		on = o;
	}

}

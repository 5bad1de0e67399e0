// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
		}
	}

	public void RemoveFocus()
	{
		if (selection == this)
		{
			selection = null;
			if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
		}
	}

	void OnSelect(bool isSelected)
	{
		if (isSelected) selection = this;
		else if (selection == this) selection = null;
	}

	// Enter: the typed text is handed to whoever listens.
	public void Submit()
	{
		if (current == null)
		{
			current = this;
			EventDelegate.Execute(onSubmit);
			current = null;
		}
	}
}

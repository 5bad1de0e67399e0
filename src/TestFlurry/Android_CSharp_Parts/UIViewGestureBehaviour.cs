/*
 * Maps each gesture recognizer to its owning view. Every frame, and on each click, press or hover,
 * it forwards the event to every recognizer whose view is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIViewGestureBehaviour : MonoBehaviour {
	
	private Dictionary<UIGestureRecognizer, UIView> gestures = new Dictionary<UIGestureRecognizer, UIView>();
	
	private struct Gesture {
		public UIView owner;
		public UIGestureRecognizer recognizer;
		
		public Gesture(UIView o, UIGestureRecognizer r)
		{
			owner = o;
			recognizer = r;
		}
	};
	
	public void addGesture (UIView owner, UIGestureRecognizer recognizer)
	{
		// Indexer assignment, so adding a recognizer twice replaces its owner instead of throwing
		// on a duplicate key.
		gestures[recognizer] = owner;
	}
	
	public void removeGesture (UIGestureRecognizer recognizer)
	{
		// Removing a recognizer that was never added does nothing.
		gestures.Remove(recognizer);
	}
	
	void Update ()
	{
		// Recognizers of disabled views keep their entry but get no update until the view is
		// enabled again.
		foreach (KeyValuePair<UIGestureRecognizer, UIView> pair in gestures) {
	        if (pair.Value.enabled)
	        	pair.Key.update();
	    }	
	}
	
	void OnDrag () {
	}
	
	void OnDragStart () {
	}
	
	void OnDragEnd () {
	}
	
	public void OnClick () {
		foreach (KeyValuePair<UIGestureRecognizer, UIView> pair in gestures) {
	        if (pair.Value.enabled)
				pair.Key.OnClick();
	    }
	}

	public void OnPress (bool pressed) {
		foreach (KeyValuePair<UIGestureRecognizer, UIView> pair in gestures) {
	        if (pair.Value.enabled)
				pair.Key.OnPress(pressed);
	    }
	}

	public void OnHover (bool isOver) {
		foreach (KeyValuePair<UIGestureRecognizer, UIView> pair in gestures) {
	        if (pair.Value.enabled)
				pair.Key.OnHover(isOver);
	    }
	}
}

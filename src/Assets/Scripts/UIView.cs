/*
 * Wraps an NGUI panel or widget and exposes a UIKit-style view API on top of it. Frame, alpha, tag
 * and transform are read from and written to whichever Unity object backs the view, with the y
 * axis flipped. The animateWith… methods queue animation contexts in a static list that
 * ExecuteAnimations advances each step. While a context's callback runs, currentAnimationContext
 * is set, and the alpha setter uses it to blend from the alpha captured at the start toward the
 * requested value. Subview methods keep the subviews list ordered, reparent the Unity transforms
 * through enableView and ask GameControl to recompute depths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIView
{
	public delegate void AnimationFunction();
	/// <summary>
	/// ExecuteAnimations passes 1 at both of its completion calls.
	/// </summary>
	public delegate void CompletionFunction(int finished);
	public delegate void EnableCallbackDelegate();

	/// <summary>
	/// One queued animation. animationProgress moves between 0 and 1 by timeStep/duration per pass,
	/// forward or backward.
	/// </summary>
	public class UIAnimationContext
	{
		public UIView view;

		public float duration;

		public float delay;

		public float animationProgress;

		public AnimationFunction animation;

		public CompletionFunction completion;

		public UIViewAnimationOption options;

		/// <summary>
		/// Set when forward progress reaches 1 with Autoreverse; progress then decreases toward 0.
		/// </summary>
		public bool backwards;

		/// <summary>
		/// Set by the alpha setter when an older context already animates the same view with the
		/// same delegate; such contexts are dropped at the end of the pass.
		/// </summary>
		public bool duplicate;

		/// <summary>
		/// Time.timeSinceLevelLoad at creation, compared when detecting duplicates so the earlier
		/// context wins.
		/// </summary>
		public float startTime;
	}

	/// <summary>
	/// Alpha captured on the first animated write; the interpolation starts from this value.
	/// </summary>
	private float preAnimationAlpha;

	/// <summary>
	/// Guards that capture. It is cleared when progress reaches 1 without Repeat, or when alpha is
	/// written outside an animation pass.
	/// </summary>
	protected bool animationHasStarted;

	private ListHelper<UIGestureRecognizer> gestures = new ListHelper<UIGestureRecognizer>();

	/// <summary>
	/// While true, the alpha setter ignores every write; flip transitions set it on both views.
	/// </summary>
	private bool rotationStarted;

	public EnableCallbackDelegate enableCallback;

	public UIViewController controller;

	public UIView superview;

	public UIColor backgroundColor;

	public ListHelper<UIView> subviews = new ListHelper<UIView>();

	public bool userInteractionEnabled = true;

	public bool autoresizesSubviews = true;

	public UIViewContentMode contentMode;

	public UIPanel unityPanel;

	public UIWidget unityWidget;

	public bool dirtyWidgetDepth;

	public UIView()
	{
	}

	public UIView(UIWidget w)
	{
		unityWidget = w;
	}

	public UIView(UIPanel p)
	{
		unityPanel = p;
	}

	/// <summary>
	/// Shared by every view; the animateWith… methods append to it and ExecuteAnimations drains it.
	/// </summary>
	protected static ListHelper<UIAnimationContext> animationContexts = new ListHelper<UIAnimationContext>();

	/// <summary>
	/// Non-null only inside the ExecuteAnimations loop. This is how alpha writes made by a callback
	/// find their context.
	/// </summary>
	protected static UIAnimationContext currentAnimationContext = null;

	/// <summary>
	/// Keeps the size. Example: a 100x40 frame centered at (200,300) gets origin (150,280).
	/// </summary>
	public void setCenter(Vector2 c)
	{
		CGRect cGRect = frame;
		cGRect.origin.x = c.x - frame.size.width * 0.5f;
		cGRect.origin.y = c.y - frame.size.height * 0.5f;
		frame = cGRect;
	}

	/// <summary>
	/// Beyond an enabled, nonzero-alpha, active object, it requires that a UI raycast at the bounds
	/// center hits this object's own collider, so a covered view reports false.
	/// </summary>
	public virtual bool IsVisibleAndClickable()
	{
		if (!enabled || alpha == 0f)
		{
			return false;
		}
		GameObject gameObject = null;
		if (unityWidget != null)
		{
			gameObject = unityWidget.gameObject;
		}
		else
		{
			if (!(unityPanel != null))
			{
				return false;
			}
			gameObject = unityPanel.gameObject;
		}
		if (!gameObject.activeInHierarchy)
		{
			return false;
		}
		RaycastHit hitInfo = default(RaycastHit);
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(gameObject.transform);
		// The point is moved 5 units along Vector3.back before projecting to screen space. A view
		// without a collider can never match hitInfo.collider here.
		if (UICamera.Raycast(UICamera.FindCameraForLayer(gameObject.layer).camera.WorldToScreenPoint(bounds.center + Vector3.back * 5f), out hitInfo) && hitInfo.collider == gameObject.collider)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes contexts bound to this view or any descendant. Contexts whose view is still null (no
	/// alpha write yet) are not matched.
	/// </summary>
	public void RemoveAnimations()
	{
		animationContexts.RemoveAll((UIAnimationContext context) => ContainsViewRecursive(context.view));
	}

	public static void RemoveAnimation(UIAnimationContext context)
	{
		animationContexts.Remove(context);
	}

	public bool ContainsViewRecursive(UIView toCheck)
	{
		if (this == toCheck)
		{
			return true;
		}
		foreach (UIView subview in subviews)
		{
			if (subview.ContainsViewRecursive(toCheck))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Iterates a copy so callbacks may queue new contexts without breaking the loop. Removal runs
	/// afterwards on the live list.
	/// </summary>
	public static void ExecuteAnimations(float timeStep)
	{
		UIAnimationContext[] array = animationContexts.ToArray();
		foreach (UIAnimationContext uIAnimationContext in array)
		{
			currentAnimationContext = uIAnimationContext;
			// A pass that counts down delay does not advance progress. Example: delay 0.05 with
			// step 0.1 clamps to 0, and progress starts moving on the next pass.
			if (uIAnimationContext.delay > 0f)
			{
				uIAnimationContext.delay -= timeStep;
				if (uIAnimationContext.delay < 0f)
				{
					uIAnimationContext.delay = 0f;
				}
				continue;
			}
			// Example: duration 0.5 and step 0.1 add 0.2 per pass, so progress reaches 1 after
			// five passes.
			uIAnimationContext.animationProgress += (uIAnimationContext.backwards ? ((0f - timeStep) / uIAnimationContext.duration) : (timeStep / uIAnimationContext.duration));
			uIAnimationContext.animationProgress = Mathf.Clamp(uIAnimationContext.animationProgress, 0f, 1f);
			// Called after progress is updated, so alpha writes inside the callback blend with the
			// new value.
			uIAnimationContext.animation();
			if (uIAnimationContext.animationProgress >= 1f && !uIAnimationContext.backwards)
			{
				// Autoreverse turns the context around instead of completing it; it then survives
				// the removal below because backwards is now true.
				if ((uIAnimationContext.options & UIViewAnimationOption.Autoreverse) == UIViewAnimationOption.Autoreverse)
				{
					uIAnimationContext.backwards = true;
					uIAnimationContext.animationProgress = 1f;
				}
				else if (uIAnimationContext.completion != null)
				{
					// The completion is cleared before it is invoked, so a later pass or a
					// reentrant call cannot fire it again.
					CompletionFunction completion = uIAnimationContext.completion;
					uIAnimationContext.completion = null;
					completion(1);
				}
			}
			else
			{
				if (!(uIAnimationContext.animationProgress <= 0f) || !uIAnimationContext.backwards)
				{
					continue;
				}
				// Repeat restarts forward from 0 once backward progress hits 0; otherwise the
				// completion fires.
				if ((uIAnimationContext.options & UIViewAnimationOption.Repeat) == UIViewAnimationOption.Repeat)
				{
					uIAnimationContext.backwards = false;
					uIAnimationContext.animationProgress = 0f;
				}
				else if (uIAnimationContext.completion != null)
				{
					CompletionFunction completion2 = uIAnimationContext.completion;
					uIAnimationContext.completion = null;
					completion2(1);
				}
			}
		}
		// Removes duplicates and contexts that have reached the end of their current direction,
		// unless they carry Repeat.
		animationContexts.RemoveAll((UIAnimationContext context) => context.duplicate || (((context.animationProgress >= 1f && !context.backwards) || (context.animationProgress <= 0f && context.backwards)) && !((context.options & UIViewAnimationOption.Repeat) == UIViewAnimationOption.Repeat)));
		currentAnimationContext = null;
	}

	public float alpha
	{
		get
		{
			// The panel is preferred over the widget; with neither, the result is 1.
			return (!(unityPanel != null)) ? ((!(unityWidget != null)) ? 1 : unityWidget.alpha) : unityPanel.alpha;
		}
		set
		{
			if (rotationStarted)
			{
				return;
			}
			float num = value;
			// Binds the running context to this view. The last view written by a callback is the
			// one RemoveAnimations will match.
			if (currentAnimationContext != null)
			{
				currentAnimationContext.view = this;
				if (animationContexts.Find((UIAnimationContext c) => c.view == this && c != currentAnimationContext && c.animation == currentAnimationContext.animation && c.startTime <= currentAnimationContext.startTime) != null)
				{
					currentAnimationContext.duplicate = true;
					return;
				}
				if (!animationHasStarted)
				{
					preAnimationAlpha = alpha;
					animationHasStarted = true;
				}
				// Linear blend. Example: preAnimationAlpha 0, value 1, progress 0.25 gives 0.25.
				num = currentAnimationContext.animationProgress * value + (1f - currentAnimationContext.animationProgress) * preAnimationAlpha;
				// Clearing the flag at the end lets the next animation capture a fresh starting
				// alpha.
				if (currentAnimationContext.animationProgress >= 1f && (currentAnimationContext.options & UIViewAnimationOption.Repeat) != UIViewAnimationOption.Repeat)
				{
					animationHasStarted = false;
				}
			}
			else
			{
				animationHasStarted = false;
			}
			if (unityPanel != null)
			{
				unityPanel.alpha = num;
			}
			if (unityWidget != null)
			{
				unityWidget.alpha = num;
				// Only the widget's GameObject is deactivated at exactly zero alpha and
				// reactivated otherwise; a panel stays active.
				unityWidget.gameObject.SetActive(num != 0f);
			}
			// Subclasses override this to mirror the final alpha onto other widgets.
			SetAdditionalWidgetsAlpha(num);
		}
	}

	public virtual void SetAdditionalWidgetsAlpha(float a)
	{
	}

	/// <summary>
	/// The frame's y grows downward while Unity's local y grows upward. Example: localPosition
	/// (10,-20) reads as origin (10,20). When both backing objects exist, the widget's values win.
	/// </summary>
	public CGRect frame
	{
		get
		{
			CGRect result = default(CGRect);
			if (unityPanel != null)
			{
				result.origin = new Vector2(unityPanel.transform.localPosition.x, 0f - unityPanel.transform.localPosition.y);
				result.size = new CGSize(unityPanel.width, unityPanel.height);
			}
			if (unityWidget != null)
			{
				result.origin = new Vector2(unityWidget.transform.localPosition.x, 0f - unityWidget.transform.localPosition.y);
				result.size = new CGSize(unityWidget.width, unityWidget.height);
			}
			return result;
		}
		set
		{
			if (unityPanel != null)
			{
				unityPanel.transform.localPosition = new Vector3(value.origin.x, 0f - value.origin.y, 0f);
				// The rect is offset by half the size so the panel region spans right and down
				// from the position.
				unityPanel.SetRect(value.size.width * 0.5f, (0f - value.size.height) * 0.5f, value.size.width, value.size.height);
			}
			if (unityWidget != null)
			{
				unityWidget.transform.localPosition = new Vector3(value.origin.x, 0f - value.origin.y, 0f);
				// Widget dimensions are truncated to ints; a width of 100.7 becomes 100.
				unityWidget.SetDimensions((int)value.size.width, (int)value.size.height);
			}
		}
	}

	public virtual int tag
	{
		get
		{
			// Stays -1 only when there is no backing object. TryParse writes 0 on a non-numeric
			// tag.
			int result = -1;
			if (unityWidget != null)
			{
				int.TryParse(unityWidget.gameObject.tag, out result);
			}
			else if (unityPanel != null)
			{
				int.TryParse(unityPanel.gameObject.tag, out result);
			}
			return result;
		}
		set
		{
			if (unityWidget != null)
			{
				unityWidget.gameObject.tag = value.ToString();
			}
			if (unityPanel != null)
			{
				unityPanel.gameObject.tag = value.ToString();
			}
		}
	}

	/// <summary>
	/// Carries translation only. The setter reads m_31 and m_32 as x and y and ignores every other
	/// matrix component.
	/// </summary>
	public Matrix3D transform
	{
		get
		{
			if (unityPanel != null)
			{
				return GlobalMembersMathsFunctions.Matrix3DMakeTranslation(unityPanel.transform.localPosition.x, 0f - unityPanel.transform.localPosition.y);
			}
			if (unityWidget != null)
			{
				return GlobalMembersMathsFunctions.Matrix3DMakeTranslation(unityWidget.transform.localPosition.x, 0f - unityWidget.transform.localPosition.y);
			}
			return GlobalMembersMathsFunctions.Matrix3DMakeIdentity();
		}
		set
		{
			if (unityPanel != null)
			{
				unityPanel.transform.localPosition = new Vector3(value.m_31, 0f - value.m_32, 0f);
			}
			if (unityWidget != null)
			{
				unityWidget.transform.localPosition = new Vector3(value.m_31, 0f - value.m_32, 0f);
			}
		}
	}

	public virtual bool enabled
	{
		get
		{
			return alpha > 0f;
		}
		set
		{
			// Enabling forces alpha to 1, which discards any partial alpha. During an animation
			// pass the write is blended like any other alpha write.
			alpha = ((!value) ? 0f : 1f);
		}
	}

	public Vector2 center => new Vector2(frame.origin.x + frame.size.width * 0.5f, frame.origin.y + frame.size.height * 0.5f);

	public void setTransform(Matrix3D m)
	{
		transform = m;
	}

	public void setBackgroundColor(UIColor col)
	{
		backgroundColor = col;
	}

	public void setEnabled(bool e)
	{
		enabled = e;
	}

	/// <summary>
	/// Comparison for sorting views by numeric tag.
	/// </summary>
	public static int compareTag(UIView a, UIView b)
	{
		return a.tag.CompareTo(b.tag);
	}

	/// <summary>
	/// Creates a bare top-left-pivot widget on the "UI" layer, named after the runtime type, only
	/// if no backing object exists yet.
	/// </summary>
	public virtual UIView initWithFrame(CGRect f)
	{
		if (unityWidget == null && unityPanel == null)
		{
			unityWidget = new GameObject().AddComponent<UIWidget>();
			unityWidget.gameObject.layer = LayerMask.NameToLayer("UI");
			unityWidget.pivot = UIWidget.Pivot.TopLeft;
			unityWidget.name = GetType().Name;
		}
		dirtyWidgetDepth = true;
		frame = f;
		return this;
	}

	public void setFrame(CGRect f)
	{
		frame = f;
	}

	public void release()
	{
		// Iterates a copy because removeGestureRecognizer removes from gestures.
		UIGestureRecognizer[] array = gestures.ToArray();
		foreach (UIGestureRecognizer recognizer in array)
		{
			removeGestureRecognizer(recognizer);
		}
		RemoveAnimations();
	}

	public void DestroyUnityObjects()
	{
		if (unityWidget != null)
		{
			// Unity defers Destroy to the end of the frame. The fields are nulled at once, so
			// later property calls take the no-backing-object paths.
			UnityEngine.Object.Destroy(unityWidget.gameObject);
			unityWidget = null;
		}
		if (unityPanel != null)
		{
			UnityEngine.Object.Destroy(unityPanel.gameObject);
			unityPanel = null;
		}
	}

	public virtual void dealloc()
	{
	}

	/// <summary>
	/// The widget's GameObject is used when both exist. The first recognizer installs the gesture
	/// behaviour and a BoxCollider; later ones reuse them.
	/// </summary>
	public void addGestureRecognizer(UIGestureRecognizer recognizer)
	{
		gestures.Add(recognizer);
		GameObject gameObject = null;
		if (unityPanel != null)
		{
			gameObject = unityPanel.gameObject;
		}
		if (unityWidget != null)
		{
			gameObject = unityWidget.gameObject;
		}
		if (gameObject != null)
		{
			if (gameObject.GetComponent<UIViewGestureBehaviour>() == null)
			{
				gameObject.AddComponent<UIViewGestureBehaviour>();
				gameObject.AddComponent<BoxCollider>();
				if (unityWidget != null)
				{
					unityWidget.autoResizeBoxCollider = true;
					// Exceptions from the collider refresh are swallowed, so the widget keeps the
					// collider even if sizing fails.
					try
					{
						NGUITools.UpdateWidgetCollider(gameObject.GetComponent<BoxCollider>(), considerInactive: true);
					}
					catch
					{
					}
				}
				else
				{
					// The collider is centered down and right by half the size, matching how the
					// frame setter lays out panels.
					gameObject.GetComponent<BoxCollider>().center = new Vector3(unityPanel.width * 0.5f, (0f - unityPanel.height) * 0.5f, 0f);
					float num = unityPanel.width;
					// A panel width of exactly 1024 is replaced by the fullscreen frame width.
					if (num == 1024f)
					{
						num = UIViewController.getFullscreenFrame().size.width;
					}
					gameObject.GetComponent<BoxCollider>().size = new Vector3(num, unityPanel.height, 0f);
				}
			}
			gameObject.GetComponent<UIViewGestureBehaviour>().addGesture(this, recognizer);
			// Objects whose name contains "Controller", or that already have UIKeyNavigation, get
			// no KeyNavColourChange.
			if (gameObject.GetComponent<UIKeyNavigation>() == null && !gameObject.name.Contains("Controller"))
			{
				gameObject.AddComponent<KeyNavColourChange>();
			}
		}
	}

	public void removeGestureRecognizer(UIGestureRecognizer recognizer)
	{
		gestures.Remove(recognizer);
		GameObject gameObject = null;
		if (unityPanel != null)
		{
			gameObject = unityPanel.gameObject;
		}
		if (unityWidget != null)
		{
			gameObject = unityWidget.gameObject;
		}
		if (gameObject != null)
		{
			gameObject.GetComponent<UIViewGestureBehaviour>().removeGesture(recognizer);
		}
	}

	public Vector2 globalOrigin()
	{
		return frame.origin;
	}

	/// <summary>
	/// Hands this view and its backing transform to UIViewController.SetReflectedFieldValues. Here
	/// the panel is preferred over the widget.
	/// </summary>
	public virtual object initWithCoder(NSCoder coder)
	{
		if (unityPanel != null)
		{
			UIViewController.SetReflectedFieldValues(this, unityPanel.transform, this);
		}
		else if (unityWidget != null)
		{
			UIViewController.SetReflectedFieldValues(this, unityWidget.transform, this);
		}
		return this;
	}

	/// <summary>
	/// Only deactivates the Unity object. The object keeps its current transform parent and is not
	/// destroyed.
	/// </summary>
	public void removeFromSuperview()
	{
		if (superview != null)
		{
			superview.subviews.remove(this);
			superview = null;
		}
		if (unityPanel != null)
		{
			unityPanel.gameObject.SetActive(false);
		}
		if (unityWidget != null)
		{
			unityWidget.gameObject.SetActive(false);
		}
	}

	public void setAlpha(float a)
	{
		alpha = a;
	}

	/// <summary>
	/// The enable callback runs once and is then cleared. Reparenting targets the superview's panel
	/// first, then its widget.
	/// </summary>
	private void enableView()
	{
		if (enableCallback != null)
		{
			enableCallback();
			enableCallback = null;
		}
		if (unityPanel != null)
		{
			unityPanel.gameObject.SetActive(true);
		}
		if (unityWidget != null)
		{
			unityWidget.gameObject.SetActive(true);
		}
		if (superview == null)
		{
			return;
		}
		if (unityPanel != null)
		{
			Vector3 localScale = unityPanel.transform.localScale;
			Vector3 localPosition = unityPanel.transform.localPosition;
			if (superview.unityPanel != null)
			{
				unityPanel.transform.parent = superview.unityPanel.transform;
			}
			else if (superview.unityWidget != null)
			{
				unityPanel.transform.parent = superview.unityWidget.transform;
			}
			// Assigning Transform.parent keeps world position by default, so the saved local scale
			// and position are restored to place the child relative to its new parent.
			unityPanel.transform.localScale = localScale;
			unityPanel.transform.localPosition = localPosition;
		}
		if (unityWidget != null)
		{
			Vector3 localScale2 = unityWidget.transform.localScale;
			Vector3 localPosition2 = unityWidget.transform.localPosition;
			if (superview.unityPanel != null)
			{
				unityWidget.transform.parent = superview.unityPanel.transform;
			}
			else if (superview.unityWidget != null)
			{
				unityWidget.transform.parent = superview.unityWidget.transform;
			}
			unityWidget.transform.localScale = localScale2;
			unityWidget.transform.localPosition = localPosition2;
		}
	}

	public void addSubview(UIView v)
	{
		// Removing first keeps the list free of duplicates and moves an existing child to the end.
		// A previous superview's list is left untouched.
		subviews.Remove(v);
		subviews.Add(v);
		v.superview = this;
		flagDepthsDirty();
		v.enableView();
	}

	public void insertSubviewbelowSubview(UIView v, UIView other)
	{
		subviews.Remove(v);
		// The index is taken after v is removed. Example: [a,b,c] with c inserted below a becomes
		// [c,a,b].
		subviews.Insert(subviews.IndexOf(other), v);
		v.superview = this;
		flagDepthsDirty();
		v.enableView();
	}

	public void insertSubviewaboveSubview(UIView v, UIView other)
	{
		subviews.Remove(v);
		// The +1 places v directly after other.
		subviews.Insert(subviews.IndexOf(other) + 1, v);
		v.superview = this;
		flagDepthsDirty();
		v.enableView();
	}

	public void insertSubviewatIndex(UIView v, int index)
	{
		subviews.Remove(v);
		subviews.Insert(index, v);
		v.superview = this;
		flagDepthsDirty();
		v.enableView();
	}

	protected void flagDepthsDirty()
	{
		GameControl.it().flagDepthsDirty();
	}

	/// <summary>
	/// Marks this view and every descendant; each visited view also raises the global flag.
	/// </summary>
	public void flagWidgetsDirty()
	{
		dirtyWidgetDepth = true;
		foreach (UIView subview in subviews)
		{
			subview.flagWidgetsDirty();
		}
		GameControl.it().flagDepthsDirty();
	}

	/// <summary>
	/// Identical to frame, including its origin.
	/// </summary>
	public CGRect bounds => frame;

	public virtual void awakeFromNib()
	{
	}

	public virtual void touchesBeganwithEvent(NSSet touches, UIEvent eventVar)
	{
	}

	public virtual void touchesMovedwithEvent(NSSet touches, UIEvent eventVar)
	{
	}

	public virtual void touchesEndedwithEvent(NSSet touches, UIEvent eventVar)
	{
	}

	public virtual void touchesCancelledwithEvent(NSSet touches, UIEvent eventVar)
	{
	}

	public virtual UIView hitTestwithEvent(Vector2 point, UIEvent eventVar)
	{
		throw new Exception();
	}

	/// <summary>
	/// Only TransitionFlipFromRight has an effect. The from-view turns 0→90° about Y during the
	/// first half of time, then the to-view turns −90→0° with a half-time delay. Example: time 1
	/// gives two 0.5s tweens, the second starting at 0.5s.
	/// </summary>
	public static void transitionFromViewtoViewdurationoptionscompletion(UIView from, UIView to, float time, UIViewAnimationOption transitionType, Action completion)
	{
		GameObject gameObject = null;
		if (from.unityPanel != null)
		{
			gameObject = from.unityPanel.gameObject;
		}
		else if (from.unityWidget != null)
		{
			gameObject = from.unityWidget.gameObject;
		}
		GameObject gameObject2 = null;
		if (to.unityPanel != null)
		{
			gameObject2 = to.unityPanel.gameObject;
		}
		else if (to.unityWidget != null)
		{
			gameObject2 = to.unityWidget.gameObject;
		}
		switch (transitionType)
		{
		default:
			return;
		case UIViewAnimationOption.None:
		case UIViewAnimationOption.TransitionNone:
		case UIViewAnimationOption.Autoreverse:
		case UIViewAnimationOption.Repeat:
		case UIViewAnimationOption.TransitionFlipFromLeft:
			return;
		case UIViewAnimationOption.TransitionFlipFromRight:
			break;
		}
		from.rotationStarted = true;
		// The to-view is briefly unlocked so alpha 1 is applied, then locked again. Both locks
		// lift when their tweens finish.
		to.rotationStarted = false;
		to.alpha = 1f;
		to.rotationStarted = true;
		TweenRotation tweenRotation = gameObject.GetComponent<TweenRotation>();
		if (tweenRotation == null)
		{
			tweenRotation = gameObject.AddComponent<TweenRotation>();
			if (from.unityWidget != null)
			{
				// On first use, the pivot moves to Top and children shift left by half the width,
				// so the view turns about its horizontal middle while the content stays in place.
				from.unityWidget.pivot = UIWidget.Pivot.Top;
				Vector3 b = Vector3.right * -0.5f * from.unityWidget.width;
				foreach (Transform item in gameObject.transform)
				{
					item.localPosition += b;
				}
			}
		}
		TweenRotation tweenRotation2 = gameObject2.GetComponent<TweenRotation>();
		if (tweenRotation2 == null)
		{
			tweenRotation2 = gameObject2.AddComponent<TweenRotation>();
			if (to.unityWidget != null)
			{
				to.unityWidget.pivot = UIWidget.Pivot.Top;
				Vector3 b2 = Vector3.right * -0.5f * to.unityWidget.width;
				foreach (Transform item2 in gameObject2.transform)
				{
					item2.localPosition += b2;
				}
			}
		}
		tweenRotation.SetOnFinished(delegate
		{
			from.rotationStarted = false;
		});
		tweenRotation2.SetOnFinished(delegate
		{
			to.rotationStarted = false;
			// The completion fires only when the second tween finishes.
			completion?.Invoke();
		});
		tweenRotation.from = new Vector3(0f, 0f, 0f);
		tweenRotation.to = new Vector3(0f, 90f, 0f);
		tweenRotation.duration = time * 0.5f;
		tweenRotation.ResetToBeginning();
		tweenRotation.delay = 0f;
		tweenRotation.PlayForward();
		tweenRotation2.from = new Vector3(0f, -90f, 0f);
		tweenRotation2.to = new Vector3(0f, 0f, 0f);
		tweenRotation2.duration = time * 0.5f;
		tweenRotation2.ResetToBeginning();
		tweenRotation2.delay = time * 0.5f;
		tweenRotation2.PlayForward();
	}

	/// <summary>
	/// Uses only the view: it sets alpha to 1 and resets the widget's rotation, undoing a flip. A
	/// widget must back the view.
	/// </summary>
	public static void transitionWithViewdurationoptionsanimationscompletion(UIView view, float time, UIViewAnimationOption options, AnimationFunction animations, CompletionFunction completion)
	{
		view.alpha = 1f;
		view.unityWidget.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// The context starts at progress 0 with no delay or options. It is returned so a caller can
	/// pass it to RemoveAnimation.
	/// </summary>
	public static UIAnimationContext animateWithDurationanimations(float seconds, AnimationFunction callback)
	{
		UIAnimationContext uIAnimationContext = new UIAnimationContext();
		uIAnimationContext.duration = seconds;
		uIAnimationContext.animation = callback;
		uIAnimationContext.completion = null;
		uIAnimationContext.startTime = Time.timeSinceLevelLoad;
		animationContexts.Add(uIAnimationContext);
		return uIAnimationContext;
	}

	public static UIAnimationContext animateWithDurationanimationscompletion(float duration, AnimationFunction animations, CompletionFunction completion)
	{
		UIAnimationContext uIAnimationContext = new UIAnimationContext();
		uIAnimationContext.duration = duration;
		uIAnimationContext.animation = animations;
		uIAnimationContext.completion = completion;
		uIAnimationContext.startTime = Time.timeSinceLevelLoad;
		animationContexts.Add(uIAnimationContext);
		return uIAnimationContext;
	}

	public static UIAnimationContext animateWithDurationdelayoptionsanimationscompletion(float duration, float delay, UIViewAnimationOption options, AnimationFunction animations, CompletionFunction completion)
	{
		UIAnimationContext uIAnimationContext = new UIAnimationContext();
		uIAnimationContext.delay = delay;
		uIAnimationContext.duration = duration;
		uIAnimationContext.animation = animations;
		uIAnimationContext.completion = completion;
		uIAnimationContext.options = options;
		uIAnimationContext.startTime = Time.timeSinceLevelLoad;
		animationContexts.Add(uIAnimationContext);
		return uIAnimationContext;
	}

	public bool pointInsidewithEvent(Vector2 point, UIEvent eventVar)
	{
		throw new Exception();
	}

	/// <summary>
	/// Subclasses override this; the base view always answers true.
	/// </summary>
	public virtual bool RequiresPanelOnLoad()
	{
		return true;
	}
}

/*
 * Lets a plain view stand in front of an ELROREL.UIScrollView and act as part of it. initWithFrame
 * gives the widget a BoxCollider, a UIDragScrollView and a UIScrollContainerAttachment. Assigning
 * scrollView then points both components at the scroll view, so drags and clicks reach it. Hit
 * tests inside the frame return the scroll view, and each touch callback is forwarded to it.
 */
using UnityEngine;



public class UIScrollContainer : UIView
{
	public bool clipsToBounds;

	private ELROREL.UIScrollView mScrollView;
	
	public ELROREL.UIScrollView scrollView
	{
		get
		{
			return mScrollView;
		}
		// Must run after initWithFrame has added both components, and value must not be null.
		set
		{
			mScrollView = value;
			unityWidget.GetComponent<UIDragScrollView>().scrollView = mScrollView.unityScrollView;
			unityWidget.GetComponent<UIScrollContainerAttachment>().scrollView = mScrollView;
		}
	}

	public override UIView initWithFrame(CGRect frame)
	{
		base.initWithFrame( frame );
		if ( this != null )
		{
			mScrollView = null;

			unityWidget.gameObject.AddComponent<BoxCollider>();
			unityWidget.gameObject.AddComponent<UIDragScrollView>();
			unityWidget.autoResizeBoxCollider = false;
			unityWidget.ResizeCollider();
			
			Vector3 colSize = unityWidget.gameObject.GetComponent<BoxCollider>().size;
			// A collider width of exactly 1024 is doubled to 2048; any other width is kept as it
			// is.
			if( colSize.x == 1024.0f ){
				colSize.x *= 2.0f;
				unityWidget.gameObject.GetComponent<BoxCollider>().size = colSize;
			}

			unityWidget.gameObject.AddComponent<UIScrollContainerAttachment>();
		}
		return this;
	}

	public override UIView hitTestwithEvent(Vector2 point,UIEvent eventVar)
	{
		if( scrollView != null && pointInsidewithEvent(point, eventVar) ) {
			return scrollView;
		}
		return null;
	}

	public override void touchesBeganwithEvent(NSSet touches,UIEvent eventVar)
	{
		// Needs scrollView to be set first; the same holds for the other touch callbacks below.
		scrollView.touchesBeganwithEvent(touches, eventVar);
	}

	public override void touchesMovedwithEvent(NSSet touches,UIEvent eventVar)
	{
		scrollView.touchesMovedwithEvent(touches, eventVar);
	}
			
	public override void touchesEndedwithEvent(NSSet touches,UIEvent eventVar)
	{
		scrollView.touchesEndedwithEvent(touches, eventVar);
	}
			
	public override void touchesCancelledwithEvent(NSSet touches,UIEvent eventVar)
	{
		scrollView.touchesCancelledwithEvent(touches, eventVar);
	}
}

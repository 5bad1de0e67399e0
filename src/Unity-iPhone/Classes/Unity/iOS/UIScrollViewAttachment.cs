/*
 * Polls a drag-end flag each frame; when it is set, it calls the scroll view delegate's
 * scrollViewDidEndDecelerating if a delegate exists, then clears the flag.
 */
using UnityEngine;

// Unity components cannot receive script parameters
public class UIScrollViewAttachment : MonoBehaviour
{
	public bool scrollEndFlagged = false;
	public ELROREL.UIScrollView scrollView;

	void Update ()
	{
		if (scrollEndFlagged)
		{
			if (scrollView.delegateVar != null)
				scrollView.delegateVar.scrollViewDidEndDecelerating(scrollView);
			
			scrollEndFlagged = false;
		}
	}
}

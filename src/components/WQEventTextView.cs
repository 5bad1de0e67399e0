/*
 * Stacks up to three text views vertically inside a scroll view and sets the content height to fit
 * them.
 */
using System;

using UnityEngine;



using ELROREL;

public class WQEventTextView : ELROREL.UIScrollView
{
	public UITextView m_body;
	public UITextView m_body2;
	public UITextView m_body3;
	
	/// <summary>
	/// m_body is sized to its measured text plus 30 but keeps its origin. A non-empty m_body2 or
	/// m_body3 follows with a 2-pixel gap, and an empty one is hidden through alpha. Example: body
	/// text 100 high gives height 130 and a running total of 132. An m_body2 with content height 50
	/// goes to y 134, making 184. An empty m_body3 is hidden, and the final gap gives content
	/// height 186.
	/// </summary>
	public virtual void alignViewItems()
	{
		float bufferSize = 2.0f;

		ELROREL.UIFont bodyfont = m_body.font;
		String bodyText = m_body.text;
		CGSize bodyTextSize = bodyfont.sizeConstrainedToSize(bodyText, CGSize.Make( m_body.frame.size.width, float.MaxValue ) );

		CGRect bodyFrame = m_body.frame;
		bodyFrame.size.height = bodyTextSize.height + 30.0f;
		m_body.frame = bodyFrame;

		bufferSize += m_body.frame.size.height;

		if( m_body2.text == null || m_body2.text.Equals(string.Empty)) {
			m_body2.alpha = 0;
		} else {
			bufferSize += 2.0f;

			CGRect bodyFrame2 = m_body2.frame;
			bodyFrame2.size.height = m_body2.contentSize.height;
			m_body2.frame = bodyFrame2;
			m_body2.frame = CGRect.Make(m_body2.frame.origin.x, bufferSize, m_body2.frame.size.width, m_body2.frame.size.height);
			bufferSize += m_body2.frame.size.height;
			m_body2.alpha = 1;
		}
	
		if( m_body3.text == null || m_body3.text.Equals(string.Empty)) {
			m_body3.alpha = 0;
		} else {
			bufferSize += 2.0f;
			
			CGRect bodyFrame3 = m_body3.frame;
			bodyFrame3.size.height = m_body3.contentSize.height;
			m_body3.frame = bodyFrame3;
			m_body3.frame = CGRect.Make(m_body3.frame.origin.x, bufferSize, m_body3.frame.size.width, m_body3.frame.size.height);
			bufferSize += m_body3.frame.size.height;
			m_body3.alpha = 1;
		}
		
		bufferSize += 2.0f;
		contentSize = CGSize.Make(0.0f, bufferSize);
	}
	
	
	void dealloc()
	{
		m_body.release();
		base.dealloc();
	}
	
	public override void awakeFromNib()
	{
		base.awakeFromNib();
	}
}

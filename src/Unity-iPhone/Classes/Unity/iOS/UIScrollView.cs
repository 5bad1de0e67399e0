/*
 * Wraps an NGUI soft-clipped panel and scroll view so callers read and set a content offset with y
 * pointing up. Setting the offset inside an active animation context blends between the start
 * captured on the first animated set and the target, by animation progress. initWithFrame builds
 * the panel, the scroll view and a UIScrollViewAttachment. The attachment turns the drag-finished
 * flag into a scrollViewDidEndDecelerating call on the next Update.
 */
using UnityEngine;

namespace ELROREL
{
    public class UIScrollView : UIView
    {
		public CGSize contentSize
			;

		/// <summary>
		/// A relative move captured on the first animated set, used as the blend's start point.
		/// </summary>
		private Vector2 preAnimationOffset
			;
		
		public UIScrollViewDelegate delegateVar
			;
		
		public bool pagingEnabled
			;
		
		public bool clipsToBounds
			;

		public bool showsHorizontalScrollIndicator
			;

		public global::UIScrollView unityScrollView;


        public Vector2 contentOffset
        {
            get
            {
				// We flip the y coordinate because Unity GUI is y-down
                var coordinate = unityPanel.clipOffset;
                coordinate.y = -coordinate.y;
                return coordinate;
            }
            set
            {
                // Looks up the scroll view lazily when this wrapper was not built through
                // initWithFrame.
                if (unityScrollView == null)
                    unityScrollView = unityPanel.GetComponent<global::UIScrollView>();

                // This is a delta, not a position: a current value of (0,10) and a target of
                // (0,50) give (0,40), and x is then negated for MoveRelative.
                var absoluteCoordinate = value - contentOffset;
				// Flip the x coordinate
                absoluteCoordinate.x = -absoluteCoordinate.x;

                if (UIView.currentAnimationContext != null)
                {
                    UIView.currentAnimationContext.view = this;

                    // If another context animates this same view with the same animation, the
                    // later-started one is marked duplicate and this set does nothing.
                    var otherContext =
                        UIView.animationContexts.Find((UIView.UIAnimationContext c) =>
                            c.view == this &&
                            c != UIView.currentAnimationContext &&
                            c.animation == UIView.currentAnimationContext.animation);
                    if (otherContext != null)
                    {
                        if (UIView.currentAnimationContext.startTime > otherContext.startTime)
                            otherContext.duplicate = true;
                        else
                            UIView.currentAnimationContext.duplicate = true;
                        return;
                    }

                    if (!animationHasStarted)
                    {
                        preAnimationOffset = absoluteCoordinate; 
                        animationHasStarted = true;
                    }
                    // A linear blend: with progress 0.25, a delta of (0,40) and a start of (0,0),
                    // the result is (0,10).
                    absoluteCoordinate = (UIView.currentAnimationContext.animationProgress * absoluteCoordinate)
                        + ((1f - UIView.currentAnimationContext.animationProgress) * preAnimationOffset);

                    // When a non-repeating animation reaches full progress, the flag is cleared so
                    // the next animation captures a fresh start.
                    if (UIView.currentAnimationContext.animationProgress >= 1f && (UIView.currentAnimationContext.options & UIViewAnimationOption.Repeat) != UIViewAnimationOption.Repeat)
                        animationHasStarted = false;
                }
                else
                    animationHasStarted = false;

                unityScrollView.MoveRelative(absoluteCoordinate);
            }
        }

        public void setContentOffset (Vector2 o)
        {
            contentOffset = o;
        }

        public void onClick()
        {
            // Only pass through if clicks are not on controller
            if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
                delegateVar.scrollViewClicked();
        }

        /// <summary>
        /// Only sets a flag, which relies on the UIScrollViewAttachment that initWithFrame adds to
        /// the same object.
        /// </summary>
        private void onDragFinished()
        {
            unityScrollView.GetComponent<UIScrollViewAttachment>().scrollEndFlagged = true;
        }

        /// <summary>
        /// Creates the panel, scroll view and attachment on a new object, all before passing the
        /// frame to base.initWithFrame.
        /// </summary>
        public override UIView initWithFrame(CGRect f)
        {
            unityPanel = new GameObject().AddComponent<UIPanel>();
			unityPanel.gameObject.layer = LayerMask.NameToLayer("UI");
            unityPanel.clipping = UIDrawCall.Clipping.SoftClip;
            unityPanel.name = GetType().Name;
            unityPanel.gameObject.layer = LayerMask.NameToLayer("UI");

			unityScrollView = unityPanel.gameObject.AddComponent<global::UIScrollView>();
			unityScrollView.onDragFinished = onDragFinished;
            unityScrollView.iOSDragEmulation = false;
            unityScrollView.dragEffect = global::UIScrollView.DragEffect.Momentum;

            var attachment = unityScrollView.gameObject.AddComponent<UIScrollViewAttachment>();
            attachment.scrollView = this;

            base.initWithFrame(f);
            return this;
        }
    }
}

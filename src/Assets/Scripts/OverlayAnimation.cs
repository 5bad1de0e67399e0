/// <summary>
/// How an overlay appears: not animated, faded, or slid from one edge.
/// </summary>
public enum OverlayAnimation
{
	eOverlayAnimationNone = 0,
	eOverlayAnimationFade,
	eOverlayAnimationSlideFromBottom,
	eOverlayAnimationSlideFromLeft,
	eOverlayAnimationSlideFromRight,
	eOverlayAnimationSlideFromTop
}

/// <summary>
/// Told when a scroll view is clicked and when a scroll view stops decelerating.
/// </summary>
public interface UIScrollViewDelegate
{
	void scrollViewClicked();
	void scrollViewDidEndDecelerating(ELROREL.UIScrollView scrollView);
}

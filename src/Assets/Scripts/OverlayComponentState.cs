/// <summary>
/// Overlay component states from ready to show, through transitions, to hidden.
/// </summary>
public enum OverlayComponentState
{
	eOverlayComponentReadyToShow = 0,
	eOverlayComponentTransitionToShow,
	eOverlayComponentShowing,
	eOverlayComponentTransitionToHide,
	eOverlayComponentReadyToHide,
	eOverlayComponentHidden
}

using ELROREL;

// the frame round the board that tells the controller player the board has the input focus
public class OverlayDungeonFocus : OverlayComponent {

	public OverlayDungeonFocus() {
	}

	public override bool IsModal ()
	{
		return false;
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
		if (base.initWithViewofType(view, theType) != null) {
			name = "OverlayDungeonFocus";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.25f;
			hideAnimationDuration = 0.25f;
		}

		return this;
	}

	public override void gameUpdate(float timeStep) {
		if (DungeonCrawler.Active) {
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayDungeonFocus);
		}
	}
}

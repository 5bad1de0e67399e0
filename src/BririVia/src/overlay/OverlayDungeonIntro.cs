/*
 * The title card is a non-modal overlay that fades in and out over half a second each; it has no
 * update logic of its own.
 */
using ELROREL;

// the title card shown as a dungeon begins
public class OverlayDungeonIntro : OverlayComponent {

	public OverlayDungeonIntro() {
	}

	public override bool IsModal ()
	{
		return false;
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
		if (base.initWithViewofType(view, theType) != null) {
			name = "OverlayDungeonIntro";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.5f;
			hideAnimationDuration = 0.5f;
		}

		return this;
	}
}

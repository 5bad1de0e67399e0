/*
 * The enemy-turn banner is a non-modal overlay with 0.25-second fades; DungeonStateEnemyTurn asks
 * for it to be shown every frame.
 */
using ELROREL;

// the banner shown while the enemies take their turn
public class OverlayEnemyTurn : OverlayComponent {

	public OverlayEnemyTurn() {
	}

	public override bool IsModal ()
	{
		return false;
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
		if (base.initWithViewofType(view, theType) != null) {
			name = "OverlayEnemyTurn";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.25f;
			hideAnimationDuration = 0.25f;
		}

		return this;
	}
}

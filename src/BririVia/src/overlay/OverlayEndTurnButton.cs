/*
 * A non-modal overlay that holds the end turn button. Each update it enables the button only while
 * both the dungeon and the choreographer are idle. A press reaches the player-turn state only when
 * that state is the current one.
 */
using ELROREL;

public class OverlayEndTurnButton : OverlayComponent {
	private ELROREL.UIButton m_endTurnButton;

	public OverlayEndTurnButton() {
	}

	public override bool IsModal ()
	{
		return false;
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
		if (base.initWithViewofType(view, theType) != null) {
			name = "OverlayEndTurnButton";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.25f;
			hideAnimationDuration = 0.25f;
		}

		return this;
	}

	// the player's turn ends when the dungeon has nothing left to play out
	public virtual void onEndTurnPressed() {
		if (!Dungeon.isActive()) {
			return;
		}
		DungeonState state = Dungeon.it().getState();
		// The name check comes before the cast below, so the cast can only be reached when the
		// current state is a DungeonStatePlayerTurn.
		if (state == null || state.getNameDungeonState() != DungeonStatePlayerTurn.getNameStatic()) {
			return;
		}
		((DungeonStatePlayerTurn)state).endTurn();
	}

	public override void gameUpdate(float timeStep) {
		if (m_endTurnButton != null && Dungeon.isActive()) {
			// This is the same idle test that DungeonStatePlayerTurn.endTurn applies, so the
			// button is disabled exactly when a press would be ignored.
			m_endTurnButton.enabled = Dungeon.it().isIdle() && Choreographer.it().isIdle();
		}
	}
}

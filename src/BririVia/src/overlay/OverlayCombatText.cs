/*
 * A non-modal overlay that fades in quickly (0.1 s) and out more slowly (0.25 s). Each game update
 * it copies the last active combat text into its label and asks the overlay manager to show it. It
 * does nothing while no combat text manager exists or no texts are active.
 */
using ELROREL;

// shows the newest of the combat texts while any are rising
public class OverlayCombatText : OverlayComponent {
	private ELROREL.UILabel m_combatText;

	public OverlayCombatText() {
	}

	public override bool IsModal ()
	{
		return false;
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType) {
		if (base.initWithViewofType(view, theType) != null) {
			name = "OverlayCombatText";
			showAnimation = OverlayAnimation.eOverlayAnimationFade;
			hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			showAnimationDuration = 0.1f;
			hideAnimationDuration = 0.25f;
		}

		return this;
	}

	public override void gameUpdate(float timeStep) {
		if (CombatTextManager.it() == null) {
			return;
		}
		// The last entry in the active list supplies the label's text.
		System.Collections.Generic.List<CombatTextManager.CombatText> texts = CombatTextManager.it().getActiveTexts();
		if (texts.Count == 0) {
			return;
		}
		if (m_combatText != null) {
			m_combatText.text = texts[texts.Count - 1].m_text;
		}
		// The overlay is asked to show again on every frame that has text, so it stays visible
		// only while texts remain.
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCombatText);
	}
}

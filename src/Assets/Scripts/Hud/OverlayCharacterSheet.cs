/// <summary>
/// Shows one unit's stats in a centred, fading sheet while dungeon focus is disabled, and gives
/// focus back when dismissed. displayWithUnit fills the view and sets m_display. gameUpdate then
/// requests this component from OverlayManager every frame until onFinishPressed clears m_display
/// and re-enables DungeonFocus; the dismiss button, Escape or joystick button 1 reaches
/// onFinishPressed. initWithViewofType must run first so the outlet collection and the dismiss
/// button's colour target exist.
/// </summary>
public class OverlayCharacterSheet : OverlayComponent
{
	private CharacterSheetView m_characterSheetView;
	private ELROREL.UIButton m_dismissButton;

	private bool m_display;

	public OverlayCharacterSheet()
	{
	}

	public virtual void displayWithUnit(Unit unit)
	{
		m_characterSheetView.showUnitStats(unit);
		m_display = true;
		DungeonFocus.Enable(false);
	}

	public virtual void onFinishPressed()
	{
		m_display = false;
		DungeonFocus.Enable(true);
	}

	//@Override
	public override void dealloc()
	{
		m_characterSheetView.release();
		base.dealloc();
	}

	//@Override
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		// This will traverse the view and populate outletCollection
		m_characterSheetView.setupOutletCollection();

		this.name = "Character Sheet";
		this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
		this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		this.showAnimationDuration = 0.35f;
		this.hideAnimationDuration = 0.35f;
		// Centres both ways: a 1024x768 core with a 600x400 view gives an offset of (212, 184).
		targetTransform = new UnityEngine.Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2, (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);

		m_dismissButton.unityButton.GetComponent<KeyNavColourChange>().changeableObject = this.view.unityPanel.transform.FindChild("view/image").gameObject;
		m_display = false;
		return this;
	}

	//@Override
	public override void gameUpdate(float timeStep)
	{
		// Until displayWithUnit sets the flag, nothing happens here, not even key handling.
		if (!m_display)
		{
			return;
		}

		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1))
		{
			onFinishPressed();
			return;
		}

		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterSheet);
	}

	public bool isDisplaying()
	{
		return m_display;
	}
}

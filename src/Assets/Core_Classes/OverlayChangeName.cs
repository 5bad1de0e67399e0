/// <summary>
/// Runs a rename dialog for a single unit. setupForUnit loads the unit's current name into the text
/// field and starts display. gameUpdate keeps asking for the component to be shown while that is in
/// progress. OK writes the name back and notifies changeNameDelegate; Cancel just ends display.
/// </summary>
public class OverlayChangeName : OverlayComponent
{
	private UITextField m_nameField;
	
	private Unit m_unit;
	
	private bool m_displaying;
	
	/// <summary>
	/// Called when OK succeeds. init and hide both set it to null, so callers must assign it after
	/// those and before OK is pressed.
	/// </summary>
	public OverlayChangeNameDelegate changeNameDelegate;

	public OverlayChangeName()
	{
	}

	/// <summary>
	/// A null unit is stored but display is not started, so the dialog stays hidden.
	/// </summary>
	public virtual void setupForUnit(Unit unit)
	{
		m_unit = unit;
		
		if (unit == null)
		{
			return;
		}

		m_nameField.setText(unit.getName());

		m_displaying = true;
	}

	public virtual void onCancelPressed()
	{
		m_unit = null;
		
		m_displaying = false;
	}

	public virtual void onOKPressed()
	{
		// An empty name is ignored and the dialog stays open.
		if (m_nameField.text.Length < 1)
		{
			return;
		}
		
		if (m_unit != null)
		{
			m_unit.setName(m_nameField.text);
		}

		m_displaying = false;
		
		// Called even when the unit is null, so the delegate must be set whenever OK can be
		// pressed.
		changeNameDelegate.onChangeNameFinished();
	}

	public override void dealloc()
	{
		m_nameField.release();

		base.dealloc();
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Change Name";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.25f;
		
		hideAnimationDuration = 0.25f;

		OverlayChangeName overlay = this;
		CGRect coreBounds = m_coreView.bounds;
		float coreWidth = coreBounds.size.width;
		CGRect viewBounds = this.view.bounds;
		float offsetX = (coreWidth - viewBounds.size.width) / 2f;
		CGRect coreBoundsVertical = m_coreView.bounds;
		float coreHeight = coreBoundsVertical.size.height;
		CGRect viewBoundsVertical = this.view.bounds;
		overlay.targetTransform = new UnityEngine.Vector2(offsetX, (coreHeight - viewBoundsVertical.size.height) / 2f);

		m_displaying = false;
		
		m_unit = null;
		
		changeNameDelegate = null;

		return this;
	}

	public override void show()
	{
		base.show();
	}

	public override void hide()
	{
		base.hide();
		
		changeNameDelegate = null;
	}

	/// <summary>
	/// Re-requests the component every frame while m_displaying is true; Cancel or OK clears the
	/// flag.
	/// </summary>
	public override void gameUpdate(float timeStep)
	{
		if (!m_displaying)
		{
			return;
		}
		
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayChangeName);
	}
}

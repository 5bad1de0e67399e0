/*
 * Shows a notice that a unit has learned an ability. It reads the ability's name and icon from the
 * Abilities table, and its description from the Talents table through the ability's talent_id. The
 * component is asked for on every frame until OK is pressed.
 */
using ELROREL;

public class OverlayGainAbility : OverlayComponent
{
	private ELROREL.UILabel m_header;
	
	private WQImageView m_abilityImage;
	
	private ELROREL.UILabel m_abilityName;
	
	private UITextView m_abilityDescription;
	
	private bool m_displaying;

	public OverlayGainAbility()
	{
	}

	/// <summary>
	/// Null units are ignored, so display is not started.
	/// </summary>
	public virtual void displayWithAbilityforUnit(int abilityID, Unit unit)
	{
		if (unit == null)
		{
			return;
		}
		
		m_header.text = NSString.stringWithFormat("% has learned a new ability!", unit.getName());

		int talentID = 0;
		
		// Only row 0 of the result is read, so the ID is expected to match one row.
		string abilityQuery = NSString.stringWithFormat("SELECT * FROM Abilities WHERE id=%i", abilityID);
		
		SQLResult abilityResult = new SQLResult(Database.it().queryDatabase(abilityQuery));
		
		int iconID = abilityResult.intForColumn(0, "icon_id");
		
		talentID = abilityResult.intForColumn(0, "talent_id");
		
		m_abilityName.text = Localisation.GetLocalisedString(abilityResult.stringForColumn(0, "display_name"));
		
		m_abilityImage.setImageID(iconID);

		// A talent_id of 0 or below skips the second query and shows a fixed placeholder
		// description.
		bool hasTalent = talentID > 0;
		
		if (hasTalent)
		{
			string talentQuery = NSString.stringWithFormat("SELECT description, rp_description FROM Talents WHERE id=%i", talentID);
			
			SQLResult talentResult = new SQLResult(Database.it().queryDatabase(talentQuery));
			
			m_abilityDescription.text = Localisation.GetLocalisedString(talentResult.stringForColumn(0, "description"));
		}
		else
		{
			m_abilityDescription.text = "This talent is not yet implemented!";
		}

		m_displaying = true;
	}

	public virtual void onOKPressed(object sender)
	{
		m_displaying = false;
	}

	public override void dealloc()
	{
		m_abilityDescription.release();
		m_abilityImage.release();
		m_abilityName.release();
		m_header.release();
		base.dealloc();
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Gain Ability";
		
		showAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		
		showAnimationDuration = 0.25f;
		
		hideAnimationDuration = 0.25f;

		OverlayGainAbility overlay = this;
		CGRect coreBounds = m_coreView.bounds;
		float coreWidth = coreBounds.size.width;
		CGRect viewBounds = this.view.bounds;
		float offsetX = (coreWidth - viewBounds.size.width) / 2f;
		CGRect coreBoundsVertical = m_coreView.bounds;
		float coreHeight = coreBoundsVertical.size.height;
		CGRect viewBoundsVertical = this.view.bounds;
		overlay.targetTransform = new UnityEngine.Vector2(offsetX, (coreHeight - viewBoundsVertical.size.height) / 2f);
		
		m_displaying = false;

		return this;
	}

	/// <summary>
	/// While m_displaying is true the component is re-requested every frame; onOKPressed clears the
	/// flag to let it go.
	/// </summary>
	public override void gameUpdate(float timeStep)
	{
		base.gameUpdate(timeStep);
		
		if (m_displaying)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayGainAbility);
		}
	}
}

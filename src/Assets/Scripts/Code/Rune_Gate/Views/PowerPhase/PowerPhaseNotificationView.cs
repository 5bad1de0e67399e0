/*
 * Shows a timed notification during the power phase for one of three things: a unit's berserk
 * talent, a unit's magic power store, or the start of the warriors' turn. Each show method sets
 * the icon, the labels and the button tint, then marks the view as showing, records the unit (null
 * for start of turn) and zeroes the timer. The caller's update calls add up elapsed time and
 * switch the view to hidden once the total passes 4.5. A tap ends the display early and, for a
 * unit notification, passes the unit to the overlay. initWithCoder leaves the overlay null, so
 * setOverlayPowerPhase must run before a unit notification is tapped.
 */
using System;

public class PowerPhaseNotificationView : UIView
{
	private WQImageView m_icon;
	private ELROREL.UIButton m_button;
	private ELROREL.UILabel m_talentLabel;
	private ELROREL.UILabel m_powerLabel;
	private OverlayPowerPhase m_overlayPowerPhase;
	/// <summary>
	/// Unit that a tap reports to the overlay; null means a tap only hides the notification.
	/// </summary>
	private Unit m_unit;
	/// <summary>
	/// Time added up from update's deltaTime since the last show, reset or tap.
	/// </summary>
	private float m_stateTime;
	
	/// <summary>
	/// Public so the owner can read it, for example to see when update has switched to hidden.
	/// </summary>
	public PowerPhaseNotificationView.PowerPhaseNotificationViewState state;

	public PowerPhaseNotificationView()
	{
	}

	public virtual void setOverlayPowerPhase(OverlayPowerPhase overlay)
	{
		this.m_overlayPowerPhase = overlay;
		// Clears the unit and timer and makes the view fully transparent, but leaves state
		// unchanged.
		this.reset();
		return;
	}
	
	public virtual void dealloc()
	{
		this.m_icon.release();
		this.m_button.release();
		this.m_powerLabel.release();
		this.m_talentLabel.release();
		base.dealloc();
		return;
	}
	
	public virtual void reset()
	{
		this.m_unit = null;
		this.m_stateTime = 0f;
		this.alpha = 0f;
		return;
	}
	
	public virtual void showBerserk(UnitTalentBerserk berserk)
	{
		UnitMetadata metadata = berserk.getOwner().getMetadata();
		this.m_icon.setClearImageID(metadata.getCharacterIconID());
		string text = string.Empty;
		// The talent name label is filled only when the interface idiom is 0; otherwise it keeps
		// its previous text.
		if ((int)DeviceSettings.it().getInterfaceIdiom() == 0)
		{
			this.m_talentLabel.setText(berserk.getDisplayName());
		}
		switch (berserk.getState())
		{
			// Frenzy tints the button faint red. A negative hit modifier takes priority over the
			// attack count, so a unit with 3 attacks and a modifier of -1 still shows the
			// inaccurate text.
			case eBerserkState.eBerserkFrenzy:
				ELROREL.UIButton frenzyButton = this.m_button;
				float red = 1f;
				float blue = 0f;
				UIColor frenzyColor = UIColor.colorWithRedgreenbluealpha(red, blue, blue, 0.05f);
				frenzyButton.setBackgroundColor(frenzyColor);
				int attacks = berserk.getOwner().getProperty(eCharacterProperty.eAttacks);
				int hitModifier = berserk.getPropertyModifier(eCharacterProperty.eHitModifier);
				if (hitModifier < 0)
				{
					ELROREL.UILabel inaccurateLabel = this.m_powerLabel;
					string inaccurateText = Localisation.GetLocalisedString("LOC_WILDLY_INACCURATE");
					inaccurateLabel.setText(inaccurateText);
					break;
				}
				else
				{
					if (attacks <= 0)
					{
						ELROREL.UILabel noAttacksLabel = this.m_powerLabel;
						string noAttacksText = NSString.stringWithFormat("0 %", new object[] { Localisation.GetLocalisedString("LOC_ATTACKS") });
						noAttacksLabel.setText(noAttacksText);
						break;
					}
					else
					{
						ELROREL.UILabel nameLabel = this.m_powerLabel;
						string nameText = berserk.getDisplayName();
						nameLabel.setText(nameText);
						break;
					}
				}
			// Active tints the button faint green. Only a bonus above 1 uses the plural key, so a
			// bonus of 2 uses LOC_ATTACKS, while a bonus of 1, 0 or less uses LOC_ATTACK.
			case eBerserkState.eBerserkActive:
				ELROREL.UIButton activeButton = this.m_button;
				float green = 0f;
				float full = 1f;
				UIColor activeColor = UIColor.colorWithRedgreenbluealpha(green, full, green, 0.05f);
				activeButton.setBackgroundColor(activeColor);
				int bonusAttacks = berserk.getPropertyModifier(eCharacterProperty.eAttacks);
				if (bonusAttacks > 1)
				{
					ELROREL.UILabel attacksLabel = this.m_powerLabel;
					string attacksText = NSString.stringWithFormat("+%i %", new object[] { bonusAttacks, Localisation.GetLocalisedString("LOC_ATTACKS") });
					attacksLabel.setText(attacksText);
					break;
				}
				else
				{
					ELROREL.UILabel attackLabel = this.m_powerLabel;
					string attackText = NSString.stringWithFormat("+%i %", new object[] { bonusAttacks, Localisation.GetLocalisedString("LOC_ATTACK") });
					attackLabel.setText(attackText);
					break;
				}
			// Any other berserk state sets a fully transparent button and leaves the power label's
			// previous text in place.
			default:
				ELROREL.UIButton defaultButton = this.m_button;
				float red2 = 0f;
				UIColor defaultColor = UIColor.colorWithRedgreenbluealpha(red2, red2, red2, red2);
				defaultButton.setBackgroundColor(defaultColor);
				break;
		}
		// Every show path starts transparent and restarts the 4.5 timer from zero.
		this.alpha = 0.0f;
		this.state = PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNShowing;
		Unit owner = berserk.getOwner();
		this.m_unit = owner;
		this.m_stateTime = 0f;
		return;
	}
	
	public virtual void showStore(UnitTalentPowerStore store)
	{
		UnitMetadata metadata = store.getOwner().getMetadata();
		this.m_icon.setClearImageID(metadata.getCharacterIconID());
		ELROREL.UIButton button = this.m_button;
		float blue = 0f;
		float green = 0f;
		UIColor clearColor = UIColor.colorWithRedgreenbluealpha(blue, green, blue, blue);
		button.setBackgroundColor(clearColor);
		string text = String.Empty;
		if ((int)DeviceSettings.it().getInterfaceIdiom() == 0)
		{
			// The talent label is chosen from the magic type only when the interface idiom is 0;
			// any type not listed falls through to the wind magic text.
			switch (store.getMagicType())
			{
				case WQMagicType.eWQMagicTypeBlessed:
					ELROREL.UILabel blessedLabel = this.m_talentLabel;
					string blessedText = Localisation.GetLocalisedString("LOC_BLESSING_STRENGTH");
					blessedLabel.setText(blessedText);
					break;
				case WQMagicType.eWQMagicTypeDefensive:
					ELROREL.UILabel defensiveLabel = this.m_talentLabel;
					string defensiveText = Localisation.GetLocalisedString("DEFENSIVE_MAGIC");
					defensiveLabel.setText(defensiveText);
					break;
				case WQMagicType.eWQMagicTypeOffensive:
					ELROREL.UILabel offensiveLabel = this.m_talentLabel;
					string offensiveText = Localisation.GetLocalisedString("OFFENSIVE_MAGIC");
					offensiveLabel.setText(offensiveText);
					break;
				default:
					ELROREL.UILabel windLabel = this.m_talentLabel;
					string windText = Localisation.GetLocalisedString("WIND_MAGIC");
					windLabel.setText(windText);
					break;
			}
		}
		WQMagicType magicType = store.getMagicType();
		if (magicType == WQMagicType.eWQMagicTypeBlessed)
		{
			// Assumes every store with the blessed magic type is a UnitTalentBlessingStore; any
			// other type here would throw InvalidCastException.
			UnitTalentBlessingStore blessingStore = (UnitTalentBlessingStore)store;
			if (blessingStore.getBlessingStrength() == eBlessingStrength.eBlessingStrong)
			{
				ELROREL.UILabel strongLabel = this.m_powerLabel;
				string strongText = text + Localisation.GetLocalisedString("STRONG_MAGIC");
				strongLabel.setText(strongText);
			}
			else
			{
				ELROREL.UILabel weakLabel = this.m_powerLabel;
				string weakText = text + Localisation.GetLocalisedString("WEAK_MAGIC");
				weakLabel.setText(weakText);
			}
		}
		else
		{
			int windPower = store.getWindPower();
			// An empty store still shows its power count, but the button is tinted faint red; any
			// other value keeps the transparent tint set above.
			if (windPower == 0)
			{
				ELROREL.UIButton emptyButton = this.m_button;
				float red = 1f;
				float blue2 = 0f;
				UIColor emptyColor = UIColor.colorWithRedgreenbluealpha(red, blue2, blue2, 0.05f);
				emptyButton.setBackgroundColor(emptyColor);
			}
			ELROREL.UILabel powerLabel = this.m_powerLabel;
			string powerText = text + NSString.stringWithFormat("%i %", new object[] { store.getWindPower(), Localisation.GetLocalisedString("LOC_POWER") });
			powerLabel.setText(powerText);
		}
		this.alpha = 0f;
		this.state = PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNShowing;
		Unit owner = store.getOwner();
		this.m_unit = owner;
		this.m_stateTime = 0f;
		return;
	}
	
	public virtual void showStartOfTurn()
	{
		// When the idiom is 0 the two words go on separate labels. Otherwise both are joined into
		// the power label, and the talent label keeps whatever it showed before.
		if ((int)DeviceSettings.it().getInterfaceIdiom() == 0)
		{
			this.m_talentLabel.setText(Localisation.GetLocalisedString("LOC_WARRIORS"));
			this.m_powerLabel.setText(Localisation.GetLocalisedString("LOC_PHASE"));
		}
		else
		{
			ELROREL.UILabel phaseLabel = this.m_powerLabel;
			string phaseText = NSString.stringWithFormat("% %", new object[] { Localisation.GetLocalisedString("LOC_WARRIORS"), Localisation.GetLocalisedString("LOC_PHASE") });
			phaseLabel.setText(phaseText);
		}
		this.m_icon.setClearImageID(290);
		this.alpha = 0.0f;
		this.state = PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNShowing;
		// No unit is recorded, so tapping this notification hides it without calling the overlay.
		this.m_unit = null;
		this.m_stateTime = 0f;
		return;
	}

	public virtual void update(float deltaTime)
	{
		this.m_stateTime += deltaTime;
		// The comparison is strict. With a deltaTime of 0.5 the total is exactly 4.5 after nine
		// calls and the view stays showing; the tenth call reaches 5.0 and hides it.
		if (this.m_stateTime > 4.5f) {
			this.state = PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNHidden;
		}
		return;
	}
	
	public virtual void onNotificatonTapped()
	{
		// Sets the timer past the 4.5 threshold so the next update hides the view, whether or not
		// a unit is recorded.
		this.m_stateTime = 5.0f;
		if (this.m_unit == null)
		{
			return;
		}
		this.m_overlayPowerPhase.onNotificationTapped(this.m_unit);
		return;
	}
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		// A decoded view starts hidden with no overlay, no unit and a zero timer.
		this.state = PowerPhaseNotificationView.PowerPhaseNotificationViewState.ePPNHidden;
		this.m_overlayPowerPhase = null;
		this.m_unit = null;
		this.m_stateTime = 0f;
		return this;
	}
	
	// Nested Types
	
	public enum PowerPhaseNotificationViewState
	{
		ePPNHidden = 0,
		ePPNShowing = 1
	}
}

// a unit's characteristics on the character sheet: one label a characteristic, tagged with its eCharacterProperty
public class CharacterSheetView : UIView
{
	private NSArray<ELROREL.UILabel> m_propertyLabels;
	private ELROREL.UILabel m_nameLabel;
	private ELROREL.UILabel m_archetypeLabel;
	private WQImageView m_portrait;

	public CharacterSheetView()
	{
	}

	public virtual void setupOutletCollection()
	{
		// Orders the property labels by tag; showUnitStats reads each label's own tag, so the
		// values it shows don't depend on this order.
		m_propertyLabels.Sort(UIView.compareTag);
	}

	public virtual void showUnitStats(Unit unit)
	{
		if (unit == null)
		{
			return;
		}

		m_nameLabel.text = unit.getName();

		UnitMetadata meta = unit.getMetadata();
		if (meta != null)
		{
			// The stored level is shown plus one, so a level of 0 reads as 1.
			m_archetypeLabel.text = NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("LOC_LEVEL"), meta.getLevel() + 1, Localisation.GetLocalisedString(meta.getArchetype()));
			m_portrait.setImageID(meta.getCharacterIconID());
		}
		else
		{
			// Without metadata only the archetype text is blanked; the portrait keeps its previous
			// image.
			m_archetypeLabel.text = string.Empty;
		}

		foreach (ELROREL.UILabel label in m_propertyLabels)
		{
			// Only tags from 0 to eCharacterPropertyLast minus one name a property; labels with
			// other tags are left as they are.
			if (label.tag < 0 || label.tag >= (int)eCharacterProperty.eCharacterPropertyLast)
			{
				continue;
			}
			label.text = NSString.stringWithFormat("%i", unit.getProperty((eCharacterProperty)label.tag));
		}
	}
}

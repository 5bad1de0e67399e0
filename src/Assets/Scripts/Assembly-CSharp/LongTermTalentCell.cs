/// <summary>
/// Shows one of a unit's long-term talents in a table cell. setupForLongTermTalentforUnit reads the
/// talent id and remaining dungeon count from the dictionary. It looks up the talent's display name
/// and icon in the Talents table, then tints the cell by the unit's talent status type.
/// </summary>
public class LongTermTalentCell : UITableViewCell
{
	private ELROREL.UILabel		m_talentName;
	private ELROREL.UILabel		m_talentLengthLabel;
	private WQImageView		m_talentImage;
	private UIView			m_tintView;
	
	public LongTermTalentCell()
	{	
	}
	
	public virtual void setupForLongTermTalentforUnit( NSMutableDictionary dictionary, Unit unit )
	{
		// With no unit, nothing is updated, so a reused cell keeps whatever it showed before.
		if( unit == null )
		{
			return;
		}
		
		int talentId = dictionary.objectForKey( "talent_id" ).intValue();
		int dungeonsLeft = dictionary.objectForKey( "dungeons_left" ).intValue();
		
		SQLResult sqlResult = new SQLResult( Database.it().queryDatabase( NSString.stringWithFormat( "SELECT display_name,iconID FROM Talents WHERE id=%i", talentId ) ) );
		
		m_talentName.text = Localisation.GetLocalisedString( sqlResult.stringForColumnIndex( 0,0 ) );
		
		m_talentImage.setImageID( sqlResult.intForColumnIndex( 0,1 ) );
		
		m_talentLengthLabel.text = NSString.stringWithFormat( "Effect: %i %",dungeonsLeft,(dungeonsLeft == 1 ? "Dungeon" : "Dungeons") );
		
		IUnitTalent talent = unit.getTalentWithID( talentId );
		
		// If the unit lacks this talent, the name, icon and length are already set, but the tint
		// keeps its previous colour.
		if( talent == null )
		{
			return;
		}
		
		// Blue is the fallback for any status type that is neither negative nor positive, and
		// every tint shares 0.3 alpha.
		UIColor tintColor = UIColor.colorWithRedgreenbluealpha( 0.2f,0.2f,1.0f,0.3f );
		
		if( talent.getStatusEffectType() == eStatusEffectType.eStatusEffectNegative )
		{
			tintColor = UIColor.colorWithRedgreenbluealpha( 1.0f,0.2f,0.2f,0.3f );
		}
		else if( talent.getStatusEffectType() == eStatusEffectType.eStatusEffectPositive )
		{
			tintColor = UIColor.colorWithRedgreenbluealpha( 0.2f,1.0f, 0.2f,0.3f );
		}
		
		m_tintView.backgroundColor = tintColor;
	}
	
	protected override object initWithStylereuseIdentifier( UITableViewCellStyle style, string reuseIdentifier )
	{
		base.initWithStylereuseIdentifier( style,reuseIdentifier);
		
		return this;
	}
	
	public override void setSelectedanimated( int selected, int animated )
	{
		base.setSelectedanimated( selected,animated );
	}
}

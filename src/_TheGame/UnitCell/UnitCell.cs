/// <summary>
/// Table cell that shows one warrior's name, level, XP progress and portrait, with an optional
/// retire button that reports the warrior type to its delegate.
/// </summary>
public class UnitCell : UITableViewCell
{
    private UIImageView m_backing;//IBOutlet
    private WQImageView m_warriorIcon;//IBOutlet
    private ELROREL.UILabel m_warriorName;//IBOutlet
    private ELROREL.UILabel m_warriorArchetype;//IBOutlet
    private ELROREL.UILabel m_warriorXP;//IBOutlet
    private UIProgressView m_warriorXPProgress;//IBOutlet
    private ELROREL.UIButton m_retireButton;//IBOutlet

    private WQWarriorType m_warriorType;

	public UnitCellDelegate delegateVar;


    /// <summary>
    /// disable and retire act as flags where any non-zero value means true; a null unit or null
    /// metadata leaves the cell's contents as they were.
    /// </summary>
    public virtual void setupForUnitshowDisabledRetireButtonshowRetireButton(Unit unit, int disable, int retire)
    {
        if (unit == null)
            return;
        UnitMetadata meta = unit.getMetadata();
        if (meta == null)
            return;

        m_warriorName.text = unit.getName();

        // Shows the stored level plus one, followed by the archetype.
        m_warriorArchetype.text = NSString.stringWithFormat("Level %i %", meta.getLevel() + 1, meta.getArchetype());

        m_warriorXP.text = NSString.stringWithFormat("XP: %i / %i", meta.getXP(), GlobalMembersLevelHelper.getMaxXPForLevel(meta.getLevel()));
        // The bar is the XP over the XP cap for the current level; for example, 150 of 300 gives
        // 0.5.
        m_warriorXPProgress.progress = (float)meta.getXP() / GlobalMembersLevelHelper.getMaxXPForLevel(meta.getLevel());
        m_warriorIcon.setImageID(meta.getCharacterIconID());

        // Stored so that onRetireSelected can tell the delegate which warrior was chosen.
        m_warriorType = meta.getWarriorTypeID();

        // With retire set, the button is visible and active only when the level is above -1 and
        // disable is 0, and is otherwise dimmed to half opacity; without retire the button is
        // hidden and disabled.
        if (retire != 0)
        {
            m_retireButton.alpha = meta.getLevel() > -1 && disable == 0 ? 1.0f : 0.5f;
            m_retireButton.enabled = meta.getLevel() > -1 && disable == 0;
        }
        else
        {
            m_retireButton.alpha = 0.0f;
            m_retireButton.enabled = false;
        }
    }
    /// <summary>
    /// Does nothing when no delegate is set.
    /// </summary>
    public virtual void onRetireSelected()
    {
        if (delegateVar != null)
        {
            delegateVar.onRetirePressed(m_warriorType);
        }
    }
    private void dealloc()
    {
        m_backing.release();
        m_warriorIcon.release();
        m_warriorName.release();
        m_warriorArchetype.release();
        m_warriorXP.release();
        m_warriorXPProgress.release();
        m_retireButton.release();

        base.dealloc();
    }

    protected override object initWithStylereuseIdentifier(UITableViewCellStyle style, string reuseIdentifier) //INTERNAL
    {
        base.initWithStylereuseIdentifier(style, reuseIdentifier);

        if (this != null)
        {
        }
        return this;
    }


    public override void setSelectedanimated(int selected, int animated)
    {
        base.setSelectedanimated(selected, animated);

        // The backing image is highlighted while the cell is selected.
        m_backing.highlighted = !(selected == 0);
    }
}

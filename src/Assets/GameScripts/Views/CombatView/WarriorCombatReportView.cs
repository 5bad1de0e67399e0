/*
 * Builds one warrior's post-combat report panel. initWithUnit loads the nib and fills that
 * instance from the unit's combat report. Each kill and each warrior healed becomes one entry of
 * award, icon and heal amount. Heals are worth five XP per point. The summed award is added to the
 * unit's dungeon XP, and postInitialise primes the XP bar. Each showNextKill call then reveals one
 * entry, adding its icon to the scrolling strip and counting its award up on the label and bar,
 * until it returns false with none left; update must be ticked for those animations to run.
 */
using System.Collections.Generic;

public class WarriorCombatReportView : UIView
{
    private WQImageView m_portrait;
	private ELROREL.UILabel m_nameLabel;
	private ELROREL.UIScrollView m_enemiesView;
	private RGLabelCounter m_goldLabel;
	private RGProgressView m_progressView;
	private UIView m_warriorDiedView;
	public WarriorCombatReportView()
	{
		m_report = null;
		m_iconIterator = 0;
		m_goldIterator = 0;
		m_textIterator = 0;
		m_iconsAdded = 0;
		m_xp = 0;
		warriorIsDead = false;
		warriorIsMaxLevel = false;
	}

	UnitCombatReport m_report;
	int m_gold;
	int m_xp;
	int m_xpStart;
	int m_xpAfter;
	int m_xpTotal;
	/// <summary>
	/// Parallel lists filled in the same order, one slot per entry: award, icon ID and heal amount
	/// (0 for kills); showNextKill reads the same index from all three.
	/// </summary>
	List<int> m_iconList = new List<int>();
	List<int> m_goldList = new List<int>();
	List<int> m_textList = new List<int>();
	uint m_iconIterator;
	uint m_goldIterator;
	uint m_textIterator;
	/// <summary>
	/// Number of icons placed so far; used as the zero-based slot index for each icon's x offset
	/// and for the scroll amount.
	/// </summary>
	int m_iconsAdded;


	public virtual WarriorCombatReportView initWithUnit(Unit unit)
	{
		NSArray nibViews = NSBundle.mainBundle().loadNibNamedowneroptions(AssetManager.getDeviceFilename("WarriorCombatReportView", "nib"), this, null);
		WarriorCombatReportView mainView = (WarriorCombatReportView)nibViews.objectAtIndex(0);

		// This object is released and the nib-loaded instance is returned, so callers must keep
		// the returned view.
		release();
		return mainView.internalInitWithUnit(unit);
	}

	WarriorCombatReportView internalInitWithUnit(Unit unit)
	{
		// The report may be null; then no entries are built and the award stays 0.
		m_report = CombatManager.it().getCombatReportForUnit(unit);

		m_iconsAdded = 0;
		m_gold = 0;
		m_xp = 0;

		// Get the units we killed
    if(m_report != null)
    {
    UnitKillDataList killedUnits = m_report.getKillList();
    foreach (int killedUnit in killedUnits)
    {
        int unitXP = GlobalMembersDungeonHelper.getUnitXPAwarded(killedUnit);
        m_goldList.Add(unitXP);
        m_iconList.Add(GlobalMembersDungeonHelper.getUnitIconID(killedUnit));
        m_textList.Add(0);
        m_xp += unitXP;
    }
    } //m_report != null

    UnitGroup group = null;

    // Get the units we healed
    if(m_report != null)
    {
    // The group is only fetched when a report exists, which keeps the healing lookup below from
    // touching a null report.
    group = Dungeon.it().getPlayerUnitGroup();
    }
    if(group != null)
    {
        int numWarriors = group.getUnitCount();
        for(int i = 0; i < numWarriors; i++)
        {
            Unit warrior = group.getUnit(i);
            int healthHealed = m_report.getHealing(warrior);
            // Warriors with no healing get no entry.
            if(healthHealed == 0)
            {
                continue;
            }

            // Example: 12 points healed gives a 60 XP entry whose icon is labelled "+12".
            int warriorXP = healthHealed * 5;
            m_xp += warriorXP;
            m_goldList.Add(warriorXP);
            m_iconList.Add(warrior.getMetadata().getCharacterIconID());
            m_textList.Add(healthHealed);
        }
    }

    m_iconIterator = 0;
    m_goldIterator = 0;
    m_textIterator = 0;

    UnitMetadata warriorMetaData = unit.getMetadata();
    if(warriorMetaData != null)
    {
    // The whole award is added to dungeon XP here, once, before any entry is revealed.
    warriorMetaData.addDungeonXP(m_xp);
    m_portrait.setImageID(warriorMetaData.getCharacterIconID());

    m_xpStart = warriorMetaData.getXP();
    m_xpTotal = GlobalMembersLevelHelper.getMaxXPForLevel(warriorMetaData.getLevel());
    m_xpAfter = warriorMetaData.getXP() + m_xp;
    }

    m_nameLabel.setText(unit.getName());

    m_goldLabel.initialiseLabel();
    // The label starts at zero and showNextKill raises it to each running total.
    m_goldLabel.setText("0");

    m_progressView.setProgressFontSizeiPhone(13,10);
    m_progressView.setStringWhenFull(Localisation.GetLocalisedString("READY_FOR_TRAINING"));
    m_progressView.setAudioWhenFull("XP_ReceiveXP_1");

    warriorIsMaxLevel = false;
    // A level-7 unit gets a full bar with the max text, and the flag stops later progress updates
    // from moving it.
    if(unit.getLevel() == 7)
    {
     m_progressView.setStringWhenFull(Localisation.GetLocalisedString("LOC_MAX"));
     m_progressView.setToMaximum();
     warriorIsMaxLevel = true;
    }

    // Kept invisible until showWarriorDead fades it in.
    m_warriorDiedView.alpha = 0;

    warriorIsDead = false;

    return this;
	}

	public virtual void postInitialise()
	{
		if(warriorIsMaxLevel == false)
		{
			// Run after initialisation: snaps the bar to the starting XP with zero duration,
			// unless the unit is at max level.
			m_progressView.setProgresstotaloverSeconds(m_xpStart, m_xpTotal, 0);
		}
	}

	public virtual int getGold()
	{
		// Only allied units report a value; any other report, or none, gives 0.
		if(m_report != null && m_report.getUnit().getPlayerType() == ePlayerType.eAlly)
		{
			return m_gold;
		}
		return 0;
	}

	public virtual int getXP()
	{
		if(m_report != null && m_report.getUnit().getPlayerType() == ePlayerType.eAlly)
		{
			return m_xp;
		}
		return 0;
	}

	public virtual bool showNextKill()
	{
		// If we are at the end? return false
		if(m_iconIterator >= m_iconList.Count)
		{
			return false;
		}
{

    CGRect originalFrame = m_enemiesView.frame;
    // Slots that fit across the strip; example: a 300-wide view with a 60 icon-plus-gap stride
    // fits 5.
    int iconsPerRow = UnityEngine.Mathf.FloorToInt(originalFrame.size.width / (GlobalMembersWarriorCombatReportView.s_iconSize + GlobalMembersWarriorCombatReportView.s_gapSize));

    // Set how big we're going to be scrolling
    m_enemiesView.contentSize = CGSize.Make(GlobalMembersWarriorCombatReportView.s_iconSize + ((GlobalMembersWarriorCombatReportView.s_iconSize + GlobalMembersWarriorCombatReportView.s_gapSize) * m_iconsAdded), GlobalMembersWarriorCombatReportView.s_iconSize);

    // Add to gold total
    m_gold += m_goldList[(int)m_goldIterator];
    m_goldLabel.showPositiveSign = true;
    // Counts the label up to the new running total over one second.
    m_goldLabel.setIntegerValueoverSeconds((int)m_gold,1.0f);

    if(warriorIsMaxLevel == false)
    {
     // The bar advances to the starting XP plus the running total, so after the last entry it sits
     // at the start plus the full award.
     m_progressView.setProgresstotaloverSeconds(m_xpStart + m_gold, m_xpTotal, 0.25f);
    }

    // Make the creature icon
    CGRect creatureRect = CGRect.Make((GlobalMembersWarriorCombatReportView.s_iconSize - GlobalMembersWarriorCombatReportView.s_iconInsideSize) / 2.0f,
    (GlobalMembersWarriorCombatReportView.s_iconSize - GlobalMembersWarriorCombatReportView.s_iconInsideSize) / 2.0f,
    GlobalMembersWarriorCombatReportView.s_iconInsideSize,
    GlobalMembersWarriorCombatReportView.s_iconInsideSize);
    // The frame is added after the creature icon, so it draws over it; the creature rect is inset
    // to sit centred inside it.
    CGRect frameRect = CGRect.Make(0,0, GlobalMembersWarriorCombatReportView.s_iconSize, GlobalMembersWarriorCombatReportView.s_iconSize);

    WQImageView creatureIcon = (WQImageView)(new WQImageView()).initWithFrame(creatureRect);
    creatureIcon.setImageID(m_iconList[(int)m_iconIterator]);

    WQImageView frameIcon = (WQImageView)(new WQImageView()).initWithFrame(frameRect);
    frameIcon.setImageID(89);
    frameIcon.backgroundColor = UIColor.clearColor;

    m_enemiesView.addSubview(creatureIcon);
    m_enemiesView.addSubview(frameIcon);

    // Do we need to add a heal label?
    int healAmount = m_textList[(int)m_textIterator];
    RGLabelCaslon healLabel = null;
    // Only heal entries carry a positive amount, because kills store 0.
    if(healAmount > 0)
    {
     healLabel = (RGLabelCaslon)(new RGLabelCaslon()).initWithTextandFramewithFontTypeandSize(NSString.stringWithFormat("+%i",healAmount), creatureRect, RGFont.eRGFontJSLAncient, (int)GlobalMembersWarriorCombatReportView.s_healFontSize);
     healLabel.textColor = UIColor.greenColor;
     healLabel.shadowColor = UIColor.blackColor;
     healLabel.shadowOffset = CGSize.Make(1.0f, 1.0f);
     healLabel.textAlignment = NSTextAlignment.Center;
     creatureIcon.addSubview(healLabel);
     healLabel.release();
    }

    // All three iterators advance together so the lists stay aligned.
    m_goldIterator++;
    m_iconIterator++;
    m_textIterator ++;

    // Lets move it along!
    Matrix3D moveIn = creatureIcon.transform;
    // Slot offset is slot index times stride; example: the third icon (m_iconsAdded 2) sits two
    // strides along.
    moveIn.tx = (GlobalMembersWarriorCombatReportView.s_iconSize + GlobalMembersWarriorCombatReportView.s_gapSize) * m_iconsAdded;
    frameIcon.setTransform(moveIn);
    frameIcon.release();

    // The creature icon takes the same slot offset plus the inset on both axes.
    moveIn.tx += (GlobalMembersWarriorCombatReportView.s_iconSize - GlobalMembersWarriorCombatReportView.s_iconInsideSize) / 2.0f;
    moveIn.ty += (GlobalMembersWarriorCombatReportView.s_iconSize - GlobalMembersWarriorCombatReportView.s_iconInsideSize) / 2.0f;
    creatureIcon.setTransform(moveIn);
    creatureIcon.release();

    // Scroll to the next "page"
    if(m_iconsAdded >= iconsPerRow)
    {
		// Once the slot index reaches the row width, scroll so the newest icon is the last visible
		// one; example: 5 per row, the sixth icon (slot 5) scrolls by (5 - 5 + 1) = one stride.
		UIView.animateWithDurationanimations(0.25f, delegate{
			// Scroll down
			m_enemiesView.contentOffset = new UnityEngine.Vector2(((m_iconsAdded - iconsPerRow) + 1) * (GlobalMembersWarriorCombatReportView.s_iconSize + GlobalMembersWarriorCombatReportView.s_gapSize), 0);
		} );

    }
} //End method-scope

    // Incremented only after layout, so the icon just placed used the zero-based index.
    m_iconsAdded++;
		return true;
	}

	public virtual void showXP(bool immediately)
	{
	}

	public virtual void animateGoldLabelToValueoverTime(int value, float time)
	{
		m_goldLabel.setIntegerValueoverSeconds(value, time);
	}

	public virtual void showWarriorDead()
	{
		// Fades the died overlay in over 0.25 seconds.
		UIView.animateWithDurationanimations(0.25f, delegate{
			m_warriorDiedView.alpha = 1;
		});
	}

	public virtual void update(float timeStep)
	{
		// Both the counting label and the bar animate only while this is called each frame.
		m_goldLabel.updateLabel(timeStep);
		m_progressView.gameUpdate(timeStep);
	}

	void dealloc()
	{
		m_warriorDiedView.release();
		m_progressView.release();
		m_portrait.release();
		m_nameLabel.release();
		m_enemiesView.release();
		m_goldLabel.release();

		base.dealloc();
	}

	public bool warriorIsDead;
	public bool warriorIsMaxLevel;
}

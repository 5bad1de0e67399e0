/// <summary>
/// Animated XP card for one warrior. initWithUnit loads the nib and returns that instance filled
/// from the unit's metadata, starting at its current XP with a target of current plus dungeon XP.
/// beginAnimation starts a timed fill that gameUpdate advances; refresh interpolates the shown XP
/// linearly and picks the label text. The delegate is notified when the fill ends, or at once when
/// there is nothing to add, and it is called without a null check, so setDelegate must come before
/// beginAnimation.
/// </summary>
public class WarriorXPReportView : UIView
{
	private ELROREL.UILabel m_name;
	private ELROREL.UILabel m_archetype;
	private ELROREL.UILabel m_level;
	private UIProgressView m_progressBar;
	private ELROREL.UILabel m_xp;
	private WQImageView m_portrait;

	public WarriorXPReportView()
	{
		m_elapsedTime = 0;
		m_totalTime = 0;
		m_startingXP = 0;
		m_endingXP = 0;
		m_currentXP = 0;
		m_isAnimating = false;
		m_unitLevel = 0;
		delegateVar = null;
	}

	int m_unitLevel;
	int m_startingXP;
	int m_endingXP;
	int m_currentXP;
	float m_elapsedTime;
	float m_totalTime;
	bool m_isAnimating;

	public WarriorXPReportViewDelegate delegateVar;

	public void setDelegate(WarriorXPReportViewDelegate d)
	{
		delegateVar = d;
	}

	public virtual object initWithUnit(Unit unit)
	{
		NSArray nibViews = NSBundle.mainBundle().loadNibNamedowneroptions(AssetManager.getDeviceFilename("WarriorXPReportView", "nib"), this, null);
		WarriorXPReportView mainView = (WarriorXPReportView)nibViews.objectAtIndex(0);

		// This object is released and the nib instance returned, so callers must use the result.
		release();

		mainView.delegateVar = null;

		UnitMetadata unitMetadata = unit.getMetadata();
		if(unitMetadata != null)
		{
			mainView.m_portrait.setImageID(unitMetadata.getCharacterIconID());
			mainView.m_archetype.text = unitMetadata.getArchetype();
			// The level is stored zero-based and shown plus one; example: stored 2 shows "LEVEL
			// 3".
			mainView.m_level.text = NSString.stringWithFormat("LEVEL %i", unitMetadata.getLevel() + 1);
			mainView.m_unitLevel = unitMetadata.getLevel();

			mainView.m_startingXP = unitMetadata.getXP();
			mainView.m_endingXP = mainView.m_startingXP + unitMetadata.getDungeonXP();
		}

		mainView.m_name.text = unit.getName();
		mainView.m_currentXP = mainView.m_startingXP;

		// A non-zero total keeps the first refresh from dividing by zero; with elapsed 0 it shows
		// the starting XP.
		mainView.m_totalTime = 1;
		mainView.m_elapsedTime = 0;

		mainView.m_isAnimating = false;

		// Now show this initial state!
		mainView.refresh();

		return mainView;
	}

	public virtual void beginAnimation(float time)
	{

		// Nothing to do...
		if(m_startingXP == m_endingXP)
		{
			refresh();
			delegateVar.onReportAnimationFinished();
			return;
		}

		m_totalTime = time;
		m_elapsedTime = 0;
		m_currentXP = m_startingXP;

		m_isAnimating = true;
	}

	public virtual void gameUpdate(float timeDelta)
	{
		if(!m_isAnimating)
		{
			return;
		}

		m_elapsedTime += timeDelta;

		if(m_elapsedTime >= m_totalTime)
		{
			// Clamped so refresh lands exactly on the ending XP.
			m_elapsedTime = m_totalTime;
			m_currentXP = m_endingXP;
			m_isAnimating = false;
			delegateVar.onReportAnimationFinished();
		}
		refresh();
	}

	void dealloc()
	{
		m_portrait.release();
		m_name.release();
		m_archetype.release();
		m_level.release();
		m_progressBar.release();
		m_xp.release();

		base.dealloc();
	}

	void refresh()
	{
		int difference = m_endingXP - m_startingXP;
		// Linear interpolation; example: start 200, end 600, half the time elapsed gives 400.
		m_currentXP = (int)(m_startingXP + (difference * (m_elapsedTime / m_totalTime)));

		int levelMaxXP = GlobalMembersLevelHelper.getMaxXPForLevel(m_unitLevel);
		// Level 7 or higher always shows max; otherwise XP past the level cap shows the level-up
		// text with a full bar.
		if(m_unitLevel >= 7)
		{
			m_xp.text = "MAX LEVEL";
			m_progressBar.progress = 1.0f;
		}
		else if(m_currentXP > levelMaxXP)
		{
			m_xp.text = "READY TO LEVEL UP";
			m_progressBar.progress = 1.0f;
		}
		else
		{
			m_xp.text = NSString.stringWithFormat("XP %i / %i", m_currentXP, levelMaxXP);
			// Example: 400 of a 500 cap shows "XP 400 / 500" with progress 0.8.
			m_progressBar.progress = (float)m_currentXP / (float)levelMaxXP;
		}
	}
}

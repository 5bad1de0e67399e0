/*
 * Plays one timed roll for a warrior. setWithUnitwithRollID loads the roll row from the database,
 * shows the unit's icon (or hides it for no unit), sets the flashing action text and target time,
 * rolls the dice and returns a result bucket from 0 to 3. update then fills the progress bar over
 * the target time while the text pulses; on the call after the bar is full it hides the text,
 * stops updating and tells the delegate. forceFinish jumps to that final step.
 */
using ExtensionMethods;

public class WarriorEventRollView : UIViewController
{
	/// <summary>
	/// From ceiling to floor is 1.7 alpha, which at 0.02 per second takes 85 seconds each way.
	/// </summary>
	const float ALPHA_FLASH_SPEED = 0.02f;  // alphas per second
	const float ALPHA_FLASH_CEIL = 1.5f;
	const float ALPHA_FLASH_FLOOR = -0.2f;

	private WQImageView m_warriorIcon;
	private UIImageView m_warriorFrame;
	private UIProgressView m_progressBar;
	private ELROREL.UILabel m_actionText;

	public WarriorEventRollView()
	{
		m_elapsedTime = 0;
		m_targetTime = 0;
		m_progressBarFull = false;
		m_alphaFlashUpwards = false;
		m_updating = false;
		delegateVar = null;
	}

	float m_elapsedTime;
	float m_targetTime;
	bool m_progressBarFull;
	bool m_alphaFlashUpwards;
	bool m_updating;

	public WarriorEventRollViewDelegate delegateVar;

	public virtual void update(float timeStep)
	{
		if(m_updating == false)
		{
			return;
		}

		// The finish runs on the update after the bar fills, or after forceFinish, so the full bar
		// is shown for at least a frame.
		if(m_progressBarFull)
		{
			// Fade out the action text and hide the progress bar
			m_actionText.alpha = 0;
			// The progress bar is optional; every use of it checks for null.
			if(m_progressBar != null)
			{
				m_progressBar.progress = 1;
			}
			m_elapsedTime = 0;
			m_updating = false;

			if(delegateVar != null)
			{
				delegateVar.onAnimationFinished();
			}
			return;
		}

		m_elapsedTime += timeStep;
		if(m_progressBar != null)
		{
			m_progressBar.progress = m_elapsedTime / m_targetTime;
		}

		if(m_elapsedTime >= m_targetTime)
		{
			m_progressBarFull = true;
		}

		// Do the flashing
		float alpha = m_actionText.alpha;
		if(m_alphaFlashUpwards)
		{
			m_actionText.setAlpha(alpha + ALPHA_FLASH_SPEED * timeStep);
			if(m_actionText.alpha > ALPHA_FLASH_CEIL)
			{
				m_actionText.alpha = ALPHA_FLASH_CEIL;
				m_alphaFlashUpwards = false;
			}
		}
		else
		{
			m_actionText.setAlpha(alpha - ALPHA_FLASH_SPEED * timeStep);
			if(m_actionText.alpha < ALPHA_FLASH_FLOOR)
			{
				m_actionText.alpha = ALPHA_FLASH_FLOOR;
				m_alphaFlashUpwards = true;
			}
		}
	}

	public virtual int setWithUnitwithRollID(Unit unit, int rollID)
	{
		if(unit != null)
		{
			m_warriorIcon.setImageID(unit.getMetadata().getCharacterIconID());
			m_warriorIcon.alpha = 1;
			m_warriorFrame.alpha = 1;
		}
		else
		{
			m_warriorIcon.setImageDefault();
			m_warriorIcon.alpha = 0;
			m_warriorFrame.alpha = 0;
		}

		// Set up our flashing text
		m_alphaFlashUpwards = false;
		// Starts at the ceiling, so the first phase fades downward.
		m_actionText.alpha = ALPHA_FLASH_CEIL;

		// Set to start!
		m_progressBarFull = false;
		m_updating = true;

		// Get the roll from the database
		SQLResult data = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM RollConditions WHERE id=%i", rollID)));

		// Set our texts
		string text = Localisation.GetLocalisedString(data.stringForColumn(0, "action_text"));
		m_actionText.text = (text != null) ? text : string.Empty;

		// Set our time
		m_targetTime = data.intForColumn(0, "time");
		m_elapsedTime = 0;

		// Get our value
		string diceRolls = data.stringForColumn(0, "roll");
		int theValue = 0;
		if(unit != null)
		{
			// With no unit the dice are rolled from the string alone.
			theValue = DiceMaths.it().getResultFromStringForUnit(unit, diceRolls, DiceRollMode.eDiceRollResult);
		}
		else
		{
			theValue = DiceMaths.it().getResultFromString(diceRolls, DiceRollMode.eDiceRollResult);
		}

		// Returns the first bucket whose threshold the value reaches; example: thresholds 15, 10,
		// 5, 0 and a value of 12 give bucket 1, and a value below every threshold gives 3.
		for(int i = 0; i < 4; i++)
		{
			if(theValue < data.intForColumn(0, NSString.stringWithFormat("result_%i",i+1)))
			{
				continue;
			}

			return i;
		}

		return 3;
	}

	public virtual void forceFinish()
	{
		m_progressBarFull = true;
	}

	void dealloc()
	{
		m_warriorIcon.release();
		m_warriorFrame.release();
		if(m_progressBar != null)
		{
			m_progressBar.release();
		}
		m_actionText.release();

		base.dealloc();
	}

	public override UIViewController initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);

		if(this != null)
		{
			// Start our animation!
			this.view.alpha = 1.0f;
			// Nothing animates until setWithUnitwithRollID sets the view updating.
			m_progressBarFull = false;
			m_updating = false;
			this.delegateVar = null;
		}

		return this;
	}

	UIColor stringToColour(string str)
	{
		// Null, empty, or fewer than three comma-separated parts give fully transparent white.
		if(str == null || str.Equals(string.Empty))
		{
			return UIColor.colorWithRedgreenbluealpha(1.0f, 1.0f, 1.0f, 0.0f);
		}

		string[] components = str.Split(",".ToCharArray());
		if(components.Length < 3)
		{
			return UIColor.colorWithRedgreenbluealpha(1.0f, 1.0f, 1.0f, 0.0f);
		}

		// Parts beyond the third are ignored; example: "1,0.5,0" gives opaque (1, 0.5, 0).
		return UIColor.colorWithRedgreenbluealpha(components[0].floatValue(), components[1].floatValue(), components[2].floatValue(), 1.0f);
	}
}

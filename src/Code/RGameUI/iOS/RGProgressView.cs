// a bar filling towards a total (experience, wounds), with a label of the numbers
public class RGProgressView : UIView
{
	private float m_progress;
	private float m_total;
	private float m_displayedProgress;
	private float m_startProgress;
	private float m_time;
	private float m_duration;
	private bool m_isMaximum;
	private bool m_showLabel = true;
	private int m_fontSize = 14;
	private string m_stringWhenFull;
	private string m_audioWhenFull;
	private string m_progressImageName;
	private string m_borderImageName;
	private UIImageView m_progressImage;
	private UIImageView m_borderImage;
	private RGLabel m_label;

	public void setForUnit(Unit unit)
	{
		UnitMetadata meta = unit.getMetadata();
		if (meta == null)
		{
			return;
		}

		m_isMaximum = false;
		// Shows XP against the maximum for the unit's current level, applied at once because
		// seconds defaults to 0.
		setProgresstotaloverSeconds(meta.getXP(), GlobalMembersLevelHelper.getMaxXPForLevel(meta.getLevel()));
		// At level 7 or above the bar is forced full whatever the XP.
		if (meta.getLevel() >= 7)
		{
			setToMaximum();
		}
	}

	public void setProgresstotaloverSeconds(float progress, float total, float seconds = 0.0f)
	{
		// Starts from what is displayed, so a new target set mid-animation continues from the
		// current bar position.
		m_startProgress = m_displayedProgress;
		m_progress = progress;
		m_total = total;
		m_time = 0.0f;
		m_duration = seconds;

		// A duration of zero or less jumps straight to the new progress.
		if (seconds <= 0.0f)
		{
			m_displayedProgress = progress;
		}
		updateViews();
	}

	public void setToMaximum()
	{
		m_isMaximum = true;
		// Displayed and target progress both equal the total, so gameUpdate finds nothing left to
		// animate.
		m_progress = m_displayedProgress = m_total;
		updateViews();
	}

	public void setProgressFontSizeiPhone(int fontSize, int iPhoneFontSize)
	{
		// Pads use fontSize and other devices iPhoneFontSize. Only an existing label is refitted;
		// a label created later reads m_fontSize itself.
		m_fontSize = (DeviceSettings.it().getInterfaceIdiom() == eUserInterfaceIdiom.PAD) ? fontSize : iPhoneFontSize;
		if (m_label != null)
		{
			m_label.setFont(ELROREL.UIFont.fontWithNamesize(GlobalMembersRGLabel.s_fontNames[(int)RGFont.eRGFontBody], m_fontSize));
		}
	}

	public void setStringWhenFull(string text)
	{
		m_stringWhenFull = text;
		updateViews();
	}

	public void setAudioWhenFull(string sfxName)
	{
		// Played once by gameUpdate, on the update where the bar first becomes full.
		m_audioWhenFull = sfxName;
	}

	public void setProgressImageNameandBorderImageName(string progressImageName, string borderImageName)
	{
		m_progressImageName = progressImageName;
		m_borderImageName = borderImageName;
		updateViews();
	}

	public void setShowLabel(bool show)
	{
		m_showLabel = show;
		updateViews();
	}

	public void gameUpdate(float timeStep)
	{
		if (m_displayedProgress == m_progress)
		{
			return;
		}

		// Captured before advancing, so the sound plays only on the update that crosses into full,
		// not on every later update.
		bool wasFull = isFull();
		m_time += timeStep;
		if (m_time >= m_duration)
		{
			m_displayedProgress = m_progress;
		}
		else
		{
			// Linear. For example, 0 to 100 over 1 s shows 25 after 0.25 s.
			m_displayedProgress = m_startProgress + (m_progress - m_startProgress) * (m_time / m_duration);
		}

		if (!wasFull && isFull() && m_audioWhenFull != null)
		{
			AudioManager.it().playSFX(m_audioWhenFull, eAudioChannel.eAudioChannelUI);
		}
		updateViews();
	}

	private bool isFull()
	{
		// With a total of 0, only the maximum flag can make the bar full.
		return m_isMaximum || (m_total > 0.0f && m_displayedProgress >= m_total);
	}

	private void updateViews()
	{
		// Nothing is built until a Unity widget or panel backs the view. Images and label are
		// created on a later call once one exists.
		if (unityWidget == null && unityPanel == null)
		{
			return;
		}

		CGSize size = frame.size;
		// For example, 30 of 40 gives 0.75 of the width. Results are clamped to 0..1, and a zero
		// total gives an empty bar.
		float fraction = (m_total > 0.0f) ? UnityEngine.Mathf.Clamp01(m_displayedProgress / m_total) : 0.0f;
		if (isFull())
		{
			fraction = 1.0f;
		}

		if (m_progressImageName != null && m_progressImage == null)
		{
			// The image views are created once, sized to the frame at that moment. Later updates
			// only change the progress image's width.
			m_progressImage = (UIImageView)new UIImageView().initWithFrame(CGRect.Make(0.0f, 0.0f, size.width, size.height));
			m_progressImage.image = UIImage.imageNamed(m_progressImageName);
			addSubview(m_progressImage);
		}
		if (m_borderImageName != null && m_borderImage == null)
		{
			m_borderImage = (UIImageView)new UIImageView().initWithFrame(CGRect.Make(0.0f, 0.0f, size.width, size.height));
			m_borderImage.image = UIImage.imageNamed(m_borderImageName);
			addSubview(m_borderImage);
		}
		if (m_progressImage != null)
		{
			m_progressImage.setFrame(CGRect.Make(0.0f, 0.0f, size.width * fraction, size.height));
		}

		if (m_showLabel && m_label == null)
		{
			m_label = new RGLabel().initWithTextandFramewithFontTypeandSize(string.Empty, CGRect.Make(0.0f, 0.0f, size.width, size.height), RGFont.eRGFontBody, m_fontSize);
			m_label.textAlignment = NSTextAlignment.Center;
			addSubview(m_label);
		}
		if (m_label != null)
		{
			// Hiding keeps the label and makes it transparent.
			m_label.alpha = m_showLabel ? 1.0f : 0.0f;
			if (isFull() && m_stringWhenFull != null)
			{
				m_label.setText(m_stringWhenFull);
			}
			else
			{
				// Both numbers are truncated, so 29.7 of 40 shows "29 / 40".
				m_label.setText(NSString.stringWithFormat("%i / %i", (int)m_displayedProgress, (int)m_total));
			}
		}
	}
}

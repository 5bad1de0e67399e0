/*
 * Lets the player name a new party, choose its difficulty and choose whether to play the tutorial
 * first. On start, the trimmed name and the difficulty are kept, and the choice is handed to the
 * opening screen controller together with onSyncDone as its callback. The opening screen later
 * calls createNewSave, which builds a name and difficulty dictionary and passes it first to
 * AchievementManager and then to Adventure. setOpeningScreen has to be called before start or
 * cancel is pressed, because both call through m_openingScreenController and initialisation sets
 * it to null. While m_displaying is set, gameUpdate asks OverlayManager to show this component
 * every frame, and Escape or joystick button 1 act as cancel.
 */
using System;

// new game: the party's name, the difficulty and whether to play the tutorial first
public class OverlayCreateParty : OverlayComponent
{
	private UITextField m_partyNameField;
	private UISegmentedControl m_difficultyControl;
	private UISwitch m_tutorialSwitch;
	private ELROREL.UIButton m_startButton;
	private ELROREL.UIButton m_cancelButton;

	private OpeningScreenController m_openingScreenController;

	/// <summary>
	/// Null until onStartPressed accepts a name; while it is null, createNewSave takes the name
	/// from the save instead.
	/// </summary>
	private string m_partyName;
	private eDifficulty m_difficulty;

	/// <summary>
	/// Set by show and cleared by cancel and onSyncDone; while it is false, gameUpdate does nothing
	/// beyond the base update.
	/// </summary>
	private bool m_displaying;

	public OverlayCreateParty()
	{
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if (base.initWithViewofType(view, theType) != null)
		{
			this.name = "Create Party";
			this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
			this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			this.showAnimationDuration = 0.25f;
			this.hideAnimationDuration = 0.25f;
			// Centres the overlay horizontally with its top at 0. For example, a core view 1024
			// wide and an overlay 800 wide give x = 112.
			this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, 0f);
			this.isPortrait = false;
			this.m_openingScreenController = null;

			m_partyName = null;
			m_difficulty = eDifficulty.eDifficultyCasual;
			m_displaying = false;
		}
		return this;
	}

	public virtual void setOpeningScreen(OpeningScreenController openingScreen)
	{
		m_openingScreenController = openingScreen;
	}

	public override void show()
	{
		base.show();

		m_displaying = true;
		m_startButton.enabled = true;
		m_partyNameField.setText(Localisation.GetLocalisedString("DEFAULT_PARTY_NAME"));
		// The segment index is the eDifficulty value itself; onStartPressed casts it back.
		m_difficultyControl.selectedSegmentIndex = (int)eDifficulty.eDifficultyCasual;
		m_tutorialSwitch.setOn(true);
	}

	public virtual void onStartPressed()
	{
		string partyName = m_partyNameField.text;
		// An empty or whitespace-only name is ignored and the start button stays enabled.
		if (partyName == null || partyName.Trim().Length < 1)
		{
			return;
		}

		m_partyName = partyName.Trim();
		int difficulty = m_difficultyControl.selectedSegmentIndex;
		// A negative index, meaning no segment is selected, falls back to Casual.
		m_difficulty = (difficulty < 0) ? eDifficulty.eDifficultyCasual : (eDifficulty)difficulty;

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_confirm, eAudioChannel.eAudioChannelUI);

		// The button stays disabled until onSyncDone turns it back on.
		m_startButton.enabled = false;
		m_openingScreenController.onContinueRequested(m_tutorialSwitch.isOn(), onSyncDone);
	}

	public virtual void onCancelPressed()
	{
		m_displaying = false;
		m_openingScreenController.onCreatePartyCancelled();
	}

	// the opening screen has what it needs to start the game (or found a save in the cloud for this slot)
	private void onSyncDone()
	{
		m_startButton.enabled = true;
		m_displaying = false;
	}

	// makes the adventure of the new party; the opening screen calls this as it leaves for the tutorial or the opening intro
	public virtual void createNewSave(bool tutorialRequested)
	{
		if (m_partyName == null)
		{	// a continued save that never reached its first dungeon starts over: it keeps its party's name and difficulty
			NSMutableDictionary saveDictionary = SaveGameManager.it().loadGame(-1);
			// With no save, or a save without the header key, the localised default name is used
			// and m_difficulty keeps its current value.
			if (saveDictionary != null && saveDictionary.ContainsKey(GlobalMembersMetaGameEnums.c_metaSaveKey[0]))
			{
				AdventureHeader header = new AdventureHeader((NSMutableDictionary)saveDictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[0]));
				m_partyName = header.getPartyName();
				m_difficulty = header.getDifficulty();
			}
			else
			{
				m_partyName = Localisation.GetLocalisedString("DEFAULT_PARTY_NAME");
			}
		}

		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey(m_partyName, "name");
		dictionary.setObjectforKey(NSNumber.numberWithInt((int)m_difficulty), "difficulty");

		// Achievements get the new game's dictionary before the adventure is created from the same
		// dictionary.
		AchievementManager.it().createNewGame(dictionary);

		if (!Adventure.isActive())
		{
			Adventure.initialise();
		}
		Adventure.it().createNewGame(dictionary, tutorialRequested);
	}

	public override void gameUpdate(float timeStep)
	{
		base.gameUpdate(timeStep);

		if (!m_displaying)
		{
			return;
		}

		// The show request is repeated every frame until m_displaying is cleared.
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCreateParty);

		if (this.state == OverlayComponentState.eOverlayComponentShowing)
		{
			if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1))
			{
				// The back keys cancel only while the overlay is fully showing and the cancel
				// button can be clicked.
				if (m_cancelButton.IsVisibleAndClickable())
				{
					onCancelPressed();
				}
			}
		}
	}
}

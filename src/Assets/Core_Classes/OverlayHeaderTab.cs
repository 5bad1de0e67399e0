/*
 * Drives the top header bar: back, options, journal, gold and inventory buttons, a settlement tab
 * and an animated gold counter. Other code sets one-shot flags (showSettlementTabButton,
 * showInventoryButton, hideBackButton). gameUpdate reads them each frame, sets the matching alphas
 * and clears the flags. It also handles Escape or joystick button 1 as back or main menu.
 */
using UnityEngine;
using ELROREL;

public class OverlayHeaderTab : OverlayComponent
{
	private ELROREL.UIButton m_backButton;
	
	private ELROREL.UIButton m_journalButton;
	
	private ELROREL.UIButton m_goldButton;
	
	private ELROREL.UIButton m_optionsButton;
	public ELROREL.UIButton m_inventoryButton;
	/// <summary>
	/// One-frame request: gameUpdate shows the button and clears this, so showInventoryButton must
	/// be called every frame to keep it visible.
	/// </summary>
	private bool shouldShowInventoryButton;
	
	private UIView m_settlementTab;
	
	private ELROREL.UILabel m_settlementName;

	private RGLabelCounter m_gold;

	private bool m_backButtonVisible;
	
	private bool m_settlementTabVisible;

    /// <summary>
    /// Value of MapCrawler.Active on the previous frame, used to hold back the main menu right
    /// after the crawler ends.
    /// </summary>
    private bool crawlerWasActive;
    
	public OverlayHeaderTab()
	{
	}

	/// <summary>
	/// Animates the counter to the new value over 1 s; show sets it instantly with a duration of 0.
	/// </summary>
	public virtual void onGoldValueChanged(int gold)
	{
		m_gold.setIntegerValueoverSeconds(gold, 1f);
	}

    /// <summary>
    /// Returns true only when the options button is visible and clickable and the main menu was
    /// opened.
    /// </summary>
    public bool attemptPause()
    {
        if (m_optionsButton.IsVisibleAndClickable())
        {
            onMainMenuPressed();
            return true;
        }
        return false;
    }

	public virtual void onBackPressed()
	{
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("back_header_tab"));

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_back, eAudioChannel.eAudioChannelUI);
    }

	public virtual void onMainMenuPressed()
	{
		OverlayMainMenu mainMenu = (OverlayMainMenu)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMainMenu);

		mainMenu.showInMode(eMainMenuMode.eMainMenuMap);

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
    }

	/// <summary>
	/// Outside a settlement, page 182 opens and the method returns before the sound plays. Inside,
	/// the page depends on the current location; a location not in the switch opens no page but
	/// still plays the sound.
	/// </summary>
	public virtual void onJournalPressed()
	{
		WQSettlementLocation location = SettlementScreen.it().getCurrentSettlementLocation();
		
		OverlayJournal journal = (OverlayJournal)OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
		
		bool inSettlement = SettlementScreen.it().isInSettlement();

		if (!inSettlement)
		{
			journal.showJournalPageWithPageID(182);

			return;
		}
		else
		{
			switch (location)
			{
			case WQSettlementLocation.eWQSettlementLocationNone:
				journal.showJournalPageWithPageID(26);

				break;
			case WQSettlementLocation.eWQSettlementLocationMarket:
				journal.showJournalPageWithPageID(31);

				break;
			case WQSettlementLocation.eWQSettlementLocationTeleporter:
				journal.showJournalPageWithPageID(127);

				break;
			case WQSettlementLocation.eWQSettlementLocationTemple:
				journal.showJournalPageWithPageID(28);

				break;
			case WQSettlementLocation.eWQSettlementLocationTempleOfSigmar:
				journal.showJournalPageWithPageID(128);

				break;
			case WQSettlementLocation.eWQSettlementLocationTrollslayerShrine:
				journal.showJournalPageWithPageID(129);

				break;
			case WQSettlementLocation.eWQSettlementLocationTrainingGrounds:
				journal.showJournalPageWithPageID(180);

				break;
			case WQSettlementLocation.eWQSettlementLocationAdventurersGuild:
				journal.showJournalPageWithPageID(179);

				break;
			}
		}

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
    }

	public virtual void onGoldPressed()
	{
		bool purchasesEnabled = UnityEngine.PlayerPrefs.GetInt("ConsEn", 0) == 8444;
		purchasesEnabled = true;

		if (!purchasesEnabled)
		{
			return;
		}

		OverlayBuyGold buyGold = (OverlayBuyGold)OverlayManager.it().getComponent(OverlayComponentType.eOverlayBuyGold);

		buyGold.showScreen();

		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI);

		NSMutableDictionary originParams = NSMutableDictionary.dictionaryWithObjectsAndKeys("Header Tab", "Origin", null);
	}

	public virtual void showSettlementTabButton()
	{
		m_settlementTabVisible = true;
	}

	public virtual void hideBackButton()
	{
		m_backButtonVisible = false;
	}

	public virtual void setSettlementName(string name)
	{
		m_settlementName.text = name;
	}

	public override void dealloc()
	{
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		name = "Header Tab";
		
		showAnimation = OverlayAnimation.eOverlayAnimationSlideFromTop;
		
		hideAnimation = OverlayAnimation.eOverlayAnimationSlideFromTop;
		
		showAnimationDuration = 0.4f;
		
		hideAnimationDuration = 0.4f;

		m_settlementTabVisible = false;

		m_backButtonVisible = false;

		m_inventoryButton.alpha = 0f;

		shouldShowInventoryButton = false;


		bool purchasesEnabled = UnityEngine.PlayerPrefs.GetInt("ConsEn", 0) == 8444;
		purchasesEnabled = true;
		
		// Swaps the gold button sprites and moves the counter from x 470 to 493 depending on the
		// flag. When the flag is off, the hover and pressed colours are set to the default colour,
		// so the button gives no press feedback.
		m_goldButton.unityButton.GetComponentsInChildren<UISprite>(true)[0].spriteName = purchasesEnabled ? "Gold_Section" : "Gold_Section_no_purchase";
		
		m_gold.unityWidget.transform.localPosition = new Vector3(purchasesEnabled ? 470f : 493f, -47.5f, 0f);
		
		m_goldButton.unityButton.normalSprite = purchasesEnabled ? "Gold_Section" : "Gold_Section_no_purchase";
		
		m_goldButton.unityButton.hoverSprite = purchasesEnabled ? "Gold_Section" : "Gold_Section_no_purchase";
		
		m_goldButton.unityButton.pressedSprite = purchasesEnabled ? "Gold_Section_press" : "Gold_Section_no_purchase";

		if (!purchasesEnabled)
		{
			m_goldButton.unityButton.hover = m_goldButton.unityButton.defaultColor;

			m_goldButton.unityButton.pressed = m_goldButton.unityButton.defaultColor;
		}

		return this;
	}

	public override void show()
	{
		base.show();

		int gold = Adventure.it().getParty().getWallet().getGold();
		
		m_gold.setIntegerValueoverSeconds(gold, 0f);
	}

	public override void hide()
	{
		base.hide();
	}

	public override void gameUpdate(float timeStep)
	{
		m_gold.updateLabel(timeStep);

		if (!m_backButtonVisible)
		{
			UIView.animateWithDurationanimations(0.35f, delegate
			{
				m_backButton.alpha = 0f;
			});
			
			m_backButtonVisible = true;
		}
		else
		{
			UIView.animateWithDurationanimations(0.35f, delegate
			{
				m_backButton.alpha = 1f;
			});
		}

		// Settlement tab: after showSettlementTabButton, the next update fades it in and clears
		// the flag, and the update after that fades it out unless the flag was set again.
		if (m_settlementTabVisible)
		{
			UIView.animateWithDurationanimations(0.35f, delegate
			{
				m_settlementTab.alpha = 1f;
			});
			
			m_settlementTabVisible = false;
		}
		else
		{
			UIView.animateWithDurationanimations(0.35f, delegate
			{
				m_settlementTab.alpha = 0f;
			});
		}

		if (shouldShowInventoryButton)
		{
			m_inventoryButton.alpha = 1f;
			shouldShowInventoryButton = false;
		}
		else
		{
			m_inventoryButton.alpha = 0f;
		}

		// The back button takes priority. The main menu opens only if the map crawler is inactive
		// both now and on the previous frame, so the frame after the crawler closes does not open
		// it.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
		{
			if (m_backButtonVisible && m_backButton.IsVisibleAndClickable())
			{
				onBackPressed();
			}
            else if (m_optionsButton.IsVisibleAndClickable() && !MapCrawler.Active && !crawlerWasActive)
			{
				onMainMenuPressed();
            }
        }
        crawlerWasActive = MapCrawler.Active;
    }

    /// <summary>
    /// Sets the alpha at once as well as the flag, so the button shows before the next gameUpdate.
    /// </summary>
    public void showInventoryButton()
	{
		shouldShowInventoryButton = true;
		m_inventoryButton.alpha = 1f;
	}

	public void onInventoryTapped()
	{
		((OverlayCharacterView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterView)).startDisplaying();

	}

	public override bool IsModal()
	{
		return false;
	}
}

/*
 * One warrior tile, shared by the party select screen and the adventurer's guild and told apart by
 * m_mode. initWithWarrior loads five backing and sign images once. refresh draws the tile in one
 * of three states: locked (expansion not purchased), not yet recruited, or recruited.
 * onButtonPressed runs the same three-way test to pick the delegate method. In party select mode,
 * a press toggles the warrior in or out of the four dungeon party slots before reporting
 * onSelected; in guild mode, a recruited warrior is reported without touching the slots.
 */
using System;
using Object = UnityEngine.Object;

public class PartyWarriorSelect : UIViewController
{
	public ELROREL.UIButton m_button;
	private ELROREL.UILabel m_warriorName;
	private ELROREL.UILabel m_warriorArchetype;
	private WQImageView m_portraitImageView;
	private UIImageView m_backingImageView;
	private RGProgressView m_xpBar;

	private UIView m_readyForBattleView;
	private ELROREL.UILabel m_readyForBattleLabel;
	private UIImageView m_readyForBattleImage;

	/// <summary>
	/// Handles to the tile images, filled from AssetManager in initWithWarrior; refresh picks among
	/// them for each state.
	/// </summary>
	private AssetHandle m_selectedBacking = new AssetHandle();
	private AssetHandle m_unselectedBacking = new AssetHandle();
	private AssetHandle m_desaturatedBacking = new AssetHandle();

	private AssetHandle m_readySign = new AssetHandle();
	private AssetHandle m_readySignDesaturated = new AssetHandle();

	private WQWarriorType m_warriorType;
	private PartyWarriorSelectMode m_mode;

	/// <summary>
	/// Must be set before the button can be pressed, since every path through onButtonPressed calls
	/// it.
	/// </summary>
	public PartyWarriorSelectDelegate delegateVar;

	public PartyWarriorSelect()
	{
	}

	public virtual PartyWarriorSelect initWithWarrior(WQWarriorType warriorType)
	{
		base.initWithNibNamebundle(null, null);

		if (this != null)
		{
			m_warriorType = warriorType;

			// Each image loads the same way: a UI image asset init with a png filename, fetched
			// through AssetManager into its handle.
			AssetInit selectedAsset = new AssetInit(eAssetType.eAssetTypeUIImage);
			selectedAsset.setFilename("CS_Backing_Selected");
			selectedAsset.setExtension("png");
			m_selectedBacking.CopyFrom(AssetManager.it().getAsset(selectedAsset));

            AssetInit unselectedAsset = new AssetInit(eAssetType.eAssetTypeUIImage);
            unselectedAsset.setFilename("CS_Backing_Unselected");
            unselectedAsset.setExtension("png");
            m_unselectedBacking.CopyFrom(AssetManager.it().getAsset(unselectedAsset));

            AssetInit desaturatedAsset = new AssetInit(eAssetType.eAssetTypeUIImage);
            desaturatedAsset.setFilename("CS_Backing_Desaturated");
            desaturatedAsset.setExtension("png");
            m_desaturatedBacking.CopyFrom(AssetManager.it().getAsset(desaturatedAsset));

            AssetInit readySignAsset = new AssetInit(eAssetType.eAssetTypeUIImage);
            readySignAsset.setFilename("CS_Ready_Sign");
            readySignAsset.setExtension("png");
            m_readySign.CopyFrom(AssetManager.it().getAsset(readySignAsset));

            AssetInit readySignDesaturatedAsset = new AssetInit(eAssetType.eAssetTypeUIImage);
            readySignDesaturatedAsset.setFilename("CS_Ready_Sign_Desaturated");
            readySignDesaturatedAsset.setExtension("png");
            m_readySignDesaturated.CopyFrom(AssetManager.it().getAsset(readySignDesaturatedAsset));

            // New tiles start in party select mode; setMode switches the mode and redraws at once.
            m_mode = PartyWarriorSelectMode.ePartySelectMode;
		}

        // AddMissingComponent adds the colour change only when the button lacks one, so repeated
        // init does not stack components.
        if (m_button != null && m_button.unityButton != null)
        {
            UnityEngine.GameObject btn = m_button.unityButton.gameObject;
            NGUITools.AddMissingComponent<KeyNavColourChange>(btn);
        }

		return this;
	}

	public virtual void setMode(PartyWarriorSelectMode mode)
	{
		m_mode = mode;

		this.refresh();
	}

	public virtual void refresh()
	{
		// Both modes share the locked and not-recruited states; they differ only in how a
		// recruited warrior is drawn.
		if (m_mode == PartyWarriorSelectMode.ePartySelectMode)
		{
			// in this mode the warriors must be unlocked (purchased) prior to accessing the dungeon
			int isWarriorUnlocked = this.isWarriorUnlocked(m_warriorType);

			// Locked: the name comes from the HeroTypes archetype key and the disabled icon, with
			// no archetype line or XP bar, an unlock label and the desaturated images.
			if (isWarriorUnlocked == 0)
			{
				SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT architype, character_icon_disabled_id FROM HeroTypes WHERE id=%i", m_warriorType)));

				m_warriorName.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0));
				m_portraitImageView.setImageID(result.intForColumnIndex(0, 1));
				m_warriorArchetype.text = string.Empty;
				m_xpBar.alpha = 0;

				m_readyForBattleView.alpha = 1;
				m_readyForBattleLabel.text = Localisation.GetLocalisedString("UNLOCK_WARRIOR");
				m_backingImageView.image = m_desaturatedBacking.getAsset<UIImageAsset>().getImage();
				m_readyForBattleImage.image = m_readySignDesaturated.getAsset<UIImageAsset>().getImage();
			}
			else
			{
				// A null unit means the warrior is unlocked but not yet recruited into the
				// adventure.
				Unit warriorUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(m_warriorType);

				if (warriorUnit == null)
				{
					SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT architype, character_icon_disabled_id FROM HeroTypes WHERE id=%i", m_warriorType)));

					m_warriorName.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0));
					m_portraitImageView.setImageID(result.intForColumnIndex(0, 1));
					m_warriorArchetype.text = string.Empty;
					m_xpBar.alpha = 0;

					m_readyForBattleView.alpha = 1;
					m_readyForBattleLabel.text = Localisation.GetLocalisedString("RECRUIT_WARRIOR");
					m_backingImageView.image = m_desaturatedBacking.getAsset<UIImageAsset>().getImage();
					m_readyForBattleImage.image = m_readySignDesaturated.getAsset<UIImageAsset>().getImage();
				}
				else
				{
					int isInDungeonParty = this.isWarriorInDungeonParty(m_warriorType);
					// An index from 0 to 3 means the warrior holds that dungeon slot; -1 means it
					// holds none.
					bool selected = (isInDungeonParty != -1);

					UnitMetadata md = warriorUnit.getMetadata();
					if (md != null)
					{
						// The shown level is one above the stored level, so a stored 0 reads as
						// level 1.
						m_warriorArchetype.text = NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("LOC_LEVEL"), (md.getLevel() + 1), Localisation.GetLocalisedString(md.getArchetype()));
						m_portraitImageView.setImageID(md.getCharacterIconID());

						m_xpBar.setProgresstotaloverSeconds(md.getXP(), GlobalMembersLevelHelper.getMaxXPForLevel(md.getLevel()));
						// At a stored level of 7 or above, the bar is drawn full whatever the XP
						// value.
						if (md.getLevel() >= 7)
						{
							m_xpBar.setToMaximum();
						}

						m_readyForBattleView.alpha = 1;
						m_readyForBattleLabel.text = Localisation.GetLocalisedString("READY_FOR_BATTLE");
					}

					m_warriorName.text = warriorUnit.getName();
					m_xpBar.setAlpha(1);
					// Progress font size is 18 on phone UI and 14 otherwise; the second argument
					// stays 10.
					m_xpBar.setProgressFontSizeiPhone((AssetManager.shouldUsePhoneUI()) ? 18 : 14, 10);
					// A selected warrior gets the selected backing and a visible ready sign. An
					// unselected recruited warrior gets the plain backing and has its sign view
					// hidden, which overrides the alpha set above.
					m_backingImageView.image = (selected) ? m_selectedBacking.getAsset<UIImageAsset>().getImage() : m_unselectedBacking.getAsset<UIImageAsset>().getImage();
					m_readyForBattleImage.image = m_readySign.getAsset<UIImageAsset>().getImage();
					m_readyForBattleView.alpha = (selected) ? 1 : 0;
				}
			}
		}
		else
		{
			int isWarriorUnlocked = this.isWarriorUnlocked(m_warriorType);
			if (isWarriorUnlocked == 0)
			{
				SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT architype, character_icon_disabled_id FROM HeroTypes WHERE id=%i", m_warriorType)));

				m_warriorName.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0));
				m_portraitImageView.setImageID(result.intForColumnIndex(0, 1));
				m_warriorArchetype.text = string.Empty;
				m_xpBar.alpha = 0;

				m_readyForBattleView.alpha = 1;
				m_readyForBattleLabel.text = Localisation.GetLocalisedString("UNLOCK_WARRIOR");
				m_backingImageView.image = m_desaturatedBacking.getAsset<UIImageAsset>().getImage();
				m_readyForBattleImage.image = m_readySignDesaturated.getAsset<UIImageAsset>().getImage();
			}
			else
			{
				Unit warriorUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(m_warriorType);

				if (warriorUnit == null)
				{
					// you don't have this warrior in your party but you may recruit them
					SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT architype, character_icon_disabled_id FROM HeroTypes WHERE id=%i", m_warriorType)));

					m_warriorName.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0));
					m_portraitImageView.setImageID(result.intForColumnIndex(0, 1));
					m_warriorArchetype.text = string.Empty;
					m_xpBar.alpha = 0;

					m_readyForBattleView.alpha = 1;
					m_readyForBattleLabel.text = Localisation.GetLocalisedString("RECRUIT_WARRIOR");
					m_backingImageView.image = m_desaturatedBacking.getAsset<UIImageAsset>().getImage();
					m_readyForBattleImage.image = m_readySignDesaturated.getAsset<UIImageAsset>().getImage();
				}
				else
				{
					UnitMetadata md = warriorUnit.getMetadata();
					if (md != null)
					{
						m_warriorArchetype.text = NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("LOC_LEVEL"), (md.getLevel() + 1), Localisation.GetLocalisedString(md.getArchetype()));
						m_portraitImageView.setImageID(md.getCharacterIconID());

						m_xpBar.setProgresstotaloverSeconds(md.getXP(), GlobalMembersLevelHelper.getMaxXPForLevel(md.getLevel()));
						if (md.getLevel() >= 7)
						{
							m_xpBar.setToMaximum();
						}
					}
					m_warriorName.text = warriorUnit.getName();
					m_xpBar.setAlpha(1);
					m_xpBar.setProgressFontSizeiPhone((AssetManager.shouldUsePhoneUI()) ? 18 : 14, 10);
					// Guild mode: the retire prompt shows only when the unit's level is above 0,
					// and the backing is always the selected one.
					m_readyForBattleView.alpha = ((warriorUnit.getLevel() > 0) ? 1 : 0);
					m_readyForBattleLabel.text = Localisation.GetLocalisedString("TAP_TO_RETIRE");
					m_backingImageView.image = m_selectedBacking.getAsset<UIImageAsset>().getImage();
					m_readyForBattleImage.image = m_readySign.getAsset<UIImageAsset>().getImage();
				}
			}
		}
	}

	public virtual void onButtonPressed()
	{
		int isWarriorUnlocked = this.isWarriorUnlocked(m_warriorType);

		// The checks run in the same order as refresh: locked first, then not recruited, then
		// mode.
		if (isWarriorUnlocked == 0)
		{
			delegateVar.onSelectedButNotUnlocked(m_warriorType);
			return;
		}

		Unit warriorUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(m_warriorType);
		bool inParty = (warriorUnit != null);

		if (!inParty)
		{
			delegateVar.onSelectedButNotInParty(m_warriorType);
			return;
		}

		// meta game
		if (m_mode == PartyWarriorSelectMode.eAdventurersGuildMode)
		{
			delegateVar.onSelected(m_warriorType);
			return;
		}

		// party select screen
		int isInDungeonParty = isWarriorInDungeonParty(m_warriorType);

		// If the warrior is in no slot, it takes the first empty one (value 0); when all four are
		// full nothing changes, but onSelected still fires. Otherwise its slot is set back to
		// none, so each press toggles membership.
		if (isInDungeonParty == -1)
		{
			for (int i = 0; i < 4; ++i)
			{
				WQWarriorType dungeonWarrior = Adventure.it().getParty().getCurrentDungeonParty(i);

				if ((int)dungeonWarrior == 0)
				{
					Adventure.it().getParty().setCurrentDungeonParty(i, m_warriorType);
					break;
				}
			}
		}
		else
		{
			Adventure.it().getParty().setCurrentDungeonParty(isInDungeonParty, WQWarriorType.eWQWarriorNone);
		}

		delegateVar.onSelected(m_warriorType);
	}

	private void dealloc() //override
	{
		base.dealloc();
	}

	//inline private
	private int isWarriorInDungeonParty(WQWarriorType warriorType)
	{
		// Scans the four dungeon slots and returns the first index holding this warrior, or -1.
		Party party = Adventure.it().getParty();

		for (int i = 0; i < 4; ++i)
		{
			if (party.getCurrentDungeonParty(i) == warriorType)
			{
				return i;
			}
		}

		return -1;
	}

	//inline private
	private int isWarriorUnlocked(WQWarriorType warriorType)
	{
		// Warriors without an expansion pack fall to the default case and stay unlocked; the
		// method returns 1 for unlocked and 0 for locked.
		bool unlocked = true;

		switch (warriorType)
		{
			case WQWarriorType.eWQWarriorDwarfTrollslayer:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackFirst);
				break;
			case WQWarriorType.eWQWarriorWarriorPriest:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackWarriorPriest);
				break;
			case WQWarriorType.eWQWarriorArchMage:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackArchMage);
				break;
			case WQWarriorType.eWQWarriorBrightWizard:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackBrightWizard);
				break;
			case WQWarriorType.eWQWarriorShadowWarrior:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackShadowWarrior);
				break;
			case WQWarriorType.eWQWarriorOgreIrongut:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackOgreIrongut);
				break;
			case WQWarriorType.eWQWarriorWitchHunter:
				unlocked = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackWitchHunter);
				break;
			default:
				break;
		}

		return (unlocked) ? 1 : 0;
	}
}

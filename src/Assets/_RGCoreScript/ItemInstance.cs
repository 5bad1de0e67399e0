/// <summary>
/// Represents one owned copy of an item: a template ID resolved to an ItemTemplate through
/// ItemManager, plus per-copy state (uses left, equipped, active, needs repair) and a list of
/// talents, with most getters forwarding to the template. Talents are rebuilt whenever an instance
/// is constructed, by drawing one random linked talent per talent group from the database and then
/// reapplying the additional talent IDs. Only those IDs are saved, so a reloaded instance can roll
/// different base talents when a group has several candidates. Equipping, unequipping and
/// consumable clean-up reach the unit through the owning slot's inventory.
/// </summary>
public class ItemInstance
{
	private ItemSlot m_owner;
	private ItemTemplate m_template;
	private NSMutableArray<int> m_additionalTalents;

	private int m_templateID;
	private UnitTalentList m_talentList = new UnitTalentList();
	private bool m_needsRepair;
	private bool m_isActive;
	private bool m_isEquipped;
	private int m_numUsesRemaining;



	/// <summary>
	/// A numUses of -1 means start at the template's maximum; any other value, including 0, is kept
	/// as given. The owner slot stays null until onItemSlotChanged sets it.
	/// </summary>
	public ItemInstance(int templateID, int numUses = -1)
	{
		m_owner = null;
		m_template = ItemManager.it().getTemplate(templateID);
		m_templateID = templateID;

		m_needsRepair = false;
		m_isActive = false;
		m_isEquipped = false;
		if (numUses == -1)
		{
			m_numUsesRemaining = m_template.getMaxNumUses();
		}
		else
		{
			m_numUsesRemaining = numUses;
		}

		m_additionalTalents = new NSMutableArray<int>();

		createTalentsFromTemplate();
	}

	/// <summary>
	/// The template is fetched again from the saved ID, and base talents are generated before the
	/// saved additional talents are reapplied in stored order. The needs-repair flag uses the key
	/// "m_needRepair" here and in _saveDictionary, so both must change together.
	/// </summary>
	public ItemInstance(ItemSlot owner, NSMutableDictionary dictionary)
	{
		m_owner = owner;
		m_template = null;
		m_templateID = dictionary.objectForKey("m_templateID").intValue();
		m_needsRepair = dictionary.objectForKey("m_needRepair").boolValue();
		m_isActive = dictionary.objectForKey("m_isActive").boolValue();
		m_isEquipped = dictionary.objectForKey("m_isEquipped").boolValue();
		m_numUsesRemaining = dictionary.objectForKey("m_numUsesRemaining").intValue();
        m_additionalTalents = (NSMutableArray<int>) dictionary.objectForKey("m_additionalTalents");

		m_template = ItemManager.it().getTemplate(m_templateID);
		createTalentsFromTemplate();

        foreach (int talentID in m_additionalTalents)
        {
            applyAdditionalTalentToTalentList(talentID);
        }
	}

	/// <summary>
	/// Each talent gets onDestroy and then Dispose, in that order.
	/// </summary>
	public virtual void Dispose()
	{
		m_additionalTalents.release();

        foreach( var talent in m_talentList )
        {
            talent.onDestroy();
		    talent.Dispose();
        }
	}

	/// <summary>
	/// Key names must match those read by the dictionary constructor.
	/// </summary>
	public void _saveDictionary(NSMutableDictionary dictionary)
	{
		dictionary.setObjectforKey(NSNumber.numberWithInt(m_templateID), "m_templateID");
		dictionary.setObjectforKey(NSNumber.numberWithBool(m_needsRepair), "m_needRepair");
		dictionary.setObjectforKey(NSNumber.numberWithBool(m_isActive), "m_isActive");
		dictionary.setObjectforKey(NSNumber.numberWithBool(m_isEquipped), "m_isEquipped");
		dictionary.setObjectforKey(NSNumber.numberWithInt(m_numUsesRemaining), "m_numUsesRemaining");
		dictionary.setObjectforKey(m_additionalTalents, "m_additionalTalents");

        // Talents are not saved, they are constructed during init
	}

    ////-- Item functions --///

	public void onItemSlotChanged(ItemSlot slot)
	{
		m_owner = slot;
	}

	public string getAttachmentNode()
	{
		return m_template.getAttachmentNode();
	}
	public string getMeshName()
	{
		return m_template.getMeshName();
	}
	public WQEquipType getEquipType()
	{
		return m_template.getEquipType();
	}
	public WQItemSlot getItemSlot()
	{
		return m_template.getItemSlot();
	}
	public WQItemSlot getItemSlotExtra()
	{
		return m_template.getItemSlotExtra();
	}
	public WQItemQuality getItemQuality()
	{
		return m_template.getItemQuality();
	}
	public bool isConsumable()
	{
		return m_template.isConsumable();
	}
    public bool canHaveRunes()
    {
        return m_template.canHaveRunes();
    }
	public bool canWarriorEquip(WQWarriorType warriorType)
	{
		return m_template.canWarriorEquip(warriorType);
	}
	public float getSpecularReflection()
	{
		return m_template.getSpecularReflection();
	}
	public string getSpoilChance()
	{
		return m_template.getSpoilChance();
	}

	public int getItemTemplateID()
	{
		return m_templateID;
	}

	public ItemTemplate getItemTemplate()
	{
		return m_template;
	}

	public string getDisplayName()
	{
		return m_template.getDisplayName();
	}

	/// <summary>
	/// Builds tooltip text in this order: a damage line, then per-talent feature lines, then the
	/// template description, then a uses note chosen by equip type. retDamage is overwritten for
	/// each talent that reports bounds, so only the last such talent's damage appears.
	/// </summary>
	public string generateGameplayDescription()
	{
		string retDamage = string.Empty;
		string retText = string.Empty;
        string initText = m_template.getDescription();
        string langString;
        foreach (var talent in m_talentList)
		{
			// A value of -1 means this talent reported no damage bounds, so it produces no damage
			// line.
			int minDamage = -1;
			int maxDamage = -1;

			if (talent.getNameIUnitTalent() == UnitSkillAttackMeleeST.getNameStatic())
			{
				UnitSkillAttackMeleeST talentMeleeST = (UnitSkillAttackMeleeST)talent;
				talentMeleeST.getDamageBounds(ref minDamage, ref maxDamage);

				string naturalCriticalBonus = talentMeleeST.getNatural6HitBonusDamage();
				if (naturalCriticalBonus != null && naturalCriticalBonus.Length > 0)
				{
					retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("CRITICAL_CHANCE") });
				}

				int ignoreArmourChance = talentMeleeST.getChanceToIgnoreArmour();
                int ignoreToughnessChance = talentMeleeST.getChanceToIgnoreToughness();

				// Toughness-ignore takes precedence over armour-ignore. Only when neither chance
				// is set does the flat ignore value decide: above 100 reads as all armour, and any
				// other non-zero value as some armour.
				if (ignoreToughnessChance > 0)
				{
					retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("CHANCE_TO_IGNORE_TOUGHNESS") });
				}
				else if (ignoreArmourChance > 0)
				{
					retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("CHANCE_TO_IGNORE_ARMOUR") });
				}
				else
				{
					ignoreArmourChance = talentMeleeST.getIgnoresArmour();
					if (ignoreArmourChance > 100)
					{
						retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("ALWAYS_IGNORE_ALL_ARMOUR") });
					}
					else if (ignoreArmourChance != 0)
					{
						retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("ALWAYS_IGNORE_SOME_ARMOUR") });
					}
				}

				int chanceToAttackTwice = talentMeleeST.getBonusAttackChance();
				if (chanceToAttackTwice > 0)
				{
					retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("CHANCE_BONUS_ATTACK") });
				}

				int toughnessTrigger = talentMeleeST.getHighToughnessTrigger();
				// A trigger of exactly 1000 prints nothing; any other value is printed after its
				// label.
				if (toughnessTrigger != 1000)
				{
					retText += NSString.stringWithFormat("% %i\n", new object[] { Localisation.GetLocalisedString("HIGH_TOUGHNESS_TRIGGER"),toughnessTrigger });
				}

				float goldMultiplier = talentMeleeST.getGoldFromKillsMultiplier();
				if (goldMultiplier > 1)
				{
                    langString = Localisation.GetLocalisedString("GOLD_MULTIPLIER");
					// Shown with one decimal, e.g. a multiplier of 1.5 appends " x1.5".
					retText = retText + langString + " x" + goldMultiplier.ToString("f1") + "\n";
				}


				int strengthMultiplier = talentMeleeST.getStrengthMultiplier();
				if (strengthMultiplier == 0)
				{
					retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("IGNORES_STRENGTH") });
				}

			}
			else if (talent.respondsToIUnitTalent(IUnitSkillAttack.getNameStatic()))
			{
				IUnitSkillAttack talentMeleeST = (IUnitSkillAttack)talent;
				talentMeleeST.getDamageBounds(ref minDamage, ref maxDamage);
			}


			// Independent of the chain above, so a talent with this name also gets its bounds
			// re-read and the slam line added.
			if (talent.getNameIUnitTalent() == UnitSkillAttackMeleeSTGreatAxe.getNameStatic())
			{
				UnitSkillAttackMeleeSTGreatAxe talentMeleeST = (UnitSkillAttackMeleeSTGreatAxe)talent;
				talentMeleeST.getDamageBounds(ref minDamage, ref maxDamage);
				retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("CHANCE_TO_SLAM") });
			}

			if (talent.respondsToIUnitTalent(UnitSkillAttackRanged.getNameStatic()))
			{
				UnitSkillAttackRanged talentDetails = (UnitSkillAttackRanged)(talent);
				talentDetails.getDamageBounds(ref minDamage, ref maxDamage);
			}

			retText += GlobalMembersAbilityHelper.AutogenerateTalentDescription(talent);
			
			
			// E.g. bounds 3 and 5 give "3 - 5" followed by the damage label, while equal bounds of
			// 4 give "4" followed by the label.
			if (minDamage != -1)
			{
				if (minDamage != maxDamage)
				{
					retDamage = NSString.stringWithFormat("%i - %i %", new object[] { minDamage, maxDamage, Localisation.GetLocalisedString("TALENT_DAMAGE") });
				}
				else
				{
					retDamage = NSString.stringWithFormat("%i %", new object[] { minDamage, Localisation.GetLocalisedString("TALENT_DAMAGE") });
				}
			}
		}

		if (m_template.isVendorItem())
		{
			retText += NSString.stringWithFormat("%\n", new object[] { Localisation.GetLocalisedString("ITEM_VENDOR_DESC") });
		}

		string retVal = string.Empty;

		if (retDamage.Length > 0)
		{
			retVal += NSString.stringWithFormat("%\n", new object[] { retDamage });
		}
		if (retText.Length > 0)
		{
			retVal += NSString.stringWithFormat("%", new object[] { retText });
		}
		if (initText != null && initText.Length > 0)
		{
			retVal += NSString.stringWithFormat("%\n", new object[] { initText });
		}

		// Accessories get the consumed note only with exactly one use left; consumables get a
		// count only with more than one, e.g. 3 uses shows the count and 1 shows nothing.
		switch (getEquipType())
		{
			case WQEquipType.eWQEquipAccessory:
				if (getNumUsesRemaining() == 1)
				{
					retVal += NSString.stringWithFormat("%", new object[] { Localisation.GetLocalisedString("WHEN_CONSUMED") });
				}
				break;

			case WQEquipType.eWQEquipConsumable:
				if (getNumUsesRemaining() > 1)
				{
					retVal += NSString.stringWithFormat("%i %", new object[] { getNumUsesRemaining(), Localisation.GetLocalisedString("USES_REMAINING")});
				}
				break;

			default:
				break;
		}
		return retVal;
	}

	public string getRoleplayDescription()
	{
		return m_template.getRoleplayDescription();
	}

	public UnitTalentList getTalentList()
	{
		return m_talentList;
	}

    public NSMutableArray<int> getAdditionalTalentList()
    {
        return m_additionalTalents;
    }

	/// <summary>
	/// Applied to the live talent list and recorded by ID, so it is saved and reapplied on load.
	/// </summary>
	public void addAdditionalTalent(int talentID)
	{
		applyAdditionalTalentToTalentList(talentID);
		m_additionalTalents.addObject(talentID);
	}

	public ItemSlot getOwningItemSlot()
	{
		return m_owner;
	}
    
	public void setNumUsesRemaining(int numUses)
	{
		m_numUsesRemaining = numUses;
	}

	public int getNumUsesRemaining()
	{
		return m_numUsesRemaining;
	}

	/// <summary>
	/// Multi-use templates scale by the uses left, e.g. 10 gold with 3 uses gives 30, and with 0
	/// uses left the value is 0.
	/// </summary>
	public int getGoldValue() //Total value for all remaining uses
	{
		int goldValue = m_template.getGoldValue();

		if (!m_template.doesItemHaveMultipleUses())
		{
			return goldValue;
		}

		return goldValue * m_numUsesRemaining;
	}

    public int getGoldSellValue()
    {
        int goldSellValue = m_template.getGoldSellValue();
    
        if (!m_template.doesItemHaveMultipleUses()) 
        {
            return goldSellValue;
        }
    
        return goldSellValue * m_numUsesRemaining;
    }


	/// <summary>
	/// Does nothing if already equipped, and the flag is set before the unit call. Needs an owning
	/// slot inside an inventory, whose warrior type selects the unit in the party.
	/// </summary>
	public void equipToUnit()
	{
		if (m_isEquipped)
		{
			return;
		}

		m_isEquipped = true;

		WQWarriorType warriorType = getOwningItemSlot().getOwnerInventory().getOwningWarriorType();
		Unit owningUnit = Adventure.it().getParty().getWarriorUnit(warriorType);
		owningUnit.equipItem(this);
	}

	/// <summary>
	/// Sets only the flag; no unit is looked up or told.
	/// </summary>
	public void equipToUnitOnStartup()
	{
		m_isEquipped = true;
	}

	/// <summary>
	/// The flag is cleared even when no unit exists for the warrior type; in that case the unit is
	/// simply not told.
	/// </summary>
	public void unequipFromUnit()
	{
		if (m_isEquipped == false)
		{
			return;
		}

		m_isEquipped = false;

		WQWarriorType warriorType = getOwningItemSlot().getOwnerInventory().getOwningWarriorType();
		Unit owningUnit = Adventure.it().getParty().getWarriorUnit(warriorType);
		if (owningUnit==null)
		{
			return;
		}

		owningUnit.unequipItem(this);
	}

	public bool isEquipped()
	{
		return m_isEquipped;
	}

	/// <summary>
	/// Consumables keep their current count; every other item returns to the template maximum.
	/// </summary>
	public void resetItemUses()
	{
		if (m_template.isConsumable())
		{
			return;
		}

		m_numUsesRemaining = m_template.getMaxNumUses();
	}

	public void onItemUsed()
	{
		onItemUsedANumberOfTimes(1);
	}

	/// <summary>
	/// Templates whose maximum is below 1 never lose uses. Otherwise the count is clamped at 0,
	/// e.g. 2 uses minus 3 gives 0.
	/// </summary>
	public void onItemUsedANumberOfTimes(uint numberOfTimes)
	{
		if (m_template.getMaxNumUses() < 1)
		{
			return;
		}

		m_numUsesRemaining -= (int)numberOfTimes;

		//If number of uses has fallen to 0, this item is gone...

		if (m_numUsesRemaining < 1)
		{
			m_numUsesRemaining = 0;
			AchievementManager.it().eventTriggered(eAchievementEvent.eItemUsed, getItemTemplateID());


			// While a dungeon is active, a used-up consumable is queued for destruction. Outside a
			// dungeon it is unequipped and its slot cleared only if it was equipped; an unequipped
			// one stays in its slot with 0 uses.
			if (m_template.isConsumable())
			{
				if (Dungeon.isActive())
				{
					Dungeon.it().addItemToDestroyWhenIdle(this);
				}
				else
				{
					if (isEquipped())
					{
						unequipFromUnit();

						ItemSlot owningSlot = getOwningItemSlot();
						if (owningSlot != null)
						{
							owningSlot.clearSlotAndDeleteItem();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Damage marks the item for repair and deactivates it.
	/// </summary>
	public void onItemDamaged()
	{
		m_needsRepair = true;
		m_isActive = false;
	}


	/// <summary>
	/// Runs one query for each talent group 0 to 2 and picks a row by random modulo row count, e.g.
	/// 4 rows and a random 10 picks row 2. A group with no rows adds nothing.
	/// </summary>
	private void createTalentsFromTemplate()
	{
		for (int talentGroup = 0; talentGroup < 3; talentGroup++)
		{
			SQLResult talentResults = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents INNER JOIN linkItemTalent "
				+ "ON Talents.id=linkItemTalent.talent_id AND linkItemTalent.item_id=%i AND linkItemTalent.talent_group=%i", new object[] { m_templateID, talentGroup })));
			int talentResultRows = talentResults.getRowCount();
			if (talentResultRows > 0)
			{
				int randomTalentIndex = ((RandomNumbers.NextNumber()) % talentResultRows);
				NSMutableDictionary talentDictionary = talentResults.getSQLRow(randomTalentIndex);
				NSMutableDictionary talentEquiptDictionary = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", talentDictionary);

				IUnitTalent equiptTalent = UnitTalentFactory.it().createObject(talentEquiptDictionary);
				equiptTalent.setItemInstance(this);
				m_talentList.Add(equiptTalent);
			}
		}
	}
	/// <summary>
	/// Builds the talent from a mutable copy of its stored definition and links it to this
	/// instance, the same way the template talents are built.
	/// </summary>
	private void applyAdditionalTalentToTalentList(int talentID)
	{
		NSDictionary talentDictionary = TalentManager.it().getDictionaryForTalentWithID(talentID);
        NSMutableDictionary talentEquiptDictionary = talentDictionary.copyMutableDeep();
		IUnitTalent equiptTalent = UnitTalentFactory.it().createObject(talentEquiptDictionary);
		equiptTalent.setItemInstance(this);
		m_talentList.Add(equiptTalent);
	}

}

/*
 * Represents one character on the board, built from a mutable save dictionary that it keeps and
 * edits in place rather than copying. The constructor reads the character sheet, player type,
 * facing, talents, temporary talents, state stack and uid from that dictionary; in an active
 * dungeon it also builds the mini (the visible model and its animation), audio set, stand and
 * healthbar. Stats come from the character sheet plus the summed modifiers of status effects.
 * Talents register themselves through addTalent, which caches the move, attack, ranged and
 * power-store roles. prepareForSave writes runtime values back into the dictionary, and
 * postLoadFixup resolves the saved target uid and re-equips the inventory. Each frame, update
 * turns the facing toward the target facing, advances the state stack and mini, and retires the
 * healthbar once the death animation ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

public class Unit
{
	/// <summary>
	/// Base stats. getProperty adds status-effect modifiers on top of these values, while
	/// getUnmodifiedProperty returns them untouched.
	/// </summary>
	private CharacterSheet m_characterSheet;

	/// <summary>
	/// Number of valid leading entries in m_selectionEffectNames, filled from the mini dictionary's
	/// "selecteffects" array.
	/// </summary>
	private int m_selectionEffectCount;

	/// <summary>
	/// The unit's own save dictionary, taken from the constructor argument. prepareForSave, setName
	/// and setCharacterSheet write into it, and the "talents" and "temporarytalents" arrays are
	/// edited inside it in place.
	/// </summary>
	private NSMutableDictionary m_dictionary;

	/// <summary>
	/// Maps sound names to sound files. setAudioSet loads it whenever an animation set is applied;
	/// it stays null when there is no mini, and triggerSFX is silent in that case.
	/// </summary>
	private NSDictionary m_audioSet;

	/// <summary>
	/// The constructor may turn a remote type into a local one. The values are compared numerically
	/// elsewhere: types below 2 get easy-mode revival, and types 2 and up skip the witness handling
	/// in knockDown.
	/// </summary>
	private ePlayerType m_playerType;

	private string m_name;

	/// <summary>
	/// Group this unit belongs to, set through setOwner. getRace and knockDown dereference it.
	/// </summary>
	private UnitGroup m_owner;

	/// <summary>
	/// Null outside an active dungeon, when Mini construction throws, and after an AI unit's death
	/// cleanup in update. Several forwarding methods call into it without a null check.
	/// </summary>
	private Mini m_mini;

	/// <summary>
	/// The animation set the mini is actually using. updateMeshAndAnimation applies
	/// m_newAnimationSetName whenever that name differs from this one, then copies it here.
	/// </summary>
	private string m_currentAnimationSetName;

	/// <summary>
	/// The animation set requested by equipping or unequipping items, or null if none has been
	/// requested.
	/// </summary>
	private string m_newAnimationSetName;

	/// <summary>
	/// Current rotation about the z axis in radians. Each update steps it toward m_targetFacing.
	/// </summary>
	private float m_facing;

	/// <summary>
	/// Goal rotation. validateTargetFacing keeps it within pi of m_facing so that the unit turns
	/// the short way round.
	/// </summary>
	private float m_targetFacing;

	private float m_movementSpeed;

	/// <summary>
	/// Melee attacks left this turn. The count is refilled from the eAttacks property when the
	/// enemy turn ends, adjusted when status effects change, and zeroed on knockdown.
	/// </summary>
	private int m_attacksRemaining;

	private int m_rangedAttacksRemaining;

	/// <summary>
	/// Zeroed on each knockdown and counted up by callers through
	/// incrementNumFailedHealsWhileKnockedDown.
	/// </summary>
	private int m_numFailedHealsWhileKnockedDown;

	/// <summary>
	/// Board placement. Placement, room, adjacency and visibility queries all forward to it, and
	/// isPlaced is false while it is null.
	/// </summary>
	private IStand m_stand;

	private Unit m_target;

	/// <summary>
	/// The skill currently choosing a target. Replacing it clears the previous skill's target.
	/// </summary>
	private IUnitSkillWithTarget m_targettingSkill;

	/// <summary>
	/// Cached role references that addTalent sets and removeTalent clears. m_getHitTalent is set
	/// only by the constructor, and its absence makes isAlive always return true.
	/// </summary>
	private IUnitSkillAttack m_attackSkill;

	private IUnitSkillMove m_moveSkill;

	private UnitSkillAttackRanged m_rangedAttackSkill;

	private UnitTalentGetHit m_getHitTalent;

	private UnitTalentPowerStore m_powerStore;

	private UnitMetadata m_metadata;

	/// <summary>
	/// Present only after createHealthbar. draw renders nothing while it is null, and update
	/// disposes it once a dead unit stops animating.
	/// </summary>
	private Healthbar m_healthbar;

	/// <summary>
	/// Handle of the stunned or downed effect. stopEffect receives it by reference in standUp and
	/// prepareForDeath.
	/// </summary>
	private EffectInstance m_downedEffect;

	/// <summary>
	/// One list per talent category, indexed by the category value. Talents that have a mana cost
	/// are kept in ascending mana order, and zero-cost talents are appended at the end.
	/// </summary>
	private UnitTalentList[] m_talentCategoryLists = Arrays.InitializeWithDefaultInstances<UnitTalentList>(7);

	private UnitTalentList m_talentList = new UnitTalentList();

	/// <summary>
	/// Active status effects. Their modifiers are summed into getProperty and
	/// getToughnessIncludingArmour.
	/// </summary>
	private UnitTalentList m_statusEffects = new UnitTalentList();

	/// <summary>
	/// Item instances currently equipped. unequipEntireInventory drains it through unequipItem.
	/// </summary>
	private ItemInstanceList m_itemInstanceList = new ItemInstanceList();

	/// <summary>
	/// Effects that follow the unit; each update gives them the mini's transform.
	/// </summary>
	private EffectInstanceList m_effectInstanceList = new EffectInstanceList();

	/// <summary>
	/// Temporary talents with their end state and remaining hit count. Each entry is mirrored in
	/// the dictionary's "temporarytalents" array, which holds the talent's own dictionary object,
	/// so entries are matched by reference.
	/// </summary>
	private ListHelper<TemporaryTalentData> m_temporaryTalentList = new ListHelper<TemporaryTalentData>();

	/// <summary>
	/// Bit field behind the six bool properties below: bit 0 dirty, bit 1 dirtyMesh, bit 2
	/// dirtyAnimationSet, bit 3 displaying options, bit 4 named NPC, bit 5 idling.
	/// </summary>
	public int m_flags;

	/// <summary>
	/// Unit behaviour states. A size of 1 means only the bottom state remains, which isIdle treats
	/// as idle.
	/// </summary>
	private StateStack<IUnitState> m_stateStack = new StateStack<IUnitState>();

	/// <summary>
	/// Fixed room for three names; m_selectionEffectCount says how many are filled.
	/// </summary>
	private string[] m_selectionEffectNames = new string[3];

	/// <summary>
	/// Identifier used to save and resolve targets. Loaded from "uid" during combat, otherwise
	/// taken from the static unitID counter.
	/// </summary>
	private int m_uid;

	/// <summary>
	/// Bit 0 of m_flags. The setter clears the bit with mask -2 (every bit except bit 0) and then
	/// ORs in the new value.
	/// </summary>
	public bool m_dirty
	{
		get
		{
			return (m_flags & 1) != 0;
		}
		set
		{
			m_flags = (m_flags & -2) | (value ? 1 : 0);
		}
	}

	public bool m_dirtyMesh
	{
		get
		{
			return (m_flags & 2) != 0;
		}
		set
		{
			// Example: with m_flags = 5 (bits 0 and 2), setting true gives (5 & -3) | 2 = 7, and
			// setting false then gives 7 & -3 = 5.
			m_flags = (m_flags & -3) | ((value ? 1 : 0) << 1);
		}
	}

	public bool m_dirtyAnimationSet
	{
		get
		{
			return (m_flags & 4) != 0;
		}
		set
		{
			m_flags = (m_flags & -5) | ((value ? 1 : 0) << 2);
		}
	}

	public bool m_isDisplayingOptions
	{
		get
		{
			return (m_flags & 8) != 0;
		}
		set
		{
			m_flags = (m_flags & -9) | ((value ? 1 : 0) << 3);
		}
	}

	public bool m_isNamedNPC
	{
		get
		{
			return (m_flags & 0x10) != 0;
		}
		set
		{
			m_flags = (m_flags & -17) | ((value ? 1 : 0) << 4);
		}
	}

	public bool m_isIdling
	{
		get
		{
			return (m_flags & 0x20) != 0;
		}
		set
		{
			m_flags = (m_flags & -33) | ((value ? 1 : 0) << 5);
		}
	}

	/// <summary>
	/// Set when an AI unit's mini is destroyed while non-idle states remain stacked. isIdle then
	/// reports idle regardless of the stack.
	/// </summary>
	public bool removedAfterDeath;

	/// <summary>
	/// Next uid to hand out. It is raised past every uid loaded in combat, so fresh uids never
	/// repeat a loaded one.
	/// </summary>
	public static int unitID = 1;

	public Unit(NSMutableDictionary dict)
	{
		m_dictionary = dict;
		m_characterSheet = new CharacterSheet(this, (NSMutableDictionary)dict.objectForKey("charactersheet"));
		m_selectionEffectCount = 0;
		m_audioSet = null;
		m_playerType = (ePlayerType)dict.objectForKey("player").intValue();
		m_name = (string)dict.objectForKey("name");
		m_owner = null;
		m_metadata = null;
		m_healthbar = null;
		m_downedEffect = null;
		m_mini = null;
		m_currentAnimationSetName = null;
		m_newAnimationSetName = null;
		m_facing = dict.objectForKey("facing").floatValue();
		m_targetFacing = m_facing;
		m_movementSpeed = 3f;
		m_attacksRemaining = dict.objectForKey("attacksremaining").intValue();
		m_rangedAttacksRemaining = dict.objectForKey("rangedattacksremaining").intValue();
		m_numFailedHealsWhileKnockedDown = 0;
		m_stand = null;
		m_target = null;
		m_targettingSkill = null;
		m_attackSkill = null;
		m_moveSkill = null;
		m_rangedAttackSkill = null;
		m_getHitTalent = null;
		m_powerStore = null;
		m_flags = 0;
		int value = dict.objectForKey("csid").intValue();
		// A remote unit becomes local in single player, or in multiplayer when its "gcid" matches
		// the local player's id.
		if (m_playerType == ePlayerType.ePlayerRemote)
		{
			if (GameCenter.it().isMultiplayer())
			{
				string text = (string)dict.objectForKey("gcid");
				if (text.Equals(GameCenter.it().getLocalPlayerID()))
				{
					m_playerType = ePlayerType.ePlayerLocal;
				}
			}
			else
			{
				m_playerType = ePlayerType.ePlayerLocal;
			}
		}
		NSMutableDictionary nSMutableDictionary = (NSMutableDictionary)dict.objectForKey("metadata");
		if (nSMutableDictionary != null)
		{
			m_metadata = new UnitMetadata(nSMutableDictionary, this);
		}
		// The mini is created only in an active dungeon and only when the dictionary has a "mini"
		// entry. Its data is looked up by the character sheet id in "csid", not by that entry's
		// value.
		if (Dungeon.isActive() && dict.objectForKey("mini") != null)
		{
			NSMutableDictionary miniDictionary = GlobalMembersDungeonHelper.getMiniDictionary(value);
			if (miniDictionary != null)
			{
				setMini(miniDictionary);
				string text2 = (string)miniDictionary.objectForKey("animationset");
				// The audio set is loaded under the mini's animation set name.
				setAudioSet(text2);
				// The mini now exists, so this applies the loaded facing to its transform.
				setFacing(m_facing);
				NSArray nSArray = (NSArray)miniDictionary.objectForKey("selecteffects");
				foreach (string item in nSArray)
				{
					m_selectionEffectNames[m_selectionEffectCount] = item;
					m_selectionEffectCount++;
				}
			}
		}
		NSMutableDictionary nSMutableDictionary2 = (NSMutableDictionary)dict.objectForKey("stand");
		if (nSMutableDictionary2 != null)
		{
			m_stand = new StandST(this, nSMutableDictionary2);
		}
		getDictionary().removeObjectForKey("temptalents");
		NSArray nSArray2 = (NSArray)dict.objectForKey("talents");
		// Each talent dictionary is turned into a talent and attached to the unit. A talent
		// answering to the get-hit type becomes m_getHitTalent, which later decides wounds and
		// aliveness.
		foreach (NSMutableDictionary item2 in nSArray2)
		{
			IUnitTalent unitTalent = null;
			unitTalent = UnitTalentFactory.it().createObject(item2);
			unitTalent.addToUnit(this);
			if (unitTalent.respondsToIUnitTalent(UnitTalentGetHit.getNameStatic()))
			{
				m_getHitTalent = (UnitTalentGetHit)(object)unitTalent;
			}
		}
		// The array is taken out before its entries are re-attached. If addToUnitTemporary
		// registers through addTalentTemporary, that method starts a fresh array instead of
		// appending duplicates to the loaded one.
		NSArray nSArray3 = (NSArray)getDictionary().objectForKey("temporarytalents");
		getDictionary().removeObjectForKey("temporarytalents");
		if (nSArray3 != null)
		{
			foreach (NSMutableDictionary item3 in nSArray3)
			{
				string endState = (string)item3.objectForKey("state");
				int hitCount = item3.objectForKey("hits").intValue();
				NSMutableDictionary tDict = (NSMutableDictionary)item3.objectForKey("dict");
				IUnitTalent unitTalent2 = UnitTalentFactory.it().createObject(tDict);
				if (unitTalent2 != null)
				{
					unitTalent2.addToUnitTemporary(this, endState, hitCount);
				}
			}
			nSArray3.release();
		}
		StandST standST = (StandST)(object)m_stand;
		// A knocked-down unit whose stand has no tile gets zero wounds, so isAlive reports it as
		// dead.
		if (m_stand != null && m_stand.isKnockedDown() && standST.getTile() == null && m_getHitTalent != null)
		{
			m_getHitTalent.setWounds(0);
		}
		DictionaryValueItem dictionaryValueItem = dict.objectForKey("uid");
		// Example: loading uid 7 while unitID is 3 sets unitID to 8; a unit loaded with uid 2
		// afterwards leaves it at 8.
		if (CombatManager.isActive() && dictionaryValueItem != null)
		{
			m_uid = dictionaryValueItem.intValue();
			unitID = Mathf.Max(m_uid + 1, unitID);
			CombatManager.it().registerUnitUID(this, m_uid);
		}
		else
		{
			m_uid = unitID++;
		}
		m_targetFacing = m_facing;
		NSArray nSArray4 = (NSArray)dict.objectForKey("states");
		// Pushed from the last entry to the first, so the array's first entry ends up on top of
		// the stack.
		for (int num = nSArray4.count() - 1; num >= 0; num--)
		{
			string nameString = nSArray4[num].ToString();
			IUnitState unitState = UnitStateFactory.it().createObject(nameString);
			if (unitState != null)
			{
				unitState.addToUnit(this);
				m_stateStack.pushState(unitState);
			}
		}
		// Attack counts are refilled from properties after talents and states are attached, so
		// modifiers from those talents are included.
		m_attacksRemaining = getProperty(eCharacterProperty.eAttacks);
		m_rangedAttacksRemaining = getProperty(eCharacterProperty.eRangedAttacks);
		// Placed, knocked-down non-AI units with a nonzero max-wounds stat get the stunned effect
		// if still alive and the downed effect otherwise.
		if (isPlaced() && m_mini != null && m_stand.isKnockedDown() && m_characterSheet.getProperty(eCharacterProperty.eMaxWounds) != 0 && m_playerType != ePlayerType.ePlayerAI)
		{
			Vector4 position = m_mini.getPosition();
			if (isAlive())
			{
				m_downedEffect = EffectManager.it().triggerEffect("stunned_warrior", MathsUtils.Matrix4x4MakeTranslation(position.x, position.y, position.z));
			}
			else
			{
				m_downedEffect = EffectManager.it().triggerEffect("downed_warrior", MathsUtils.Matrix4x4MakeTranslation(position.x, position.y, position.z));
			}
		}
		// A healthbar is built only in an active dungeon, for units that have a get-hit talent and
		// are placed or in the void.
		if ((isPlaced() || isInVoid()) && Dungeon.isActive() && m_getHitTalent != null)
		{
			createHealthbar();
		}
		m_isNamedNPC = dict.objectForKey("custom_name").boolValue();
	}

	public virtual void Dispose()
	{
		if (isPlaced())
		{
			removeFromBoard();
		}
		if (m_healthbar != null)
		{
			m_healthbar.Dispose();
		}
		m_stateStack.clear(0);
		unequipEntireInventory();
		m_statusEffects.clear();
		int num = 0;
		foreach (IUnitTalent item in m_talentList)
		{
			item.onDestroy();
			m_talentList[num] = null;
			num++;
		}
		if (m_mini != null)
		{
			m_mini.Dispose();
		}
		if (m_stand != null)
		{
			m_stand.Dispose();
		}
		if (m_metadata != null)
		{
			m_metadata.Dispose();
		}
		m_dictionary.release();
		m_audioSet.release();
	}

	public void createHealthbar()
	{
		// Built at most once. The healthbar row joined to this unit's character sheet id is read,
		// and only the first row is used.
		if (m_healthbar == null)
		{
			int value = getDictionary().objectForKey("csid").intValue();
			SQLResult sQLResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Healthbars INNER JOIN CharacterSheets ON CharacterSheets.healthbar_id=Healthbars.id AND CharacterSheets.id=%i", value)));
			NSDictionary sQLRow = sQLResult.getSQLRow(0);
			m_healthbar = new Healthbar(this, sQLRow);
		}
	}

	public void prepareForSave()
	{
		if (m_stand != null)
		{
			m_stand.prepareForSave();
		}
		if (m_metadata != null)
		{
			m_metadata.prepareForSave();
		}
		m_dictionary.setObjectforKey(m_stateStack.getStateArray(), "states");
		foreach (IUnitTalent item in m_talentList)
		{
			item.prepareForSave();
		}
		m_dictionary.setObjectforKey(m_uid, "uid");
		// A target uid is saved only during active combat and only while the target lives;
		// otherwise any stale "targetuid" is dropped.
		if (CombatManager.isActive() && CombatManager.it().getInCombat() && m_target != null && m_target.isAlive())
		{
			m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_target.getUID()), "targetuid");
		}
		else
		{
			m_dictionary.removeObjectForKey("targetuid");
		}
		// For dead AI units, update stores "x" and "y" when the mini is destroyed; a living unit
		// drops those keys.
		if (isAlive())
		{
			m_dictionary.removeObjectForKey("x");
			m_dictionary.removeObjectForKey("y");
		}
		m_dictionary.setObjectforKey(NSNumber.numberWithFloat(m_facing), "facing");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_rangedAttacksRemaining), "rangedattacksremaining");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_attacksRemaining), "attacksremaining");
	}

	public void postLoadFixup()
	{
		// A "targetuid" of 0 means no saved target. A nonzero uid is resolved through
		// CombatManager, so the target must already be registered there.
		int num = m_dictionary.objectForKey("targetuid").intValue();
		if (num != 0)
		{
			Unit unitFromUID = CombatManager.it().getUnitFromUID(num);
			m_target = unitFromUID;
		}
		foreach (IUnitTalent item in m_talentList)
		{
			item.postLoadFixup();
		}
		// A unit with metadata receives the inventory talent object of the party's matching
		// warrior unit, so both units reference the same inventory.
		if (m_metadata != null)
		{
			Unit warriorUnitFromAdventure = Adventure.it().getParty().getWarriorUnitFromAdventure(m_metadata.getWarriorTypeID());
			if (warriorUnitFromAdventure != null)
			{
				IUnitTalent talent = warriorUnitFromAdventure.getTalent(UnitTalentInventory.getNameStatic());
				if (talent != null)
				{
					addTalent(talent);
				}
			}
		}
		// Items are equipped after all talents are fixed up, and the mesh and animation are
		// refreshed immediately rather than at the next update.
		equipEntireInventory();
		updateMeshAndAnimation();
	}

	public void prepareForDeath()
	{
		// Stops the stunned or downed effect before the talents react to the death.
		EffectManager.it().stopEffect(ref m_downedEffect);
		foreach (IUnitTalent item in m_talentList)
		{
			item.onOwnerDeath();
		}
	}

	public NSMutableDictionary getDictionary()
	{
		return m_dictionary;
	}

	public void setOwner(UnitGroup owner)
	{
		m_owner = owner;
	}

	public UnitGroup getOwner()
	{
		return m_owner;
	}

	public void setPlayerType(ePlayerType type)
	{
		m_playerType = type;
	}

	public ePlayerType getPlayerType()
	{
		return m_playerType;
	}

	public UnitMetadata getMetadata()
	{
		return m_metadata;
	}

	public virtual void update(float timeStep)
	{
		m_dirty = false;
		if (m_mini == null)
		{
			return;
		}
		updateMeshAndAnimation();
		m_stateStack.update(timeStep);
		m_mini.update(timeStep);
		Matrix4x4 transform = getTransform();
		foreach (EffectInstance item in m_effectInstanceList)
		{
			item.setTransform(transform);
		}
		// A dead target is dropped. An idle AI unit that can move keeps turning toward a living
		// target.
		if (m_target != null && isAlive() && isPlaced())
		{
			if (!m_target.isAlive())
			{
				m_target = null;
			}
			else if (m_playerType == ePlayerType.ePlayerAI && isIdle() && getProperty(eCharacterProperty.eMovement) != 0)
			{
				setTargetFacing(GlobalMembersDungeonHelper.getFacing(this, m_target));
			}
		}
		// Turns at the mini's turn speed and clamps at the goal. Example: facing 0, target 1,
		// speed 2, step 0.3 moves to 0.6; the next step would reach 1.2, so it stops at 1.
		if (isPlaced() && m_facing != m_targetFacing)
		{
			if (m_facing < m_targetFacing)
			{
				m_facing += m_mini.getTurnSpeed() * timeStep;
				if (m_facing > m_targetFacing)
				{
					m_facing = m_targetFacing;
				}
			}
			else
			{
				m_facing -= m_mini.getTurnSpeed() * timeStep;
				if (m_facing < m_targetFacing)
				{
					m_facing = m_targetFacing;
				}
			}
			setFacing(m_facing);
		}
		if (m_healthbar != null)
		{
			// Once a dead unit has stopped animating, its healthbar goes. An AI unit also saves
			// its position into the dictionary and loses its mini, which makes the next update
			// return early.
			if (!isAlive() && !m_mini.isAnimating())
			{
				if (m_healthbar != null)
				{
					m_healthbar.Dispose();
				}
				m_healthbar = null;
				if (m_playerType == ePlayerType.ePlayerAI)
				{
					m_dictionary.setObjectforKey(NSNumber.numberWithFloat(m_mini.getPosition().x), "x");
					m_dictionary.setObjectforKey(NSNumber.numberWithFloat(m_mini.getPosition().y), "y");
					if (m_mini != null)
					{
						m_mini.Dispose();
					}
					m_mini = null;
					// States still stacked would otherwise keep isIdle false for a unit that can
					// no longer animate, so removedAfterDeath forces isIdle to report idle.
					if (m_stateStack.getSize() > 1)
					{
						Debug.LogError("Destroying unit's mini whilst states still stacked");
						removedAfterDeath = true;
					}
				}
			}
			else
			{
				m_healthbar.update(timeStep);
			}
		}
	}

	public void draw()
	{
		// State drawing and the mini are both gated on the healthbar, so units without one are not
		// drawn here.
		if (m_healthbar != null)
		{
			m_stateStack.draw();
			if (isPlaced() && m_mini != null)
			{
				m_mini.draw();
			}
		}
	}

	public void setCharacterSheet(CharacterSheet characterSheet)
	{
		// After copying, the sheet gets a fresh dictionary holding all 17 properties, keyed by
		// their index as a string ("0" to "16"), and that dictionary replaces "charactersheet" in
		// the save data.
		m_characterSheet.CopyFrom(characterSheet);
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		for (int i = 0; i < 17; i++)
		{
			nSMutableDictionary.setObjectforKey(m_characterSheet.getProperty((eCharacterProperty)i), ((NSObject)NSNumber.numberWithInt(i)).stringValue());
		}
		m_characterSheet.setDictionary(nSMutableDictionary);
		m_dictionary.setObjectforKey(nSMutableDictionary, "charactersheet");
	}

	public void setMini(NSDictionary miniDict)
	{
		// A failure is logged and leaves m_mini unchanged, which is null when this is called from
		// the constructor.
		try
		{
			m_mini = new Mini(this, miniDict);
		}
		catch (Exception ex)
		{
			Debug.LogError("Error creating mini for " + m_name + ": " + ex.ToString());
		}
	}

	public void onDungeonStateChangedFrom(string stateName)
	{
		// Iterates over a copy, so talents may add or remove talents during the callback.
		IUnitTalent[] array = m_talentList.ToArray();
		IUnitTalent[] array2 = array;
		foreach (IUnitTalent unitTalent in array2)
		{
			unitTalent.onDungeonStateChangedFrom(stateName);
		}
		// Each temporary talent whose end state is the state being left loses one hit. At zero it
		// is removed from the save array, the unit and the list, and j is not advanced because
		// RemoveAt shifts the next entry into slot j. Example: 2 hits on state "X" becomes 1 on
		// the first exit and is removed on the second.
		if (!m_temporaryTalentList.empty())
		{
			NSMutableArray nSMutableArray = (NSMutableArray)getDictionary().objectForKey("temporarytalents");
			int j = 0;
			while (j < m_temporaryTalentList.Count)
			{
				TemporaryTalentData temporaryTalentData = m_temporaryTalentList[j];
				if (!stateName.Equals(temporaryTalentData.m_endState))
				{
					j++;
					continue;
				}
				temporaryTalentData.m_hitCount--;
				int num = -1;
				int count = nSMutableArray.count();
				// The save entry is found by reference, comparing its "dict" to the talent's own
				// dictionary.
				for (int k = 0; k < count; k++)
				{
					NSMutableDictionary nSMutableDictionary = (NSMutableDictionary)((NSDictionary)nSMutableArray[k]).objectForKey("dict");
					if (nSMutableDictionary == temporaryTalentData.m_talent.getDictionary())
					{
						num = k;
						break;
					}
				}
				if (temporaryTalentData.m_hitCount <= 0)
				{
					nSMutableArray.removeObjectAtIndex(num);
					temporaryTalentData.m_talent.removeFromUnit();
					if (temporaryTalentData.m_talent != null)
					{
						temporaryTalentData.m_talent.Dispose();
					}
					m_temporaryTalentList.RemoveAt(j);
					continue;
				}
				NSMutableDictionary nSMutableDictionary2 = (NSMutableDictionary)nSMutableArray.objectAtIndex(num);
				nSMutableDictionary2.setObjectforKey(temporaryTalentData.m_hitCount, "hits");
				j++;
			}
			// The key is removed once no temporary talents remain in the array.
			if (nSMutableArray != null && nSMutableArray.count() == 0)
			{
				getDictionary().removeObjectForKey("temporarytalents");
			}
		}
		// The rest runs only when the enemy turn ends.
		if (!(stateName == DungeonStateEnemyTurn.getNameStatic()))
		{
			return;
		}
		// The "firstattack" talent is removed permanently when the first enemy turn ends.
		UnitTalentWithValue unitTalentWithValue = (UnitTalentWithValue)(object)getTalent("firstattack");
		if (unitTalentWithValue != null)
		{
			unitTalentWithValue.removeFromUnitPermanent();
			if (unitTalentWithValue != null)
			{
				unitTalentWithValue.Dispose();
			}
		}
		// Player types below 2 on difficulty 0 get one point of healing if dead, or stand up if
		// knocked down and placed.
		if ((int)m_playerType < 2 && (int)Adventure.it().getDifficulty() == 0)
		{
			if (!isAlive())
			{
				m_getHitTalent.applyHealing(1, true);
			}
			else if (!isStanding() && isPlaced())
			{
				standUp();
			}
		}
		// Attacks are refilled for the coming turn from the current modified properties.
		m_attacksRemaining = getProperty(eCharacterProperty.eAttacks);
		m_rangedAttacksRemaining = getProperty(eCharacterProperty.eRangedAttacks);
	}

	public void onDungeonStateChangedTo(string stateName)
	{
		// Iterates over a copy so that talents may change the list during the callback.
		IUnitTalent[] array = m_talentList.ToArray();
		IUnitTalent[] array2 = array;
		foreach (IUnitTalent unitTalent in array2)
		{
			unitTalent.onDungeonStateChangedTo(stateName);
		}
	}

	public void addStatusEffect(IUnitTalent effect)
	{
		int property = getProperty(eCharacterProperty.eMovement);
		int property2 = getProperty(eCharacterProperty.eAttacks);
		int property3 = getProperty(eCharacterProperty.eRangedAttacks);
		m_statusEffects.Add(effect);
		int property4 = getProperty(eCharacterProperty.eMovement);
		int num = getStepsRemaining() + (property4 - property);
		num = Mathf.Max(num, 0);
		setStepsRemaining(num);
		int property5 = getProperty(eCharacterProperty.eAttacks);
		m_attacksRemaining += property5 - property2;
		m_attacksRemaining = Mathf.Max(m_attacksRemaining, 0);
		m_attacksRemaining = Mathf.Min(m_attacksRemaining, property5);
		int property6 = getProperty(eCharacterProperty.eRangedAttacks);
		m_rangedAttacksRemaining += property6 - property3;
		m_rangedAttacksRemaining = Mathf.Max(m_rangedAttacksRemaining, 0);
		m_rangedAttacksRemaining = Mathf.Min(m_rangedAttacksRemaining, property6);
		// Outside an active dungeon, wounds are reset to the new maximum.
		if (!Dungeon.isActive() && m_getHitTalent != null)
		{
			m_getHitTalent.setWounds(getProperty(eCharacterProperty.eMaxWounds));
		}
		setDirty();
	}

	public bool isAffectedByStatusEffect(IUnitTalent effect)
	{
		return m_statusEffects.Contains(effect);
	}

	public void removeStatusEffect(IUnitTalent effect)
	{
		int property = getProperty(eCharacterProperty.eMovement);
		int property2 = getProperty(eCharacterProperty.eAttacks);
		int property3 = getProperty(eCharacterProperty.eRangedAttacks);
		if (!m_statusEffects.Contains(effect))
		{
			return;
		}
		m_statusEffects.Remove(effect);
		setDirty();
		if (isPlaced())
		{
			int property4 = getProperty(eCharacterProperty.eMovement);
			if (property4 < property)
			{
				int num = getStepsRemaining() + (property4 - property);
				num = Mathf.Max(num, 0);
				num = Mathf.Min(num, property4);
				setStepsRemaining(num);
			}
			int property5 = getProperty(eCharacterProperty.eAttacks);
			if (property5 < property2)
			{
				m_attacksRemaining += property5 - property2;
				m_attacksRemaining = Mathf.Max(m_attacksRemaining, 0);
				m_attacksRemaining = Mathf.Min(m_attacksRemaining, property5);
			}
			int property6 = getProperty(eCharacterProperty.eRangedAttacks);
			if (property6 < property3)
			{
				m_rangedAttacksRemaining += property6 - property3;
				m_rangedAttacksRemaining = Mathf.Max(m_rangedAttacksRemaining, 0);
				m_rangedAttacksRemaining = Mathf.Min(m_rangedAttacksRemaining, property6);
			}
		}
		if (!Dungeon.isActive() && m_getHitTalent != null)
		{
			m_getHitTalent.setWounds(getProperty(eCharacterProperty.eMaxWounds));
		}
	}

	public void setPosition(Vector4 newPosition)
	{
		if (m_mini != null)
		{
			m_mini.setPosition(newPosition);
		}
	}

	public void setTransform(Matrix4x4 newTransform)
	{
		m_mini.setTransform(newTransform);
		m_facing = Mathf.Asin(newTransform.m10);
		if (newTransform.m00 < 0f)
		{
			m_facing = (float)Math.PI - m_facing;
		}
		// The target facing is matched so that update does not start turning.
		m_targetFacing = m_facing;
	}

	public Matrix4x4 getTransform()
	{
		if (m_mini == null)
		{
			return Matrix4x4.identity;
		}
		return m_mini.getTransform();
	}

	public Vector4 getPosition()
	{
		if (m_mini != null)
		{
			return m_mini.getPosition();
		}
		if (m_stand == null)
		{
			return Matrix4x4.identity.GetColumn(3);
		}
		return m_stand.getPosition();
	}

	public int getAttackerPropertyModifier(eCharacterProperty property)
	{
		int num = 0;
		foreach (IUnitTalent statusEffect in m_statusEffects)
		{
			int attackerPropertyModifier = statusEffect.getAttackerPropertyModifier(property);
			num += attackerPropertyModifier;
		}
		return num;
	}

	public int getProperty(eCharacterProperty property)
	{
		int num = m_characterSheet.getProperty(property);
		if (num < 0)
		{
			return num;
		}
		int statusEffectModifier = getStatusEffectModifier(property);
		int num2 = num + statusEffectModifier;
		if (num2 < 0)
		{
			return 0;
		}
		return num2;
	}

	public int getPropertyModifier(eCharacterProperty property)
	{
		return getStatusEffectModifier(property);
	}

	public int getUnmodifiedProperty(eCharacterProperty property)
	{
		return m_characterSheet.getProperty(property);
	}

	public void setProperty(eCharacterProperty property, int newValue)
	{
		m_characterSheet.setProperty(property, newValue);
		setDirty();
	}

	public int getWounds()
	{
		if (m_getHitTalent != null)
		{
			return m_getHitTalent.getWounds();
		}
		return 0;
	}

	public int getDamageFromLastHit()
	{
		if (m_getHitTalent != null)
		{
			return m_getHitTalent.getDamageTakenFromLastHit();
		}
		return 0;
	}

	public int getLevel()
	{
		if (m_metadata == null)
		{
			return 0;
		}
		return m_metadata.getLevel();
	}

	public WQWarriorType getWarriorTypeID()
	{
		if (m_metadata == null)
		{
			return WQWarriorType.eWQWarriorNone;
		}
		return m_metadata.getWarriorTypeID();
	}

	public WQRace getRace()
	{
		if (m_metadata != null)
		{
			return m_metadata.getRace();
		}
		// Without metadata, the race comes from the owner's character sheet id, so an owner must
		// be set.
		return (WQRace)GlobalMembersDungeonHelper.getUnitRace(getOwner().getCSID());
	}

	public int getAttacksRemaining()
	{
		return m_attacksRemaining;
	}

	public int getRangedAttacksRemaining()
	{
		return m_rangedAttacksRemaining;
	}

	public void setAttacksRemaining(int attacks)
	{
		m_attacksRemaining = attacks;
		setDirty();
	}

	public void setRangedAttacksRemaining(int attacks)
	{
		m_rangedAttacksRemaining = attacks;
		setDirty();
	}

	public int getStepsRemaining()
	{
		// Units without a move skill report 0 steps and ignore setStepsRemaining.
		if (m_moveSkill != null)
		{
			return m_moveSkill.getStepsRemaining();
		}
		return 0;
	}

	public void setStepsRemaining(int steps)
	{
		if (m_moveSkill != null)
		{
			m_moveSkill.setStepsRemaining(steps);
			setDirty();
		}
	}

	public int getToughnessIncludingArmour()
	{
		int statusEffectModifier = getStatusEffectModifier(eCharacterProperty.eToughness);
		return m_characterSheet.getProperty(eCharacterProperty.eToughness) + statusEffectModifier;
	}

	public int getToughnessExcludingArmour()
	{
		return m_characterSheet.getProperty(eCharacterProperty.eToughness);
	}

	public float getMovementSpeed()
	{
		return m_movementSpeed;
	}

	public int getNumFailedHealsWhileKnockedDown()
	{
		return m_numFailedHealsWhileKnockedDown;
	}

	public void incrementNumFailedHealsWhileKnockedDown()
	{
		m_numFailedHealsWhileKnockedDown++;
	}

	public IUnitTalent getStatusEffect(string typeName)
	{
		// Returns the first status effect that answers to the type name, or null.
		foreach (IUnitTalent statusEffect in m_statusEffects)
		{
			if (statusEffect.respondsToIUnitTalent(typeName))
			{
				return statusEffect;
			}
		}
		return null;
	}

	public IUnitTalent getStatusEffectWithID(int effectID)
	{
		foreach (IUnitTalent statusEffect in m_statusEffects)
		{
			if (statusEffect.getID() == effectID)
			{
				return statusEffect;
			}
		}
		return null;
	}

	public IUnitTalent getTalent(string typeName)
	{
		foreach (IUnitTalent talent in m_talentList)
		{
			if (talent.respondsToIUnitTalent(typeName))
			{
				return talent;
			}
		}
		return null;
	}

	public IUnitTalent getTalentWithID(int talentID)
	{
		foreach (IUnitTalent talent in m_talentList)
		{
			if (talent.getID() == talentID)
			{
				return talent;
			}
		}
		return null;
	}

	public bool isOwnerOfTalent(IUnitTalent talent)
	{
		return m_talentList.Contains(talent);
	}

	/// <summary>
	/// Returns the live category list, not a copy.
	/// </summary>
	public UnitTalentList getTalentList(WQTalentCategory category)
	{
		return m_talentCategoryLists[(int)category];
	}

	public UnitTalentList getStatusEffectList()
	{
		return m_statusEffects;
	}

	public void getTalentList(string typeName, UnitTalentList talents)
	{
		foreach (IUnitTalent talent in m_talentList)
		{
			if (talent.respondsToIUnitTalent(typeName))
			{
				talents.Add(talent);
			}
		}
	}

	public void addTalentToSaveDictionary(IUnitTalent talent)
	{
		// Save entries are the talents' own dictionary objects. Removal finds the entry by
		// indexOfObject on that dictionary.
		NSMutableArray nSMutableArray = (NSMutableArray)m_dictionary.objectForKey("talents");
		nSMutableArray.addObject(talent.getDictionary());
	}

	public void removeTalentFromSaveDictionary(IUnitTalent talent)
	{
		NSMutableArray nSMutableArray = (NSMutableArray)m_dictionary.objectForKey("talents");
		int index = nSMutableArray.indexOfObject(talent.getDictionary());
		nSMutableArray.removeObjectAtIndex(index);
	}

	public void addTalentTemporary(IUnitTalent talent, string dungeonState, int hitCount)
	{
		// A hit count of zero or less becomes 1, so the talent lasts for at least one matching
		// state exit.
		if (hitCount <= 0)
		{
			hitCount = 1;
		}
		TemporaryTalentData temporaryTalentData = new TemporaryTalentData();
		temporaryTalentData.m_talent = talent;
		temporaryTalentData.m_endState = dungeonState;
		temporaryTalentData.m_hitCount = hitCount;
		m_temporaryTalentList.Add(temporaryTalentData);
		NSMutableArray nSMutableArray = (NSMutableArray)getDictionary().objectForKey("temporarytalents");
		if (nSMutableArray == null)
		{
			nSMutableArray = new NSMutableArray();
			getDictionary().setObjectforKey(nSMutableArray, "temporarytalents");
		}
		// The entry stores the talent's own dictionary under "dict", which is what the later
		// reference lookups rely on.
		nSMutableArray.addObject(NSMutableDictionary.dictionaryWithObjectsAndKeys(talent.getDictionary(), "dict", dungeonState, "state", hitCount, "hits", null));
	}

	public void addTalent(IUnitTalent talent)
	{
		m_talentList.Add(talent);
		// A category of eWQTalentCategoryLast means the talent is kept in no category list.
		if (talent.getCategory() != WQTalentCategory.eWQTalentCategoryLast)
		{
			if (talent.getManaCost() != 0)
			{
				// Inserts before the first talent with a higher mana cost, so equal costs keep the
				// order they were added in. Example: for costs [1,3,3,5], a new cost of 3 goes to
				// index 3.
				int num = 0;
				foreach (IUnitTalent item in m_talentCategoryLists[(int)talent.getCategory()])
				{
					if (talent.getManaCost() < item.getManaCost())
					{
						break;
					}
					num++;
				}
				m_talentCategoryLists[(int)talent.getCategory()].Insert(num, talent);
			}
			else
			{
				m_talentCategoryLists[(int)talent.getCategory()].Add(talent);
			}
		}
		// The else-if chain lets a talent fill at most one cached role. Only a primary attack
		// replaces m_attackSkill, and only the first ranged skill is kept.
		if (talent.respondsToIUnitTalent(IUnitSkillMove.getNameStatic()))
		{
			m_moveSkill = (IUnitSkillMove)(object)talent;
		}
		else if (talent.respondsToIUnitTalent(IUnitSkillAttack.getNameStatic()))
		{
			IUnitSkillAttack unitSkillAttack = (IUnitSkillAttack)(object)talent;
			if (unitSkillAttack.isPrimaryAttack())
			{
				if (m_attackSkill != null)
				{
					Debug.LogError("Multiple attack skills");
				}
				m_attackSkill = (IUnitSkillAttack)(object)talent;
			}
		}
		else if (m_rangedAttackSkill == null && talent.respondsToIUnitTalent(UnitSkillAttackRanged.getNameStatic()))
		{
			m_rangedAttackSkill = (UnitSkillAttackRanged)(object)talent;
		}
		else if (talent.respondsToIUnitTalent(UnitTalentPowerStore.getNameStatic()))
		{
			m_powerStore = (UnitTalentPowerStore)(object)talent;
		}
		setDirty();
	}

	public void removeTalent(IUnitTalent talent)
	{
		m_talentList.Remove(talent);
		if (talent.getCategory() != WQTalentCategory.eWQTalentCategoryLast)
		{
			m_talentCategoryLists[(int)talent.getCategory()].Remove(talent);
		}
		// The targetting skill is checked separately because a talent may hold one of these roles
		// and also be the targetting skill.
		if (talent == m_attackSkill)
		{
			m_attackSkill = null;
		}
		else if (talent == m_moveSkill)
		{
			m_moveSkill = null;
		}
		else if (talent == m_rangedAttackSkill)
		{
			m_rangedAttackSkill = null;
		}
		else if (talent == m_powerStore)
		{
			m_powerStore = null;
		}
		if (talent == m_targettingSkill)
		{
			m_targettingSkill = null;
		}
		setDirty();
	}

	public void onTalentCategoryChanged(IUnitTalent talent, WQTalentCategory newCategory)
	{
		// The talent must still report its old category when this is called, because that value
		// decides which list it is removed from.
		if (talent.getCategory() != WQTalentCategory.eWQTalentCategoryLast)
		{
			m_talentCategoryLists[(int)talent.getCategory()].Remove(talent);
		}
		if (newCategory != WQTalentCategory.eWQTalentCategoryLast)
		{
			int num = 0;
			foreach (IUnitTalent item in m_talentCategoryLists[(int)newCategory])
			{
				if (talent.getManaCost() < item.getManaCost())
				{
					break;
				}
				num++;
			}
			m_talentCategoryLists[(int)newCategory].Insert(num, talent);
		}
	}

	public void removeTemporaryTalentsWithType(string typeName)
	{
		// Candidates are entries with a null talent or a talent of the given type. An entry whose
		// save record is not found is skipped and stays in the list.
		NSMutableArray nSMutableArray = (NSMutableArray)getDictionary().objectForKey("temporarytalents");
		int i = 0;
		while (i < m_temporaryTalentList.Count)
		{
			TemporaryTalentData temporaryTalentData = m_temporaryTalentList[i];
			if (temporaryTalentData.m_talent != null && temporaryTalentData.m_talent.getNameIUnitTalent() != typeName)
			{
				i++;
				continue;
			}
			int num = -1;
			int count = nSMutableArray.count();
			for (int j = 0; j < count; j++)
			{
				NSMutableDictionary nSMutableDictionary = (NSMutableDictionary)((NSDictionary)nSMutableArray[j]).objectForKey("dict");
				if (nSMutableDictionary == temporaryTalentData.m_talent.getDictionary())
				{
					num = j;
					break;
				}
			}
			if (num < 0)
			{
				i++;
				continue;
			}
			nSMutableArray.removeObjectAtIndex(num);
			temporaryTalentData.m_talent.removeFromUnit();
			if (temporaryTalentData.m_talent != null)
			{
				temporaryTalentData.m_talent.Dispose();
			}
			// i is not advanced because the next entry moves into slot i.
			m_temporaryTalentList.RemoveAt(i);
		}
	}

	public void addEffect(EffectInstance effect)
	{
		m_effectInstanceList.Add(effect);
	}

	public void removeEffect(EffectInstance effect)
	{
		m_effectInstanceList.Remove(effect);
	}

	public void triggerSFX(string sfxName)
	{
		// Silent when there is no audio set or the set has no entry for the name.
		if (m_audioSet != null)
		{
			string text = (string)m_audioSet.objectForKey(sfxName);
			if (text != null)
			{
				AudioManager.it().playSFXAtPosition(text, eAudioChannel.eAudioChannelCharacter, getPosition());
			}
		}
	}

	public int getSelectionEffectCount()
	{
		return m_selectionEffectCount;
	}

	/// <summary>
	/// Returns the whole three-slot array; only the first getSelectionEffectCount entries are
	/// meaningful.
	/// </summary>
	public string[] getSelectionEffectNameList()
	{
		return m_selectionEffectNames;
	}

	public bool hasAnimation(string animName)
	{
		return m_mini.hasAnimation(animName);
	}

	public AnimationHandle requestAnimation(string animName, bool immediate = false, float speedMultiplier = 1f)
	{
		return m_mini.requestAnimation(animName, immediate, speedMultiplier);
	}

	public AnimationHandle getCurrentAnimation()
	{
		return m_mini.getCurrentAnimation();
	}

	public void cacheAnimation(string animName)
	{
		m_mini.cacheAnimation(animName);
	}

	public void onAnimationEvent(AnimationEvent eventVar)
	{
		// Only the top state receives animation events.
		IUnitState topState = m_stateStack.getState();
		topState.onAnimationEvent(eventVar);
	}

	public void setName(string name)
	{
		// Updates the saved name and the cached name together.
		m_dictionary.setObjectforKey(name, "name");
		m_name = name;
	}

	public string getName()
	{
		return m_name;
	}

	public IStand getStand()
	{
		return m_stand;
	}

	public void setTarget(Unit target)
	{
		m_target = target;
		if (target != null)
		{
			setTargetFacing(GlobalMembersDungeonHelper.getFacing(this, target));
		}
	}

	public Unit getTarget()
	{
		return m_target;
	}

	public bool isTurning()
	{
		return m_facing != m_targetFacing;
	}

	public bool isFacing(float facing)
	{
		// Shifts the queried angle by whole turns until it is within pi of the facing, then
		// compares with a tolerance of 0.001. Example: facing 0.1 and a query of 0.1 + 2pi is
		// reduced to 0.1 and returns true.
		while (facing - m_facing > (float)Math.PI)
		{
			facing -= (float)Math.PI * 2f;
		}
		while (m_facing - facing > (float)Math.PI)
		{
			facing += (float)Math.PI * 2f;
		}
		float num = Mathf.Abs(facing - m_facing);
		return num < 0.001f;
	}

	public bool isTargetFacing(float facing)
	{
		while (facing - m_targetFacing > (float)Math.PI)
		{
			facing -= (float)Math.PI * 2f;
		}
		while (m_targetFacing - facing > (float)Math.PI)
		{
			facing += (float)Math.PI * 2f;
		}
		float num = Mathf.Abs(facing - m_targetFacing);
		return num < 0.001f;
	}

	public void forceFacing(float newFacing)
	{
		// Also sets the target facing, so the unit snaps to the angle with no turning.
		setFacing(newFacing);
		m_targetFacing = newFacing;
	}

	public void setFacing(float newFacing)
	{
		// A NaN angle is ignored, but the transform is still rebuilt from the current facing.
		if (!float.IsNaN(newFacing))
		{
			m_facing = newFacing;
		}
		if (m_mini != null)
		{
			Vector4 column = m_mini.getTransform().GetColumn(3);
			// Rebuilds a pure z-axis rotation and keeps the mini's translation column.
			Matrix4x4 newTransform = VectorMathHelpers.Matrix4x4MakeRotation(m_facing, 0f, 0f, 1f);
			newTransform.SetColumn(3, column);
			m_mini.setTransform(newTransform);
		}
	}

	public void setTargetFacing(float facing)
	{
		// Example: facing 0.2 and target 6.0 differ by more than pi, so the target becomes 6.0 -
		// 2pi = -0.283 and the unit turns 0.483 instead of 5.8.
		m_targetFacing = facing;
		validateTargetFacing();
	}

	public float getFacing()
	{
		return m_facing;
	}

	public float getTargetFacing()
	{
		return m_targetFacing;
	}

	public void setTargettingSkill(IUnitSkillWithTarget talent)
	{
		// Setting the same skill again does nothing. Switching skills clears the previous skill's
		// target first.
		if (talent == m_targettingSkill)
		{
			return;
		}
		if (m_targettingSkill != null)
		{
			m_targettingSkill.setTarget(null);
		}
		m_targettingSkill = talent;
	}

	public IUnitSkillWithTarget getTargettingSkill()
	{
		return m_targettingSkill;
	}

	public IUnitSkillAttack getAttackSkill()
	{
		return m_attackSkill;
	}

	public UnitSkillAttackRanged getRangedAttackSkill()
	{
		return m_rangedAttackSkill;
	}

	public UnitTalentGetHit getGetHitTalent()
	{
		return m_getHitTalent;
	}

	public UnitTalentPowerStore getPowerStore()
	{
		return m_powerStore;
	}

	public Vector4 getProjectileNodePosition()
	{
		return m_mini.getProjectileNodePosition();
	}

	public DungeonRoom getAdjacentRoom()
	{
		return m_stand.getAdjacentRoom();
	}

	public bool hasMini()
	{
		return m_mini != null;
	}

	public bool hasAdjacentEnemies()
	{
		return m_stand.hasAdjacentEnemies();
	}

	public bool hasVisibleEnemies()
	{
		return m_stand.hasVisibleEnemies();
	}

	public bool hasAdjacentEmptyTile()
	{
		return m_stand.hasAdjacentEmptyTile();
	}

	public void getListOfAdjacentEnemies(UnitList unitList)
	{
		m_stand.getListOfAdjacentEnemies(unitList);
	}

	public void getListOfAdjacentFriends(UnitList unitList)
	{
		m_stand.getListOfAdjacentFriends(unitList);
	}

	public void getListOfAdjacentUnits(UnitList unitList)
	{
		m_stand.getListOfAdjacentUnits(unitList);
	}

	public void getListOfAdjacentEmptyTiles(DungeonTileList tileList)
	{
		m_stand.getListOfAdjacentTiles(tileList, false);
	}

	public void getListOfVisibleEnemies(UnitList unitList, bool includeAdjacent)
	{
		m_stand.getListOfVisibleEnemies(unitList, includeAdjacent);
	}

	public void getListOfVisibleUnits(UnitList unitList)
	{
		m_stand.getListOfVisibleUnits(unitList);
	}

	public void getListOfVisibleEmptyTiles(DungeonTileList unitList)
	{
		m_stand.getListOfVisibleEmptyTiles(unitList);
	}

	public void removeFromBoard()
	{
		m_stand.removeFromBoard();
	}

	public bool knockDown(bool forceKnockDown = false)
	{
		IUnitTalent knockedDownTalent = getTalent("knocked_down");
		if (knockedDownTalent == null)
		{
			return true;
		}
		Vector4 position = getPosition();
		UnitTalentIgnoreWounds unitTalentIgnoreWounds = (UnitTalentIgnoreWounds)(object)getTalent(UnitTalentIgnoreWounds.getNameStatic());
		if (!forceKnockDown && unitTalentIgnoreWounds != null && unitTalentIgnoreWounds.rollToIgnoreWounds())
		{
			string displayName = unitTalentIgnoreWounds.getDisplayName();
			if (displayName.Length > 0)
			{
				CombatTextManager.it().triggerCombatTextUp(getTransform().GetColumn(3), 1f, UIColor.whiteColor, 1f, displayName);
				// The ignore-wounds talent is added as a status effect only when it has a display
				// name and is not already active.
				if (!unitTalentIgnoreWounds.getActive())
				{
					addStatusEffect(unitTalentIgnoreWounds);
				}
			}
			if (isIdle())
			{
				requestAnimation("gethit", true);
			}
			m_getHitTalent.applyHealing(1, false);
			unitTalentIgnoreWounds.setActive(true);
			if (!unitTalentIgnoreWounds.getAudioName().Equals(string.Empty))
			{
				AudioManager.it().playSFXAtPosition(unitTalentIgnoreWounds.getAudioName(), eAudioChannel.eAudioChannelCharacter, position);
			}
			return false;
		}
		// Pops states until the unit is idle before playing the knockdown animation.
		while (!isIdle())
		{
			m_stateStack.popState();
		}
		if (hasAnimation("knockdown"))
		{
			requestAnimation("knockdown", true);
		}
		// A living unit gets the stunned effect. A dead unit gets the downed effect, but only if
		// placed.
		if (isAlive())
		{
			m_downedEffect = EffectManager.it().triggerEffect("stunned_warrior", MathsUtils.Matrix4x4MakeTranslation(position.x, position.y, position.z));
		}
		else if (isPlaced())
		{
			m_downedEffect = EffectManager.it().triggerEffect("downed_warrior", MathsUtils.Matrix4x4MakeTranslation(position.x, position.y, position.z));
		}
		// A knocked-down unit loses all remaining attacks for the turn.
		m_rangedAttacksRemaining = 0;
		m_attacksRemaining = 0;
		m_numFailedHealsWhileKnockedDown = 0;
		Journal.it().unlockWithPageID(15, true, false, false);
		m_stand.knockDown();
		AchievementManager.it().eventTriggered(eAchievementEvent.eUnitKnockedDown, this);
		foreach (IUnitTalent talent in m_talentList)
		{
			talent.onKnockDown();
		}
		// For player types 2 and up, the method returns here, before the witness handling.
		if ((int)m_playerType >= 2)
		{
			return true;
		}
		int count = getOwner().getUnitCount();
		// Only the first witch hunter in the owner group is considered. If it can see this unit,
		// its faith store records a knockdown when the unit is dead and a stun when it is alive.
		for (int i = 0; i < count; i++)
		{
			Unit unit = getOwner().getUnit(i);
			if (unit.getWarriorTypeID() != WQWarriorType.eWQWarriorWitchHunter)
			{
				continue;
			}
			UnitList unitList = new UnitList();
			unit.getListOfVisibleUnits(unitList);
			if (!unitList.Contains(this))
			{
				break;
			}
			UnitTalentPowerStore powerStore = unit.getPowerStore();
			if (powerStore.getNameIUnitTalent() == UnitTalentFaithStore.getNameStatic())
			{
				UnitTalentFaithStore unitTalentFaithStore = (UnitTalentFaithStore)(object)powerStore;
				if (!isAlive())
				{
					unitTalentFaithStore.onKnockdownWitnessed();
				}
				else
				{
					unitTalentFaithStore.onStunWitnessed();
				}
			}
			break;
		}
		return true;
	}

	public void standUp()
	{
		if (hasAnimation("standup"))
		{
			requestAnimation("standup", true);
		}
		m_stand.standUp();
		UnitTalentIgnoreWounds unitTalentIgnoreWounds = (UnitTalentIgnoreWounds)(object)getTalent(UnitTalentIgnoreWounds.getNameStatic());
		if (unitTalentIgnoreWounds != null && unitTalentIgnoreWounds.getActive())
		{
			removeStatusEffect(unitTalentIgnoreWounds);
			unitTalentIgnoreWounds.setActive(false);
		}
		EffectManager.it().stopEffect(ref m_downedEffect);
		setDirty();
	}

	public DungeonTile getRandomAdjacentEmptyTile()
	{
		DungeonTileList dungeonTileList = new DungeonTileList();
		getListOfAdjacentEmptyTiles(dungeonTileList);
		int num = dungeonTileList.size();
		// Returns null when no adjacent tile is empty. Otherwise the dungeon's random value modulo
		// the count picks the tile; for example, 17 with 3 tiles gives index 2.
		if (num == 0)
		{
			return null;
		}
		int index = (int)((long)Dungeon.it().rand() % num);
		return dungeonTileList[index];
	}

	public bool getPinningShown()
	{
		// Units without a move skill report pinning as already shown.
		if (m_moveSkill == null)
		{
			return true;
		}
		return m_moveSkill.getPinningShown();
	}

	public void setPinningShown()
	{
		if (m_moveSkill != null)
		{
			m_moveSkill.setPinningShown();
		}
	}

	public DungeonRoom getRoom()
	{
		if (m_stand != null)
		{
			return m_stand.getRoom();
		}
		return null;
	}

	public bool isPlaced()
	{
		return m_stand != null && m_stand.isPlaced();
	}

	public bool isIdle()
	{
		// Idle means only the bottom state remains or the unit is in the void. Otherwise
		// removedAfterDeath decides.
		if (m_stateStack.getSize() != 1 && !isInVoid())
		{
			return removedAfterDeath;
		}
		return true;
	}

	public bool isInVoid()
	{
		return m_stateStack.getState().getNameIUnitTalent() == UnitStateInVoid.getNameStatic();
	}

	public bool isPinned()
	{
		if (m_moveSkill != null)
		{
			return m_moveSkill.isPinned();
		}
		// A unit without a move skill counts as pinned.
		return true;
	}

	public bool isAlive()
	{
		// Alive means at least one wound remains; a unit without a get-hit talent is always alive.
		if (m_getHitTalent != null)
		{
			return m_getHitTalent.getWounds() > 0;
		}
		return true;
	}

	public bool isStanding()
	{
		if (isPlaced())
		{
			return !m_stand.isKnockedDown();
		}
		return false;
	}

	public bool isDisplayingOptions()
	{
		return m_isDisplayingOptions;
	}

	public bool isdisplayingNonAutomaticOptions()
	{
		foreach (IUnitTalent talent in m_talentList)
		{
			if (!talent.displayAutomatically() && talent.isDisplayingOptions())
			{
				return true;
			}
		}
		return false;
	}

	public bool isNamedNPC()
	{
		return m_isNamedNPC;
	}

	public virtual void startDisplayingOptions(IUnitTalent talent)
	{
		m_isDisplayingOptions = true;
		talent.startDisplayingOptions();
	}

	public virtual void startDisplayingOptions()
	{
		// The flag is set even when the unit is not standing, but then no talent is shown. Manual
		// talents only calculate their options, while automatic ones start displaying if they are
		// not already.
		m_isDisplayingOptions = true;
		if (!isStanding())
		{
			return;
		}
		foreach (IUnitTalent talent in m_talentList)
		{
			if (!talent.displayAutomatically())
			{
				talent.calculateOptions();
			}
			else if (!talent.isDisplayingOptions())
			{
				talent.startDisplayingOptions();
			}
		}
	}

	public string getActionString(Vector4 worldPos)
	{
		// Returns the localised action of the first displaying talent that has one for the
		// position, or null.
		foreach (IUnitTalent talent in m_talentList)
		{
			if (!talent.isDisplayingOptions())
			{
				continue;
			}
			string action = talent.getActionForTile(worldPos);
			if (action != null)
			{
				return Localisation.GetLocalisedString(action);
			}
		}
		return null;
	}

	public virtual void stopDisplayingOptions()
	{
		foreach (IUnitTalent talent in m_talentList)
		{
			talent.stopDisplayingOptions();
		}
		m_isDisplayingOptions = false;
	}

	public void pushState(IUnitState newState)
	{
		// Any displayed options are cleared before the new state takes over. A state owned by
		// another unit is attached to this one first.
		stopDisplayingOptions();
		if (newState.getOwner() != this)
		{
			newState.addToUnit(this);
		}
		m_stateStack.pushState(newState);
		setDirty();
	}

	/// <summary>
	/// Both overloads ignore their argument and pop whatever state is on top.
	/// </summary>
	public void popState(IUnitState topState)
	{
		popTopState();
	}

	public void popState(string topState)
	{
		popTopState();
	}

	public IUnitState getTopState()
	{
		return m_stateStack.getState();
	}

	public bool isTopState(IUnitState state)
	{
		return m_stateStack.getState() == state;
	}

	public bool isTopState(string topState)
	{
		return m_stateStack.getState().getNameIUnitTalent() == topState;
	}

	public bool onTap(Vector4 worldPos)
	{
		bool result = false;
		// Every displaying talent gets the tap; the result is true if any of them handled it.
		foreach (IUnitTalent talent in m_talentList)
		{
			if (talent.isDisplayingOptions() && talent.onTap(worldPos))
			{
				result = true;
			}
		}
		return result;
	}

	public void equipEntireInventory()
	{
		UnitTalentInventory unitTalentInventory = (UnitTalentInventory)(object)getTalent(UnitTalentInventory.getNameStatic());
		if (unitTalentInventory == null)
		{
			return;
		}
		// Walks the inventories for quality values from the first up to 3, and equips and
		// registers every slot item flagged as equipped.
		for (WQItemQuality wQItemQuality = WQItemQuality.eWQItemQualityFirst; (int)wQItemQuality < 4; wQItemQuality++)
		{
			InventoryFixedSize inventory = unitTalentInventory.getInventory(wQItemQuality);
			for (int i = 0; i < inventory.getTotalSlots(); i++)
			{
				ItemInstance itemInSlot = inventory.getItemInSlot(i);
				if (itemInSlot != null && itemInSlot.isEquipped())
				{
					equipItem(itemInSlot);
					unitTalentInventory.registerEquippedItem(itemInSlot);
				}
			}
		}
	}

	public void unequipEntireInventory()
	{
		// Relies on unequipItem removing the front item; otherwise this loop would not end.
		while (!m_itemInstanceList.empty())
		{
			unequipItem(m_itemInstanceList.front());
		}
	}

	public void equipItem(ItemInstance item)
	{
		// The item's talents are attached first. If options are showing, the item's automatic
		// talents start displaying at once.
		m_itemInstanceList.Add(item);
		UnitTalentList talentList = item.getTalentList();
		foreach (IUnitTalent item2 in talentList)
		{
			item2.addToUnit(this);
			if (m_isDisplayingOptions && item2.displayAutomatically())
			{
				item2.startDisplayingOptions();
			}
		}
		// Outside an active dungeon, only the talents change, with no mesh or animation work.
		if (!Dungeon.isActive())
		{
			return;
		}
		WQEquipType equipType = item.getEquipType();
		if (m_mini.doesMeshRequireRegenerationOnSlotChange(equipType))
		{
			m_dirtyMesh = true;
		}
		// When this equip type has an animation set modifier, the mini dictionary entry under that
		// key becomes the requested set. It is flagged dirty only when it differs from the current
		// set.
		string animationSetNameModifier = Database.it().getAnimationSetNameModifier(item.getEquipType());
		if (animationSetNameModifier != null)
		{
			string text = (string)m_mini.getDictionary().objectForKey(animationSetNameModifier);
			m_newAnimationSetName = text;
			if (text != m_currentAnimationSetName)
			{
				m_dirtyAnimationSet = true;
			}
			else
			{
				m_dirtyAnimationSet = false;
			}
		}
		if (item.getMeshName() != null)
		{
			RenderableInstanceMesh renderableInstanceMesh = GlobalMembersDungeonHelper.createRenderableInstanceMeshForKitPart(item.getMeshName());
			renderableInstanceMesh.setSpecularStrength(item.getSpecularReflection());
			m_mini.attachRenderableToNode(item.getAttachmentNode(), renderableInstanceMesh);
		}
	}

	public void unequipItem(ItemInstance item)
	{
		UnitTalentList talentList = item.getTalentList();
		foreach (IUnitTalent item2 in talentList)
		{
			if (m_isDisplayingOptions)
			{
				item2.stopDisplayingOptions();
			}
			item2.removeFromUnit();
		}
		m_itemInstanceList.Remove(item);
		if (!Dungeon.isActive())
		{
			return;
		}
		// Removing the melee weapon reverts the request to the mini's base "animationset".
		if (item.getItemSlot() == WQItemSlot.eWQItemSlotMeleeWeapon)
		{
			string text = (string)m_mini.getDictionary().objectForKey("animationset");
			m_newAnimationSetName = text;
			if (text != m_currentAnimationSetName)
			{
				m_dirtyAnimationSet = true;
			}
			else
			{
				m_dirtyAnimationSet = false;
			}
		}
		WQEquipType equipType = item.getEquipType();
		if (m_mini.doesMeshRequireRegenerationOnSlotChange(equipType))
		{
			m_dirtyMesh = true;
		}
		// Armour items and items without a mesh leave the node's attached meshes in place.
		if (item.getEquipType() != WQEquipType.eWQEquipArmour && item.getMeshName() != null)
		{
			m_mini.destroyMeshAtNode(item.getAttachmentNode());
		}
	}

	public void setIsIdling(bool on)
	{
		m_isIdling = on;
	}

	public bool isIdling()
	{
		return m_isIdling;
	}

	public void setDirty()
	{
		m_dirty = true;
	}

	public bool getDirty()
	{
		return m_dirty;
	}

	private void equipAllAttachableItems()
	{
		UnitTalentInventory unitTalentInventory = (UnitTalentInventory)(object)getTalent(UnitTalentInventory.getNameStatic());
		if (unitTalentInventory != null)
		{
			// Only these four slots are handled, each through the item the inventory reports as
			// equipped there.
			WQItemSlot[] array = new WQItemSlot[4]
			{
				WQItemSlot.eWQItemSlotMeleeWeapon,
				WQItemSlot.eWQItemSlotRangedWeapon,
				WQItemSlot.eWQItemSlotHelmet,
				WQItemSlot.eWQItemSlotOffhand
			};
			for (int i = 0; i < 4; i++)
			{
				ItemInstance itemEquipped = unitTalentInventory.getItemEquipped(array[i]);
				if (itemEquipped != null)
				{
					equipItem(itemEquipped);
				}
			}
		}
	}

	private void unequipAllAttachableItems()
	{
		UnitTalentInventory unitTalentInventory = (UnitTalentInventory)(object)getTalent(UnitTalentInventory.getNameStatic());
		if (unitTalentInventory != null)
		{
			WQItemSlot[] array = new WQItemSlot[4]
			{
				WQItemSlot.eWQItemSlotMeleeWeapon,
				WQItemSlot.eWQItemSlotRangedWeapon,
				WQItemSlot.eWQItemSlotHelmet,
				WQItemSlot.eWQItemSlotOffhand
			};
			for (int i = 0; i < 4; i++)
			{
				ItemInstance itemEquipped = unitTalentInventory.getItemEquipped(array[i]);
				if (itemEquipped != null)
				{
					unequipItem(itemEquipped);
				}
			}
		}
	}

	private void updateMeshAndAnimation()
	{
		// Mesh regeneration takes priority; a pending animation set change waits for a later call.
		// The meshes are rebuilt from the equipped armour, helmet and ranged ammunition template
		// ids, in that order.
		if (m_dirtyMesh)
		{
			UnitTalentInventory unitTalentInventory = (UnitTalentInventory)(object)getTalent(UnitTalentInventory.getNameStatic());
			if (unitTalentInventory != null)
			{
				NSMutableArray nSMutableArray = new NSMutableArray();
				ItemInstance itemEquipped = unitTalentInventory.getItemEquipped(WQItemSlot.eWQItemSlotArmour);
				ItemInstance itemEquipped2 = unitTalentInventory.getItemEquipped(WQItemSlot.eWQItemSlotHelmet);
				ItemInstance itemEquipped3 = unitTalentInventory.getItemEquipped(WQItemSlot.eWQItemSlotRangedAmmunition);
				if (itemEquipped != null)
				{
					nSMutableArray.addObject(itemEquipped.getItemTemplateID());
				}
				if (itemEquipped2 != null)
				{
					nSMutableArray.addObject(itemEquipped2.getItemTemplateID());
				}
				if (itemEquipped3 != null)
				{
					nSMutableArray.addObject(itemEquipped3.getItemTemplateID());
				}
				m_mini.generateMeshesFromItemArray(nSMutableArray);
			}
			m_dirtyMesh = false;
		}
		else if (m_newAnimationSetName != m_currentAnimationSetName)
		{
			m_mini.setAnimationSet(m_newAnimationSetName);
			setAudioSet(m_newAnimationSetName);
			if (m_stand.isKnockedDown())
			{
				m_mini.requestAnimation("knockdown_idle", true, 1f);
			}
			else
			{
				m_mini.requestAnimation("idle", true, 1f);
			}
			m_currentAnimationSetName = m_newAnimationSetName;
		}
	}

	private void setAudioSet(string audioSetName)
	{
		// Loads the audio set file found under the given name with the "audioset" type.
		string filePath = AssetManager.getFilePath(audioSetName, "audioset");
		m_audioSet = NSDictionary.dictionaryWithContentsOfFile(filePath);
	}

	private int getStatusEffectModifier(eCharacterProperty property)
	{
		// Sums every status effect's modifier for the property; the result is 0 when there are
		// none.
		int num = 0;
		foreach (IUnitTalent statusEffect in m_statusEffects)
		{
			int propertyModifier = statusEffect.getPropertyModifier(property);
			num += propertyModifier;
		}
		return num;
	}

	private void validateTargetFacing()
	{
		// Moves the target by whole turns until it is within pi of the current facing.
		while (m_targetFacing - m_facing > (float)Math.PI)
		{
			m_targetFacing -= (float)Math.PI * 2f;
		}
		while (m_facing - m_targetFacing > (float)Math.PI)
		{
			m_targetFacing += (float)Math.PI * 2f;
		}
	}

	private void popTopState()
	{
		m_stateStack.popState();
		// When only the bottom state remains, idling is cleared and an active player turn is told
		// that the unit is idle again.
		if (m_stateStack.getSize() == 1)
		{
			m_isIdling = false;
			DungeonState state = Dungeon.it().getState();
			if (state.getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic())
			{
				DungeonStatePlayerTurn dungeonStatePlayerTurn = (DungeonStatePlayerTurn)(object)state;
				dungeonStatePlayerTurn.onUnitReturnedToIdle(this);
			}
		}
		setDirty();
	}

	public int getUID()
	{
		return m_uid;
	}

	public void clearWaaaghTargets()
	{
		foreach (IUnitTalent talent in m_talentList)
		{
			// Clears affected targets on every Waaagh skill the unit holds.
			if (talent is UnitSkillWaaagh)
			{
				((UnitSkillWaaagh)(object)talent).clearAffectedTargets();
			}
		}
	}

	/// <summary>
	/// A temporary talent with the dungeon state whose exit consumes its hits.
	/// </summary>
	private class TemporaryTalentData
	{
		public IUnitTalent m_talent;

		public string m_endState;

		/// <summary>
		/// Matching state exits left before the talent is removed; it starts at 1 or more.
		/// </summary>
		public int m_hitCount;
	}
}

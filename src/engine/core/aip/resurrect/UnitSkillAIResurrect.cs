/*
 * Lets an AI unit bring dead units back onto the board in its own room. canBeTriggered allows use
 * only when getUnitToResurrect finds a dead unit in an AI group whose CSID matches one of three
 * configured values. performMechanic pushes the skill as a state, and onPush rolls how many units
 * to raise from a dice string; it then either starts the animation or, on a result of zero or
 * less, ends at once. The first animation event calls resurrect that many times and frames the
 * camera on the owner and the furthest spawn; the second pops the state and reports the mechanic
 * done.
 */
using System;
using UnityEngine;

public class UnitSkillAIResurrect : IUnitSkill
{
	/// <summary>
	/// Number of configured CSIDs that getUnitToResurrect searches; it matches the size of
	/// m_CSIDAvailable and the keys csid1 to csid3.
	/// </summary>
	private const int c_csidCount = 3;

	private string m_animation;
	/// <summary>
	/// Dice string that onPush rolls into m_resurrectionAmountThisTurn.
	/// </summary>
	private string m_resurrectionAmount;
	private bool m_triggered;
	private int m_resurrectionAmountThisTurn;
	private int[] m_CSIDAvailable = new int[3];
	/// <summary>
	/// Spawn position furthest from the owner in the current use; it starts each use at the owner's
	/// position.
	/// </summary>
	private Vector4 m_furthestResurrectedTarget = new Vector4();

	public UnitSkillAIResurrect(NSMutableDictionary dict) : base(dict)
	{
		m_animation = (string)dict.objectForKey("animation");
		m_resurrectionAmount = (string)dict.objectForKey("resurrect_amount");
		m_triggered = false;
		// The keys csid1 to csid3 come from SQL columns p4 to p6 through
		// convertSQLDictionaryToGameDictionary.
		m_CSIDAvailable[0] = dict.objectForKey("csid1").intValue();
		m_CSIDAvailable[1] = dict.objectForKey("csid2").intValue();
		m_CSIDAvailable[2] = dict.objectForKey("csid3").intValue();
	
	}

	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary mainDict = new NSMutableDictionary();
		mainDict.setObjectforKey(getNameStatic(), "name");

		// required
		int index = 0;

		// pindex is zero-based and corresponds to columns p1 to p6; the three CSID entries share a
		// name and tooltip and differ only in pindex.
		NSMutableDictionary required = new NSMutableDictionary();
	
		// 0
		NSMutableDictionary d0 = new NSMutableDictionary();
		d0.setObjectforKey("Animation", "name");
		d0.setObjectforKey("animation to play, plays atack if 0", "tooltip");
		d0.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d0.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d0.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d0, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 1
		NSMutableDictionary d1 = new NSMutableDictionary();
		d1.setObjectforKey("Race ID", "name");
		d1.setObjectforKey("what race of units to resurrect", "tooltip");
		d1.setObjectforKey(NSNumber.numberWithInt(0), "type");
		d1.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d1.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d1, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 2
		NSMutableDictionary d2 = new NSMutableDictionary();
		d2.setObjectforKey("# Resurecctions", "name");
		d2.setObjectforKey("Dice Maths", "tooltip");
		d2.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d2.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d2, NSNumber.numberWithInt(index).stringValue());
		++index;	
		
		// 3
		NSMutableDictionary d3 = new NSMutableDictionary();
		d3.setObjectforKey("CSID", "name");
		d3.setObjectforKey("unit able to resurrect", "tooltip");
		d3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d3.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d3.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d3, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 4
		NSMutableDictionary d4 = new NSMutableDictionary();
		d4.setObjectforKey("CSID", "name");
		d4.setObjectforKey("unit able to resurrect", "tooltip");
		d4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d4.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d4.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d4, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 5
		NSMutableDictionary d5 = new NSMutableDictionary();
		d5.setObjectforKey("CSID", "name");
		d5.setObjectforKey("unit able to resurrect", "tooltip");
		d5.setObjectforKey(NSNumber.numberWithInt(2), "type");
		d5.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		d5.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(d5, NSNumber.numberWithInt(index).stringValue());
		++index;	

		mainDict.setObjectforKey(required, "required");
		
		// optional 
		NSMutableDictionary optional = new NSMutableDictionary();
		mainDict.setObjectforKey(optional, "optional");

		return mainDict;
	}

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		// DB namespace
		DictionaryValueItem databaseID = sql.objectForKey("id");
		if(databaseID != null)
			dict.setObjectforKey(databaseID, "id");
		
		// type - the className to load
		DictionaryValueItem typeName = sql.objectForKey(typeIdentifier);
		if(typeName != null)
			dict.setObjectforKey(typeName, "type");
		
		// variables
		int i = 1;
        // Columns p1 to p6 map in order to animation, race_id, resurrect_amount and csid1 to
        // csid3; a missing column leaves its key out.
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (animation != null)
            dict.setObjectforKey(animation, "animation");
		++i;
		NSObject race = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (race != null)
            dict.setObjectforKey(race, "race_id");
		++i;
		NSObject res_amount = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (res_amount != null)
            dict.setObjectforKey(res_amount, "resurrect_amount");
		++i;
		NSObject csid1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (csid1 != null)
            dict.setObjectforKey(csid1, "csid1");
		++i;
		NSObject csid2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (csid2 != null)
            dict.setObjectforKey(csid2, "csid2");
		++i;
		NSObject csid3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (csid3 != null)
            dict.setObjectforKey(csid3, "csid3");
		++i;

		return dict;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAIResurrect(dict);
	}	

	public static string getNameStatic()
	{
		return "ai_resurrect";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()) == true)
			return true;
		
		return(base.IUnitTalentRespondsToIUnitTalent(typeName));
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
    public override bool onTap(Vector4 worldPos)
    {
		return false;
	}
	
	public override void calculateOptions() { }
	
	public override void startDisplayingOptions()
	{
		getOwner().requestAnimation(m_animation, false, 1.0f);
		base.startDisplayingOptions();
	}
	public override void stopDisplayingOptions()
	{
		base.stopDisplayingOptions();
	}
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// on second animtion event exit state, we're done!
		if(m_triggered == true)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;		
		}
		
		
		m_furthestResurrectedTarget = getOwner().getPosition();	// hack to pan camera, make sure don;t go off screen
		// Each pass searches again. A pass that finds no dead unit, no get-hit talent or no empty
		// tile returns without raising anyone, so fewer units than rolled may come back.
		for(int i = 0; i < m_resurrectionAmountThisTurn; ++i)
		{
			resurrect();
		}

		// Frames the owner and the furthest spawn recorded by resurrect during the loop.
		ELROREL.Camera.getActiveCamera().frameDropgameLocations(getOwner().getPosition(), m_furthestResurrectedTarget, 0.5f, 3.0f);


		// Set after raising, so the next animation event ends the state.
		m_triggered = true;
	}
	
	public override bool canBeTriggered()
	{
		Unit unitToResurrect = getUnitToResurrect();
		
		// The search runs again on each call; nothing is cached.
		return (unitToResurrect != null);
	}
	
    public override void performMechanic()
    {
		getOwner().pushState(this);
	}
	
    public override void onPush()
    {
		base.onPush();
		
		// Rolled once per use; for example, a roll of 2 gives two resurrect calls on the first
		// animation event.
		m_resurrectionAmountThisTurn = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_resurrectionAmount, DiceRollMode.eDiceRollResult);
		
		// A result of zero or less shows the name in red and ends the state at once, since no
		// animation was requested and no event will arrive to end it.
		if(m_resurrectionAmountThisTurn > 0)
		{
			getOwner().requestAnimation(m_animation, false, 1.0f);
			m_triggered = false;
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, getDisplayName());
		}
		else
		{
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.redColor, 1, getDisplayName());
			// needs to pop and perform here.
			getOwner().popState(this);
			onMechanicPerformed();
		}
	}
	
	
	private void resurrect()
	{
		Unit unitToRes = getUnitToResurrect();
		if(unitToRes == null)
			return;
		
		if(unitToRes.getGetHitTalent() == null)
			return;
		
		// The spawn tile is any empty tile in the owner's room, not where the unit died; with none
		// free the unit is left unchanged.
		DungeonRoom room = getOwner().getRoom();
		DungeonTile tileToSpawnOn = room.getRandomEmptyTile();
		if(tileToSpawnOn == null)
			return;
		
		
		unitToRes.removedAfterDeath = false;
		
		unitToRes.createHealthbar();
		// Heals by the unit's full max wounds property.
		unitToRes.getGetHitTalent().applyHealing(unitToRes.getProperty(eCharacterProperty.eMaxWounds), false);
		// retain CSID
		int csid = unitToRes.getDictionary().objectForKey("csid").intValue();
		// A unit whose dictionary csid is 0 skips the mini reset, the new facing, AI controller
		// registration and combat report removal, but is still animated and placed.
		if(csid != 0)
		{
			NSMutableDictionary miniDict = GlobalMembersDungeonHelper.getMiniDictionary(csid);
			if(miniDict != null)
			{
				unitToRes.setMini(miniDict);
			}
			
			// Facing is rand() % 6283 divided by 1000, which gives a value from 0 to 6.282; for
			// example, a rand of 7000 leaves 717, giving 0.717.
			unitToRes.forceFacing((float)(Dungeon.it().rand()%6283)/1000.0f);
		
			// add to unit group
			UnitGroup unitGroupToRes = unitToRes.getOwner();
			if(unitGroupToRes != null)
			{
				// The unit is added to its group's AI controller only when both the group and the
				// controller exist.
				UnitGroupAIController aiController = unitToRes.getOwner().getAIController();
				if(aiController != null)
				{
					aiController.addUnit(unitToRes);
				}
			}
		
			// remove unit from the combat report which will stop all downstream effects
			CombatManager.it().removeKilledUnitFromCombatReportsWithCSID(csid);
		}
				
		unitToRes.requestAnimation("resurrect", true, 1.0f);
		StandST unitStand = (StandST)unitToRes.getStand();
		unitStand.placeOnBoard(tileToSpawnOn);	// remaining placement happens after animation completed
		
		// Keeps whichever of the new tile and the current furthest point lies further from the
		// owner in 2D; for example, tiles at distances 3 and then 5 leave the tile at distance 5
		// stored.
		float sourceToSpawn = VectorMathHelpers.Vector2Distance(getOwner().getPosition(), tileToSpawnOn.getPosition());
		float sourceToReal = VectorMathHelpers.Vector2Distance(getOwner().getPosition(), m_furthestResurrectedTarget);
		if(sourceToSpawn > sourceToReal)
			m_furthestResurrectedTarget = tileToSpawnOn.getPosition();
		
	}
	
	/// <summary>
	/// Scans unit groups in order and returns the first dead unit of the first qualifying group, or
	/// null if none is found.
	/// </summary>
	private Unit getUnitToResurrect()
	{
		Unit unitToRes = null;
		
		Dungeon d = Dungeon.it();
		for(int i = 0, s = Dungeon.it().getUnitGroupCount(); i < s; ++i)
		{
			UnitGroup unitGroup = d.getUnitGroup(i);
			if(unitGroup == null)
				continue;
			
			Unit lead = unitGroup.getUnit(0);
			if(lead.getPlayerType() != ePlayerType.ePlayerAI)
				continue;
			
			bool correctCSID = false;
			// A group qualifies if its CSID equals any of the three configured values.
			for(int j = 0; j < c_csidCount; ++j)
			{
				if(unitGroup.getCSID() == m_CSIDAvailable[j])
				{
					correctCSID = true;
					break;
				}
			}
			
			if(correctCSID == false)
				continue;

			for(int j = 0, k = unitGroup.getUnitCount(); j < k; ++j)
			{
				Unit unit = unitGroup.getUnit(j);
				
				// Only the first dead unit in a group is taken.
				if(unit.isAlive() == false)
				{
					unitToRes = unit;	
					break;
				}
			}
			// can't find a unit to res in this group - try the next one
			if(unitToRes != null)
				break;			
		}
		
		return unitToRes;
	}
}

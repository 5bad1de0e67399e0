/*
 * Implements a skill that moves its owner to a chosen empty tile within range.
 * startDisplayingOptions collects the visible empty tiles no farther than m_range and spawns a
 * target effect on each, tracked in m_effectMap. In onTap, a first tap selects a tile, highlights
 * it and turns the unit to face it, and a second tap on the same tile confirms by requesting a
 * choreographed unit action. The move itself happens in onAnimationEvent, which relocates the
 * stand, spends the talent's mana cost, may reveal an adjacent room and fires the tile's event. It
 * then clears m_targetTile, so the next animation event pops the skill's state.
 */
using System.Collections.Generic;

public class UnitSkillTeleport : IUnitSkill
{
	public UnitSkillTeleport(NSMutableDictionary dict) : base(dict)
	{
	m_animation = (string)dict.objectForKey("animation");
	m_targetEffectName = (string)dict.objectForKey("targeteffect");
	m_selectedTargetEffectName = (string)dict.objectForKey("selectedtargeteffect");
	// range is read as a float and compared in calculateOptions against the Vector4 distance
	// between each tile and the owner's position.
	m_range = dict.objectForKey("range").floatValue();

	m_targetTile = null;
	}

	private string m_animation;
	private string m_targetEffectName;
	private string m_selectedTargetEffectName;
	private float m_range;
	/// <summary>
	/// Tile picked by the first tap. Null means nothing is selected, which onAnimationEvent treats
	/// as the end of the skill.
	/// </summary>
	private DungeonTile m_targetTile;
	/// <summary>
	/// Tiles the owner may teleport to; calculateOptions rebuilds this list and
	/// stopDisplayingOptions empties it.
	/// </summary>
	private DungeonTileList m_viableTargets = new DungeonTileList();
	/// <summary>
	/// Effect shown on each viable tile. A tile whose effect failed to spawn has no entry, so each
	/// lookup checks ContainsKey first.
	/// </summary>
	private Dictionary<DungeonTile, EffectInstance> m_effectMap = new Dictionary<DungeonTile, EffectInstance>();
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	/// <summary>
	/// Editor schema with four required entries, pindex 0 to 3.
	/// convertSQLDictionaryToGameDictionary reads them back as p1 to p4 in the same order: range,
	/// target effect, selected target effect, animation.
	/// </summary>
	public static new NSDictionary getEditorExportDictionary()
	{
	NSMutableDictionary dictionary = new NSMutableDictionary();
	dictionary.setObjectforKey(getNameStatic(), "name");

	int index = 0;
	NSMutableDictionary required = new NSMutableDictionary();

	NSMutableDictionary dic1 = new NSMutableDictionary();
	dic1.setObjectforKey("Range", "name");
	dic1.setObjectforKey(string.Empty, "tooltip");
	dic1.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyFloat)), "type");
	dic1.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic1.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic1, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic2 = new NSMutableDictionary();
	dic2.setObjectforKey("Target effect", "name");
	dic2.setObjectforKey("eg 'greentarget'", "tooltip");
	dic2.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic2.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic2, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic3 = new NSMutableDictionary();
	dic3.setObjectforKey("Selected target effect", "name");
	dic3.setObjectforKey("eg 'greentargetbright'", "tooltip");
	dic3.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic3.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic3.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic3, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic4 = new NSMutableDictionary();
	dic4.setObjectforKey("Animation", "name");
	dic4.setObjectforKey(string.Empty, "tooltip");
	dic4.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic4.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic4.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic4, NSNumber.numberWithInt(index).stringValue());
	++index;

	dictionary.setObjectforKey(required, "required");

	NSMutableDictionary optional = new NSMutableDictionary();
	dictionary.setObjectforKey(optional, "optional");

	return dictionary;
	}

	/// <summary>
	/// Copies id and the type value, then p1 to p4 into range, targeteffect, selectedtargeteffect
	/// and animation. A column that is absent leaves its key out.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
	NSMutableDictionary gameDictionary = new NSMutableDictionary();

	object id = sql.objectForKey("id");
	if (id != null)
	{
	gameDictionary.setObjectforKey(id, "id");
	}

	object type = sql.objectForKey(typeIdentifier);
	if (type != null)
	{
	gameDictionary.setObjectforKey(type, "type");
	}

	int index = 1;
	NSObject range = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (range != null)
	{
	gameDictionary.setObjectforKey(range, "range");
	}
	++index;

	NSObject targeteffekt = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (targeteffekt != null)
	{
	gameDictionary.setObjectforKey(targeteffekt, "targeteffect");
	}
	++index;

	NSObject selectedtargeteffekt = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (selectedtargeteffekt != null)
	{
	gameDictionary.setObjectforKey(selectedtargeteffekt, "selectedtargeteffect");
	}
	++index;

	NSObject animieren = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (animieren != null)
	{
	gameDictionary.setObjectforKey(animieren, "animation");
	}
	++index;

	return gameDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
	return new UnitSkillTeleport(dict);
	}

	public static string getNameStatic()
	{
	return "teleport";
	}

	public override string getNameIUnitTalent()
	{
	return getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
	if (typeName.Equals(getNameStatic()))
	{
	return true;
	}
	return IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
	base.Dispose();
	}

	// the selected tile shows as a plain target again
	private void showTargetTileUnselected()
	{
	if (m_targetTile != null && m_effectMap.ContainsKey(m_targetTile))
	{
	EffectManager.it().switchEffect(m_effectMap[m_targetTile], m_targetEffectName);
	}
	}

	/// <summary>
	/// Returns true when the tap was used. While this skill is the owner's top state, the tap is
	/// ignored. A tap off the board or on a tile that is not viable clears the selection and
	/// restores the plain effect.
	/// </summary>
	public override bool onTap(UnityEngine.Vector4 worldPos)
	{
	if (getOwner().isTopState(this))
	{
	return false;
	}

	DungeonTile newTargetTile = Dungeon.it().getTileFromWorldPosition(worldPos);
	if (newTargetTile == null)
	{
	showTargetTileUnselected();
	m_targetTile = null;
	return false;
	}

	if (!m_viableTargets.Contains(newTargetTile))
	{
	showTargetTileUnselected();
	m_targetTile = null;
	return false;
	}

	// A different tile becomes the selection: the old tile reverts, the new one gets the bright
	// effect, and the unit turns towards it if not already facing that way. Tapping the tile that
	// is already selected instead requests the action that plays the teleport.
	if (newTargetTile != m_targetTile)
	{
	showTargetTileUnselected();
	m_targetTile = newTargetTile;
	if (m_effectMap.ContainsKey(m_targetTile) != false)
	{
	EffectManager.it().switchEffect(m_effectMap[m_targetTile], m_selectedTargetEffectName);
	}

	float facing = GlobalMembersDungeonHelper.getFacing(getOwner(), newTargetTile.getPosition());
	if (!(getOwner().isFacing(facing)))
	{
	CAUnitFacing caUnitFacing = new CAUnitFacing(getOwner(), facing);
	Choreographer.it().requestChoreographedAction(caUnitFacing);
	}
	}
	else
	{
	float facing2 = GlobalMembersDungeonHelper.getFacing(getOwner(), newTargetTile.getPosition());
	CAUnitAction caUnitAction = new CAUnitAction(this, worldPos, facing2);
	Choreographer.it().requestChoreographedAction(caUnitAction);
	}

	return true;
	}

	/// <summary>
	/// Calls stopDisplayingOptions first, so earlier effects are stopped and the old list and
	/// selection are gone before the list is refilled and trimmed to tiles within m_range.
	/// </summary>
	public override void calculateOptions()
	{
	stopDisplayingOptions();
	m_targetTile = null;
	getOwner().getListOfVisibleEmptyTiles(m_viableTargets);
	UnityEngine.Vector4 position = getOwner().getPosition();
	m_viableTargets.RemoveAll(tile => VectorMathHelpers.Vector4Distance(tile.getPosition(), position) > m_range);
	}

	public override void startDisplayingOptions()
	{
	calculateOptions();

	// Only the translation column changes per tile, so each effect sits at its tile's position
	// with identity rotation.
	UnityEngine.Matrix4x4 matrix = UnityEngine.Matrix4x4.identity;
	foreach (DungeonTile tile in m_viableTargets)
	{
	matrix.SetColumn(3, tile.getPosition());
	EffectInstance effect = EffectManager.it().triggerEffect(m_targetEffectName, matrix);
	if (effect != null)
	{
	m_effectMap[tile] = effect;
	}
	}

	getOwner().cacheAnimation(m_animation);

	base.startDisplayingOptions();
	}

	public override void stopDisplayingOptions()
	{
	foreach (var effect in m_effectMap.Values)
	{
	// stopEffect takes its argument by ref, and a foreach variable cannot be passed that way, so a
	// local copy is used. The map is cleared after the loop rather than during it.
	var temp = effect;
	EffectManager.it().stopEffect(ref temp);
	}
	m_effectMap.Clear();
	m_viableTargets.clear();
	base.stopDisplayingOptions();
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
	// With no tile selected, this event ends the skill: the state is popped, the mechanic is
	// reported, and a context-category talent removes and disposes itself.
	if (m_targetTile == null)
	{
	getOwner().popState(this);

	onMechanicPerformed();
	if (getCategory() == WQTalentCategory.eWQTalentCategoryContext)
	{
	removeFromUnit();
	if (this != null)
	{
	Dispose();
	}
	}

	return;
	}

	//teleport
	IUnitSkillMove move = (IUnitSkillMove)getOwner().getTalent(IUnitSkillMove.getNameStatic());
	// Unpins the owner's move skill, if it has one, before the stand leaves its tile.
	if (move != null)
	{
	move.setPinned(false);
	}

	StandST stand = (StandST)getOwner().getStand();
	stand.removeFromBoard();
	stand.placeOnBoard(m_targetTile);

	UnitTalentPowerStore powerStore = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
	if (powerStore != null)
	{
	powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
	}

	// The room reveal happens only outside combat and only for owners that are not AI.
	if (!CombatManager.it().getInCombat() && getOwner().getPlayerType() != ePlayerType.ePlayerAI)
	{
	DungeonRoom room = getOwner().getAdjacentRoom();
	if (room != null && !room.getRevealed())
	{
	Dungeon.it().revealRoom(room);
	}
	}

	if (m_targetTile.getEventID() != 0)
	{
	m_targetTile.triggerEvent();
	}

	// Clearing the selection makes the next animation event take the ending branch above.
	m_targetTile = null;
	}

	public override bool canBeTriggered()
	{
	// Requires enough power for this talent's mana cost, a nonzero movement property and the base
	// checks.
	return GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())) && getOwner().getProperty(eCharacterProperty.eMovement) != 0 && base.canBeTriggered();
	}

	/// <summary>
	/// Starts the configured animation once the skill's state has been pushed.
	/// </summary>
	public override void onPush()
	{
	base.onPush();
	getOwner().requestAnimation(m_animation, false, 1f);
	}
}

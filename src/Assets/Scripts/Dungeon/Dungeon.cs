/*
 * Holds the single running dungeon, built by `initialise` from a save dictionary and torn down by
 * `destroy`. `load` restores the dice seed, turn, rooms, unit groups, combat and state stack;
 * rooms are chained in order and their tiles indexed by coordinate. `prepareForSave` writes the
 * same keys back into that dictionary. Each `update` runs the unit groups, frees used consumables
 * once everything is idle, checks room completion and then runs the top state. Revealing a room
 * places its blueprint units and queues its reveal events. Completion events follow when those
 * events end, or after `onCombatFinished` if a fight began.
 */
using System.Collections.Generic;
using UnityEngine;

// the dungeon being played: rooms and tiles, unit groups, dice, turn and the dungeon state stack
public class Dungeon
{
	static Dungeon s_singleton = null;

	private NSMutableDictionary m_dictionary;
	private NSMutableDictionary m_startDictionary;
	private StateStack<DungeonState> m_stateStack = new StateStack<DungeonState>();
	private DungeonRoomList m_rooms = new DungeonRoomList();
	private Dictionary<long, DungeonTile> m_tiles = new Dictionary<long, DungeonTile>();
	private List<UnitGroup> m_unitGroups = new List<UnitGroup>();
	private List<ItemInstance> m_itemsToDestroy = new List<ItemInstance>();
	private DungeonRoom m_revealedRoom;
	private DungeonRoom m_combatRoom;

	private Dice m_dice = new Dice();
	private int m_turnCount;
	private bool m_isLoading;
	private bool m_justLoaded;

	/// <summary>
	/// Loads only on the first call. A later call with another dictionary returns the existing
	/// dungeon unchanged.
	/// </summary>
	public static Dungeon initialise(NSMutableDictionary dict)
	{
		if (s_singleton == null)
		{
			s_singleton = new Dungeon();
			s_singleton.load(dict);
		}
		return s_singleton;
	}

	/// <summary>
	/// Disposes and clears the singleton. With no dungeon running it does nothing.
	/// </summary>
	public static void destroy(int forced = 0)
	{
		if (s_singleton != null)
		{
			s_singleton.Dispose();
			s_singleton = null;
		}
	}

	public static Dungeon it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	private Dungeon()
	{
	}

	private void load(NSMutableDictionary dict)
	{
		// `m_isLoading` is true only while this method runs. `m_justLoaded` stays true until
		// someone calls `setJustLoaded(false)`.
		m_isLoading = true;
		m_justLoaded = true;
		m_dictionary = dict;
		// The deep copy keeps the dictionary as it was at load time. `m_dictionary` stays live and
		// is changed later by `addUnitGroup` and `prepareForSave`.
		m_startDictionary = dict.copyMutableDeep();

		int seed = dict.objectForKey("dice").intValue();
		// A stored seed of 0 is replaced by 1, so the dice are never seeded with 0.
		m_dice.setSeed(seed != 0 ? seed : 1);
		m_turnCount = dict.objectForKey("turn").intValue();

		// rooms
		NSMutableDictionary layout = (NSMutableDictionary)dict.objectForKey("layout");
		// Without a layout or rooms array, the dungeon has no rooms and no tiles.
		NSMutableArray rooms = (layout != null) ? (NSMutableArray)layout.objectForKey("rooms") : null;
		if (rooms != null)
		{
			DungeonRoom previousRoom = null;
			for (int i = 0; i < rooms.count(); ++i)
			{
				NSMutableDictionary roomDict = (NSMutableDictionary)rooms.objectAtIndex(i);
				DungeonRoom room = new DungeonRoom(i, roomDict, previousRoom);
				previousRoom = room;
				m_rooms.Add(room);
				foreach (DungeonTile tile in room.getTiles())
				{
					// A later room's tile at the same coordinates replaces an earlier room's
					// entry.
					m_tiles[tileKey(tile.getX(), tile.getY())] = tile;
				}
			}
			// Links neighbours in list order: 0 to 1, 1 to 2 and so on, which makes one link fewer
			// than there are rooms.
			for (int i = 1; i < m_rooms.Count; ++i)
			{
				m_rooms[i - 1].connectTo(m_rooms[i]);
			}
			// The first room is revealed directly, not through `revealRoom`. No blueprint units
			// are placed for it here, and no reveal events are queued.
			if (m_rooms.Count > 0 && !m_rooms[0].getRevealed())
			{
				m_rooms[0].setRevealed(true);
			}
		}

		// units
		NSArray groups = (NSArray)dict.objectForKey("units");
		if (groups != null)
		{
			foreach (NSMutableDictionary groupDict in groups)
			{
				m_unitGroups.Add(new UnitGroup(groupDict));
			}
		}

		NSMutableDictionary combat = (NSMutableDictionary)dict.objectForKey("combat");
		if (combat != null)
		{
			// Combat loads after every group exists but before any fixup runs.
			CombatManager.it().loadFromDictionary(combat);
		}

		// the units made, they find their targets, and the warriors their inventories and the items they wear
		foreach (UnitGroup group in m_unitGroups)
		{
			// The fixup runs only after all groups and combat exist, since a target may sit in
			// another group.
			group.postLoadFixup();
		}

		// states, bottom of the stack first
		NSArray states = (NSArray)dict.objectForKey("states");
		if (states != null)
		{
			// States are pushed in array order, so the last one ends on top. Each push may
			// broadcast to the groups, which already exist at this point.
			foreach (NSMutableDictionary stateDict in states)
			{
				DungeonState state = DungeonStateFactory.it().createObject(stateDict);
				if (state != null)
				{
					pushState(state);
				}
			}
		}
		// An empty stack after loading gets a player-turn state, unless the factory returns null.
		if (m_stateStack.getSize() == 0)
		{
			pushState(DungeonStateFactory.it().createObject(DungeonStatePlayerTurn.getNameStatic()));
		}

		m_isLoading = false;
	}

	public virtual void Dispose()
	{
		m_stateStack.clear(0);
		foreach (UnitGroup group in m_unitGroups)
		{
			group.Dispose();
		}
		m_unitGroups.Clear();
		m_rooms.Clear();
		m_tiles.Clear();
	}

	//=============================
	// update

	public void update(float timeStep)
	{
		// `Count` is read again on every pass, so a group added while groups update is updated in
		// the same frame.
		for (int i = 0; i < m_unitGroups.Count; ++i)
		{
			m_unitGroups[i].update(timeStep);
		}

		// Used items wait in the queue until every group is idle, then go in one batch.
		if (m_itemsToDestroy.Count > 0 && isIdle())
		{
			// a used-up consumable leaves its warrior and his inventory
			foreach (ItemInstance item in m_itemsToDestroy)
			{
				// The item is unequipped first. Then either its slot clears and deletes it or, if
				// it has no slot, it is disposed directly.
				item.unequipFromUnit();
				ItemSlot owningSlot = item.getOwningItemSlot();
				if (owningSlot != null)
				{
					owningSlot.clearSlotAndDeleteItem();
				}
				else
				{
					item.Dispose();
				}
			}
			m_itemsToDestroy.Clear();
		}

		// Room completion is checked before the top state updates.
		checkRoomCompletion();

		if (m_stateStack.getSize() > 0)
		{
			m_stateStack.update(timeStep);
		}
	}

	// once a revealed room's events are over: a room without a fight is done at once, one with a fight when the fight ends
	private void checkRoomCompletion()
	{
		// Waits while no reveal is pending, or while an event is running or queued.
		// `m_revealedRoom` is set only by `revealRoom`, and only when the room had reveal events.
		if (m_revealedRoom == null || EventManager.it().getCurrentEvent() != null || EventManager.it().hasEventsInQueue())
		{
			return;
		}
		if (CombatManager.it().getInCombat())
		{
			// If combat has started, the room is kept until `onCombatFinished`, and
			// `completionevents2` is used instead of `completionevents1`.
			m_combatRoom = m_revealedRoom;
		}
		else
		{
			requestRoomEvents(m_revealedRoom, "completionevents1");
		}
		// Cleared in both branches, so each reveal is checked for completion only once.
		m_revealedRoom = null;
	}

	/// <summary>
	/// Acts only when completion was deferred for a fight. Clearing the room makes a second call do
	/// nothing.
	/// </summary>
	public void onCombatFinished()
	{
		if (m_combatRoom != null)
		{
			requestRoomEvents(m_combatRoom, "completionevents2");
			m_combatRoom = null;
		}
	}

	private void requestRoomEvents(DungeonRoom room, string key)
	{
		NSArray events = (NSArray)room.getDictionary().objectForKey(key);
		if (events == null)
		{
			return;
		}
		foreach (NSMutableDictionary roomEventDict in events)
		{
			// Each event is deep-copied, so adding the target room leaves the room's saved
			// dictionary untouched.
			NSMutableDictionary eventDict = roomEventDict.copyMutableDeep();
			eventDict.setObjectforKey(NSValue.valueWithPointer(room), IEvent.s_targetRoom);
			EventManager.it().requestEventChain(eventDict);
		}
	}

	public void draw()
	{
		foreach (UnitGroup group in m_unitGroups)
		{
			group.draw();
		}
		if (m_stateStack.getSize() > 0)
		{
			m_stateStack.draw();
		}
	}

	/// <summary>
	/// Taps go to the top state; with an empty stack they are reported as not handled.
	/// </summary>
	public bool tapWorldPos(Vector4 worldPos)
	{
		if (m_stateStack.getSize() == 0)
		{
			return false;
		}
		return m_stateStack.onTap(worldPos);
	}

	//=============================
	// states

	public DungeonState getState()
	{
		if (m_stateStack.getSize() == 0)
		{
			return null;
		}
		return m_stateStack.getState();
	}

	public void pushState(DungeonState newState)
	{
		if (newState == null)
		{
			return;
		}
		m_stateStack.pushState(newState);
		// The broadcast comes after the push and carries the new state's name.
		if (newState.broadcastOnPush())
		{
			string stateName = newState.getNameDungeonState();
			for (int i = 0; i < m_unitGroups.Count; ++i)
			{
				m_unitGroups[i].onDungeonStateChangedTo(stateName);
			}
		}
	}

	public void popState()
	{
		if (m_stateStack.getSize() == 0)
		{
			return;
		}
		// The name and broadcast flag are read before the pop, because afterwards the top is a
		// different state.
		DungeonState oldState = m_stateStack.getState();
		bool broadcast = oldState.broadcastOnPop();
		string stateName = oldState.getNameDungeonState();

		m_stateStack.popState();

		if (broadcast)
		{
			for (int i = 0; i < m_unitGroups.Count; ++i)
			{
				m_unitGroups[i].onDungeonStateChangedFrom(stateName);
			}
		}
	}

	// swaps the state on top for the next one of the turn
	public void replaceState(string stateName)
	{
		// If the factory returns null for the name, the pop still happens and the stack ends one
		// shorter.
		popState();
		pushState(DungeonStateFactory.it().createObject(stateName));
	}

	public bool isLoading()
	{
		return m_isLoading;
	}

	public void setJustLoaded(bool justLoaded)
	{
		m_justLoaded = justLoaded;
	}

	public bool getJustLoaded()
	{
		return m_justLoaded;
	}

	//=============================
	// turn

	public int getTurnCount()
	{
		return m_turnCount;
	}

	public void incrementTurnCount()
	{
		m_turnCount++;
	}

	//=============================
	// dice

	public int getDiceSeed()
	{
		return m_dice.getSeed();
	}

	public int rand()
	{
		return (int)m_dice.rand();
	}

	public int rollDice(int count, int sides)
	{
		int total = 0;
		for (int i = 0; i < count; ++i)
		{
			// Adds up `count` separate calls to `roll(1, sides)`. A count of zero or less returns
			// 0.
			total += m_dice.roll(1, sides);
		}
		return total;
	}

	public int rollD6()
	{
		return rollDice(1, 6);
	}

	public bool flipCoin()
	{
		// Uses the lowest bit of the roll: an even number gives true.
		return (rand() & 1) == 0;
	}

	//=============================
	// units

	public int getUnitGroupCount()
	{
		return m_unitGroups.Count;
	}

	public UnitGroup getUnitGroup(int index)
	{
		if (index < 0 || index >= m_unitGroups.Count)
		{
			return null;
		}
		return m_unitGroups[index];
	}

	/// <summary>
	/// Also appends the group's dictionary to the live "units" array, creating that array if it is
	/// missing.
	/// </summary>
	public void addUnitGroup(UnitGroup group)
	{
		m_unitGroups.Add(group);
		NSMutableArray groups = (NSMutableArray)m_dictionary.objectForKey("units");
		if (groups == null)
		{
			groups = new NSMutableArray();
			m_dictionary.setObjectforKey(groups, "units");
		}
		groups.addObject(group.getDictionary());
	}

	public void destroyUnitGroupWithIndex(int index)
	{
		UnitGroup group = getUnitGroup(index);
		if (group == null)
		{
			return;
		}
		// The group leaves the list and the live dictionary before it is disposed.
		m_unitGroups.RemoveAt(index);
		NSMutableArray groups = (NSMutableArray)m_dictionary.objectForKey("units");
		if (groups != null)
		{
			groups.removeObject(group.getDictionary());
		}
		group.Dispose();
	}

	public UnitGroup getPlayerUnitGroup()
	{
		foreach (UnitGroup group in m_unitGroups)
		{
			if (group.isLocalPlayer())
			{
				return group;
			}
		}
		return null;
	}

	/// <summary>
	/// True for a dungeon with no groups. `isIdling` below is the opposite case: false with no
	/// groups, and true as soon as any one group is idling.
	/// </summary>
	public bool isIdle()
	{
		foreach (UnitGroup group in m_unitGroups)
		{
			if (!group.isIdle())
			{
				return false;
			}
		}
		return true;
	}

	public bool isIdling()
	{
		foreach (UnitGroup group in m_unitGroups)
		{
			if (group.isIdling())
			{
				return true;
			}
		}
		return false;
	}

	public void removeStatusEffect(IUnitTalent effect)
	{
		foreach (UnitGroup group in m_unitGroups)
		{
			group.removeStatusEffect(effect);
		}
	}

	public void addItemToDestroyWhenIdle(ItemInstance item)
	{
		// An item queued twice is kept once, so it is never deleted twice.
		if (!m_itemsToDestroy.Contains(item))
		{
			m_itemsToDestroy.Add(item);
		}
	}

	//=============================
	// board

	private static long tileKey(int x, int y)
	{
		// x fills the high 32 bits and y, cast to `uint`, the low 32 bits. Their bits never
		// overlap, so XOR acts as OR. For example, (2,3) becomes 0x0000000200000003. Negative
		// values stay in their own half, so each pair gets its own key.
		return ((long)x << 32) ^ (uint)y;
	}

	public DungeonTile getTileAt(int x, int y)
	{
		DungeonTile tile;
		if (m_tiles.TryGetValue(tileKey(x, y), out tile))
		{
			return tile;
		}
		return null;
	}

	public DungeonTile getTileFromWorldPosition(Vector4 worldPos)
	{
		// World coordinates are rounded to the nearest tile, so (2.4, 2.6) gives tile (2,3).
		return getTileAt(Mathf.RoundToInt(worldPos.x), Mathf.RoundToInt(worldPos.y));
	}

	public Unit getUnitFromWorldPosition(Vector4 worldPos)
	{
		DungeonTile tile = getTileFromWorldPosition(worldPos);
		if (tile == null)
		{
			return null;
		}
		return tile.getUnit();
	}

	public void getColourAtWorldPosition(Vector4 worldPos, ref Vector4 colour)
	{
		DungeonTile tile = getTileFromWorldPosition(worldPos);
		// White for a tile in a revealed room, black for an unrevealed room or no tile, both fully
		// opaque.
		if (tile != null && tile.getRoom().getRevealed())
		{
			colour = new Vector4(1, 1, 1, 1);
		}
		else
		{
			colour = new Vector4(0, 0, 0, 1);
		}
	}

	public int getRoomCount()
	{
		return m_rooms.Count;
	}

	public DungeonRoom getRoom(int index)
	{
		if (index < 0 || index >= m_rooms.Count)
		{
			return null;
		}
		return m_rooms[index];
	}

	public int getRoomsRevealedCount()
	{
		int count = 0;
		foreach (DungeonRoom room in m_rooms)
		{
			if (room.getRevealed())
			{
				count++;
			}
		}
		return count;
	}

	public void revealRoom(DungeonRoom room)
	{
		// Doing nothing for an already revealed room keeps its blueprint units from being placed
		// twice.
		if (room == null || room.getRevealed())
		{
			return;
		}
		room.setRevealed(true);
		placeBlueprintUnits(room);

		NSMutableDictionary roomDict = room.getDictionary();
		NSMutableDictionary revealEvent = (NSMutableDictionary)roomDict.objectForKey("reveal");
		NSArray multipleReveal = (NSArray)roomDict.objectForKey("multiple_reveal");
		// the events learn which room they are about; the layout's own copies stay as they are, to be saved
		if (revealEvent != null)
		{
			NSMutableDictionary eventDict = revealEvent.copyMutableDeep();
			eventDict.setObjectforKey(NSValue.valueWithPointer(room), IEvent.s_targetRoom);
			EventManager.it().requestEventChain(eventDict);
		}
		else if (multipleReveal != null)
		{
			foreach (NSMutableDictionary revealDict in multipleReveal)
			{
				NSMutableDictionary eventDict = revealDict.copyMutableDeep();
				eventDict.setObjectforKey(NSValue.valueWithPointer(room), IEvent.s_targetRoom);
				EventManager.it().requestEventChain(eventDict);
			}
		}
		// Only a room with reveal events is remembered here. A room without them never reaches
		// `checkRoomCompletion`.
		if (revealEvent != null || multipleReveal != null)
		{
			m_revealedRoom = room;
		}
	}

	// the figures the room's blueprint stands in it (someone the party finds there), each a group of its own
	private void placeBlueprintUnits(DungeonRoom room)
	{
		NSArray units = room.getBlueprint().getUnits();
		if (units == null)
		{
			return;
		}
		foreach (NSMutableDictionary blueprintUnit in units)
		{
			int csid = blueprintUnit.objectForKey("csid").intValue();
			// Blueprint coordinates are local to the room. An off-room or occupied tile is swapped
			// for a random empty one.
			DungeonTile tile = room.getLocalTile(blueprintUnit.objectForKey("x").intValue(), blueprintUnit.objectForKey("y").intValue());
			if (tile == null || tile.getUnit() != null)
			{
				tile = room.getRandomEmptyTile();
			}
			NSMutableDictionary unitDict = GlobalMembersDungeonHelper.createUnitDictionaryFromCSID(csid);
			NSMutableDictionary stand = new NSMutableDictionary();
			stand.setObjectforKey(NSNumber.numberWithFloat(tile.getPosition().x), "x");
			stand.setObjectforKey(NSNumber.numberWithFloat(tile.getPosition().y), "y");
			unitDict.setObjectforKey(stand, "stand");
			// Each blueprint figure becomes a group of its own holding one unit, with "player"
			// copied to both the group and the unit.
			unitDict.setObjectforKey(true, "mini");
			NSMutableDictionary groupDict = new NSMutableDictionary();
			groupDict.setObjectforKey(NSNumber.numberWithInt(csid), "csid");
			groupDict.setObjectforKey(blueprintUnit.objectForKey("player"), "player");
			unitDict.setObjectforKey(blueprintUnit.objectForKey("player"), "player");
			groupDict.setObjectforKey(NSMutableArray.arrayWithObject(unitDict), "units");
			addUnitGroup(new UnitGroup(groupDict));
		}
	}

	//=============================
	// saving

	public void prepareForSave()
	{
		// Rebuilds "units" from scratch, replacing the array that `addUnitGroup` appended to.
		NSMutableArray groups = new NSMutableArray();
		foreach (UnitGroup group in m_unitGroups)
		{
			group.prepareForSave();
			groups.addObject(group.getDictionary());
		}
		m_dictionary.setObjectforKey(groups, "units");

		foreach (DungeonRoom room in m_rooms)
		{
			room.prepareForSave();
		}

		m_dictionary.setObjectforKey(CombatManager.it().getDictionary(), "combat");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_dice.getSeed()), "dice");
		m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_turnCount), "turn");

		// the turn state at the bottom of the stack is where a loaded dungeon resumes
		NSMutableArray states = new NSMutableArray();
		// Only one turn state is saved, not the whole stack.
		DungeonState turnState = getTurnState();
		if (turnState != null)
		{
			states.addObject(turnState.getDictionary());
		}
		m_dictionary.setObjectforKey(states, "states");
	}

	private DungeonState getTurnState()
	{
		NSMutableArray names = m_stateStack.getStateArray();
		// Scans the names from the last to the first and takes the first one it recognises. Intro
		// or power phase resume as power phase, and player-turn end as enemy turn. With no match,
		// "states" is saved empty and `load` falls back to a player turn.
		for (int i = names.count() - 1; i >= 0; --i)
		{
			string name = (string)names.objectAtIndex(i);
			if (name == DungeonStateIntro.getNameStatic() || name == DungeonStatePowerPhase.getNameStatic())
			{
				return DungeonStateFactory.it().createObject(DungeonStatePowerPhase.getNameStatic());
			}
			if (name == DungeonStatePlayerTurn.getNameStatic())
			{
				return DungeonStateFactory.it().createObject(DungeonStatePlayerTurn.getNameStatic());
			}
			if (name == DungeonStatePlayerTurnEnd.getNameStatic() || name == DungeonStateEnemyTurn.getNameStatic())
			{
				return DungeonStateFactory.it().createObject(DungeonStateEnemyTurn.getNameStatic());
			}
		}
		return null;
	}

	public NSMutableDictionary getDictionary()
	{
		return m_dictionary;
	}

	public NSMutableDictionary getStartDictionary()
	{
		return m_startDictionary;
	}
}

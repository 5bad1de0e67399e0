/*
 * Models a shop: a name, a fixed-size inventory and a Dice. There are three constructors. The ID
 * constructor reads the display name from Vendors and makes an empty 32-slot inventory. The debug
 * constructor queries Items with optional filters and adds one instance per row. The dictionary
 * constructor restores saved state. regenerateInventory clears the inventory and restocks it from
 * linkItemVendor rows, skipping unique items the party already owns. It then adds random picks for
 * six fixed categories. _saveDictionary writes the inventory, ID, dice seed and name under the
 * keys the dictionary constructor reads.
 */
using ExtensionMethods;
public class Vendor
{
	/// <summary>
	/// Seeded from the clock in the ID and debug constructors, or from the saved seed on restore.
	/// </summary>
	private Dice m_venderDice = null;
	private InventoryFixedSize m_inventory = null;

	private int m_vendorID = 0;
	private string m_vendorName = null;
	
	public Vendor(int vendorID)
	{
		m_vendorID = vendorID;
		
		string zSql = NSString.stringWithFormat(@"SELECT display_name FROM Vendors WHERE id=%i", vendorID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(zSql));
		// Takes row 0, column 0 of the result as the name.
		m_vendorName = result.stringForColumnIndex(0, 0);
		
		// 32 slots, any slot type, no warrior restriction. It stays empty until
		// regenerateInventory runs.
		m_inventory = new InventoryFixedSize(NSString.stringWithFormat("Vendor %i", vendorID), 32, ItemSlotType.eItemSlotAll, WQWarriorType.eWQWarriorNone);
		
		m_venderDice = new Dice();
		// ToFileTime returns a long. In the default unchecked context the int cast keeps only its
		// low 32 bits.
		m_venderDice.setSeed((int)(System.DateTime.Now.ToFileTime()));
	}

	public Vendor(bool isDebugVendor, VendorFilterType filterType, int filterValue, VendorSortType sortType, bool filtersOn, bool lootFilter, bool rewardFilter, bool vendorFilter)
	{
		// m_vendorID keeps its default of 0 here.
		m_vendorName = "Mr Debug";

		SQLResult result = null;
		// Stays empty for any sort type other than the two below, which gives no ORDER BY clause.
		string sortOrder = string.Empty;
		switch(sortType)
		{
		case VendorSortType.eVendorSortQuality:
			sortOrder = @"ORDER BY item_quality_id";
			break;
		case VendorSortType.eVendorSortGoldValue:
			sortOrder = @"ORDER BY gold";
			break;
		default:break;
		}

		string itemBounds = string.Empty;
		if(filtersOn)
		{
			// Example: lootFilter true and the other two false give "is_loot=1 AND
			// is_quest_reward=0 AND is_vendor_item=0". All three flags must match exactly.
			itemBounds = NSString.stringWithFormat(@"is_loot=%i AND is_quest_reward=%i AND is_vendor_item=%i", (lootFilter ? 1 : 0), (rewardFilter ? 1 : 0), (vendorFilter ? 1 : 0));
		}
		// Any filterType without a case here leaves result null.
		switch(filterType)
		{
		case VendorFilterType.eVendorFilterNone:
			//select all
			result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat(@"SELECT * FROM Items % %", (filtersOn ? "WHERE " + itemBounds : string.Empty), sortOrder)));
			break;
		case VendorFilterType.eVendorFilterWarrior:
			//select where character id
			result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat(@"SELECT * FROM Items JOIN linkItemCanEquip lCE ON Items.id=lCE.item_id WHERE lCE.hero_type_id=%i % % %", filterValue, (filtersOn ? "AND" : string.Empty), itemBounds, sortOrder)));
			break;
		case VendorFilterType.eVendorFilterItemType:
			//select where type
			result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat(@"SELECT * FROM Items WHERE equip_type_id=%i % % %", filterValue, (filtersOn ? "AND" : string.Empty), itemBounds, sortOrder)));
			break;
		default:break;
		}

		// Sized to the row count, so every returned item gets a slot.
		m_inventory = new InventoryFixedSize("Vendor Debug", result.getRowCount(), ItemSlotType.eItemSlotAll, WQWarriorType.eWQWarriorNone);
		m_venderDice = new Dice();
		m_venderDice.setSeed((int)(System.DateTime.Now.ToFileTime()));

		// Must run before result is disposed below, because it reads the rows.
		regenerateVendorDebug(result, filterType, filterValue, sortType);

		if(result != null)
		{
			result.Dispose();
		}
	}

	public Vendor(NSMutableDictionary dictionary)
	{
		// Load branch only. A null dictionary leaves every field at its default.
		bool isSaving = false;
		if(dictionary != null)
		{
			if(isSaving)
			{
				if (m_inventory != null)
				{
					NSMutableDictionary saveDict = new NSMutableDictionary();
					m_inventory._saveDictionary(saveDict);
					dictionary.setObjectforKey(saveDict, "m_inventory");
					saveDict.release();
				}
			}
			else
			{
				// A missing inventory entry leaves m_inventory null.
				NSMutableDictionary invDict = (NSMutableDictionary)(GlobalMembersSaveLoad.ObjectForKey(dictionary, "m_inventory"));
				if(invDict != null)
				{
					m_inventory = new InventoryFixedSize(invDict);
				}
				else
				{
					m_inventory = null;
				}
			}
			if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_vendorID), "m_vendorID"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_vendorID", 0), ref m_vendorID); }
			m_venderDice = new Dice(); 
			// Restores the saved seed instead of reseeding from the clock.
			m_venderDice.setSeed(dictionary.objectForKey("m_diceSeed").intValue());
			m_vendorName = (string)(dictionary.objectForKey("m_vendorName"));
		}
	}

	public virtual void Dispose()
	{
		m_vendorName.release();
		if (m_venderDice != null) m_venderDice.Dispose();
		if (m_inventory != null) m_inventory.Dispose();
	}

	public virtual void _saveDictionary(NSMutableDictionary dictionary)
	{
		// Save branch only. The inventory key is written only when an inventory exists.
		bool isSaving = true;
		if(isSaving)
		{
			if(m_inventory != null)
			{
				NSMutableDictionary saveDict = new NSMutableDictionary();
				m_inventory._saveDictionary(saveDict);
				dictionary.setObjectforKey(saveDict, "m_inventory");
				saveDict.release();
			}
		}
		else
		{
			NSMutableDictionary invDict = (NSMutableDictionary)(GlobalMembersSaveLoad.ObjectForKey(dictionary, "m_inventory"));
			if(invDict != null)
			{
				m_inventory = new InventoryFixedSize(invDict);
			}
			else
			{
				m_inventory = null;
			}
		}
		if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_vendorID), "m_vendorID"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_vendorID", 0), ref m_vendorID); }
		// Stores the dice's current seed under the key the dictionary constructor reads.
		dictionary.setObjectforKey(NSNumber.numberWithInt(m_venderDice.getSeed()), "m_diceSeed");
		dictionary.setObjectforKey(m_vendorName, "m_vendorName");
	}
	
	/// <summary>
	/// The default of -1 keeps the current dice state; any other value reseeds first.
	/// </summary>
	public void regenerateInventory(int seed = -1)
	{
		// Clearing first stops repeated calls from piling up stock.
		m_inventory.clearAllSlots();
		
		if(seed != -1)
		{
			m_venderDice.setSeed(seed);
		}

		// Rows are ordered by gold, then id, so cheaper items fill slots first. Rows reached after
		// the inventory is full add nothing.
		string zSql = NSString.stringWithFormat(@"SELECT Items.id, linkItemVendor.item_count FROM Items INNER JOIN linkItemVendor ON Items.id=linkItemVendor.item_id AND linkItemVendor.vendor_id=%i ORDER BY gold,id", m_vendorID);
		SQLResult result = new SQLResult(Database.it().queryDatabase(zSql));

		for(int i = 0; i < result.getRowCount(); i++)
		{
			int itemID = result.intForColumnIndex(i, 0);
			ItemTemplate template = ItemManager.it().getTemplate(itemID);
			bool isUnique = template.isUnique();
			// A unique item the party already owns is skipped entirely, whatever its count.
			if(isUnique)
			{
				bool partyOwnsItem = Adventure.it().getParty().doesPartyOwnItemID(itemID);
				if(partyOwnsItem)
				{
					continue;
				}
			}
			int itemCount = result.intForColumnIndex(i, 1);
			// Adds item_count copies. break leaves only this inner loop, so later rows still come
			// through but add nothing once slots run out.
			for(int j = 0; j < itemCount; j++)
			{
				if(m_inventory.getFreeSlots() < 1)
				{
					//no room
					break;
				}
				ItemInstance itemInst = new ItemInstance(itemID, -1);
				m_inventory.addItem(itemInst);
			}
		}

		//there is no ordering on this
		string fixedInventorySql = NSString.stringWithFormat(@"SELECT has_healing_green, has_healing_blue, has_healing_orange, has_weapons_green, has_weapons_blue, has_weapons_orange FROM Vendors WHERE id=%i", m_vendorID);
		NSMutableArray keys = new NSMutableArray();
		keys.addObject(1);
		keys.addObject(2);
		keys.addObject(3);
		keys.addObject(4);
		keys.addObject(5);
		keys.addObject(6);
		SQLResult fixedResult = new SQLResult(Database.it().queryDatabase(fixedInventorySql));
		// Needs exactly one Vendors row. Otherwise no fixed-category items are added.
		if(fixedResult.getRowCount() != 1)
		{
			return;
		}
		
		for(int i = 0; i < 6; i++)
		{
			// Filters linkItemVendor by the i-th entry of keys (1 to 6) as vendor_id. Rows are
			// ordered by gold, then id.
			string fiSql = NSString.stringWithFormat(@"SELECT Items.id, Items.gold FROM Items INNER JOIN linkItemVendor ON Items.id=linkItemVendor.item_id AND linkItemVendor.vendor_id=%i ORDER BY Items.gold,Items.id", keys.objectAtIndex(i));
			SQLResult fiResult = new SQLResult(Database.it().queryDatabase(fiSql));
			if(fiResult.getRowCount() < 1)
			{
				continue;
			}

			NSMutableArray<int> fiChosenIndexes = new NSMutableArray<int>();
			// Column i of the single Vendors row gives the number of picks. For example,
			// has_weapons_blue = 2 (i = 4) makes two picks.
			for(int j = 0; j < fixedResult.intForColumnIndex(0,i); ++j)
			{
				// Reduces the random number modulo the row count. Separate picks can land on the
				// same row.
				int fiRandom = RandomNumbers.NextNumber() % fiResult.getRowCount();
				fiChosenIndexes.addObject(fiRandom);
			}
			//order them so that the item at index 0 gets the cheapeast item, etc
			fiChosenIndexes.Sort();

			// The indexes were sorted ascending and the rows are ordered by gold. So picks 3 and 0
			// run as 0, then 3, and the cheaper item goes in first.
			foreach(int dbRowIndexObj in fiChosenIndexes)
			{
				int dbRowIndex = dbRowIndexObj.intValue();
				int fiItemID = fiResult.intForColumnIndex(dbRowIndex, 0);
				ItemTemplate template = ItemManager.it().getTemplate(fiItemID);
				bool isUnique = false;
				// A missing template counts as not unique.
				if(template != null)
				{
					isUnique = template.isUnique();
				}
				if(isUnique)
				{
					bool partyOwnsItem = Adventure.it().getParty().doesPartyOwnItemID(fiItemID);
					if(partyOwnsItem)
					{
						continue;
					}
				}

				ItemInstance itemInst = new ItemInstance(fiItemID, -1);
				m_inventory.addItem(itemInst);
			}
		}
	}
	
	public InventoryFixedSize getInventory()
	{
		return m_inventory;
	}
	
	public int getVendorID()
	{
		return m_vendorID;
	}
	
	public string getVendorName()
	{
		return m_vendorName;
	}

	private void regenerateVendorDebug(SQLResult result, VendorFilterType filterType, int filterValue, VendorSortType sortType)
	{
		// result is null when the debug constructor's filterType matched no case.
		if(result == null)
		{
			return;
		}

		for(int i = 0; i < result.getRowCount(); i++)
		{
			int itemID = result.intForColumnIndex(i, 0);
			ItemInstance itemInst = new ItemInstance(itemID, -1);
			m_inventory.addItem(itemInst);
		}
	}
}

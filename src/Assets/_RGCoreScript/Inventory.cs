/*
 * Holds a fixed number of item slots, built either from a name, count and slot type or from a
 * dictionary that _saveDictionary wrote under the same keys. Each ItemSlot is created with a
 * back-reference to this inventory and its own index. Queries such as used-slot counts, lookup by
 * template ID or the equipped item for a body slot scan the slots in index order and return the
 * first match. Methods that take an index check it with isSlotInvalid first, then either do
 * nothing or return null when it is out of range.
 */
using ExtensionMethods;
public class InventoryFixedSize
{
	private string m_name;
	private int m_slotCount;
	private ItemSlot[] m_itemSlots;
	private WQWarriorType m_owningWarriorType;

	public InventoryFixedSize(string name, int slotCount, ItemSlotType slotType = ItemSlotType.eItemSlotAll, 
        WQWarriorType owningWarriorType = WQWarriorType.eWQWarriorNone)
	{
        m_slotCount = slotCount;
		m_owningWarriorType = owningWarriorType;
		m_name = StringFunctions.initWithString(name);

		// Every slot is created up front, so the loops below can call getItem on each entry
		// without null checks.
		m_itemSlots = new ItemSlot[slotCount];
		for (int i = 0; i < slotCount; i++)
		{
			m_itemSlots[i] = new ItemSlot(this, i, slotType);
		}
	}

	/// <summary>
	/// Restores an inventory saved by _saveDictionary; each slot's dictionary is looked up under
	/// its index converted to a string.
	/// </summary>
	public InventoryFixedSize(NSMutableDictionary dictionary)
	{
		m_name = dictionary.objectForKey("m_name").stringValue();
		m_slotCount = dictionary.objectForKey("m_slotCount").intValue();
		m_owningWarriorType = (WQWarriorType)dictionary.objectForKey("m_owningWarriorType").intValue();

		m_itemSlots = new ItemSlot[m_slotCount];
        NSMutableDictionary itemSlotsForInventoryDictionary = (NSMutableDictionary) dictionary.objectForKey("m_itemSlots");
		for (int i = 0; i < m_slotCount; i++)
		{
			NSMutableDictionary itemDictionary = (NSMutableDictionary) itemSlotsForInventoryDictionary.objectForKey( NSNumber.numberWithInt(i).ToString() );
			// A missing slot entry becomes an empty slot of type eItemSlotAll rather than a null
			// entry, which the slot scans would dereference.
			if (itemDictionary != null)
			{
				m_itemSlots[i] = new ItemSlot(this, itemDictionary);
			}
			else
			{
				m_itemSlots[i] = new ItemSlot(this, i, ItemSlotType.eItemSlotAll);
			}
		}
	}

	/// <summary>
	/// Drops the slot references and releases the name. Every other method indexes m_itemSlots, so
	/// none may be called after this.
	/// </summary>
	public virtual void Dispose()
	{
		for (int i = 0; i < m_slotCount; i++)
		{
			m_itemSlots[i] = null;
		}
		m_itemSlots = null;
		m_name.release();
	}

	/// <summary>
	/// Every slot is written, empty or not, under its index string inside a nested dictionary,
	/// using the keys the dictionary constructor reads.
	/// </summary>
	public virtual void _saveDictionary(NSMutableDictionary dictionary)
	{
		dictionary.setObjectforKey(m_name, "m_name");
		dictionary.setObjectforKey((object)m_owningWarriorType, "m_owningWarriorType");
		dictionary.setObjectforKey(NSNumber.numberWithInt(m_slotCount), "m_slotCount");

		NSMutableDictionary itemSlotsForInventoryDictionary = new NSMutableDictionary();
		for (int i = 0; i < m_slotCount; i++)
		{
			NSMutableDictionary itemDictionary = new NSMutableDictionary();
			m_itemSlots[i]._saveDictionary(itemDictionary);
			
			itemSlotsForInventoryDictionary.setObjectforKey(itemDictionary, NSNumber.numberWithInt(i).stringValue() );
		}

		dictionary.setObjectforKey(itemSlotsForInventoryDictionary, "m_itemSlots");
	}

    	
	//General Functions
	public string getName()
	{
		return m_name;
	}

	public WQWarriorType getOwningWarriorType()
	{
		return m_owningWarriorType;
	}

    public int getTotalSlots()
	{
		return m_slotCount;
	}

	/// <summary>
	/// Counts slots holding an item; e.g. 8 slots with 3 items gives 3 used and, through
	/// getFreeSlots, 5 free.
	/// </summary>
	public int getUsedSlots()
	{
		int usedSlots = 0;
		for (int i = 0; i < m_slotCount; i++)
		{
			if (m_itemSlots[i].getItem() != null)
			{
				usedSlots++;
			}
		}

		return usedSlots;
	}

	public int getFreeSlots()
	{
		return getTotalSlots() - getUsedSlots();
	}

	/// <summary>
	/// Full means no free slot, so an inventory created with 0 slots reports full.
	/// </summary>
	public bool isFull()
	{
		return (getFreeSlots() < 1);
	}

	public bool hasItemWithID(int itemID)
	{
		for(int i=0; i<m_slotCount; ++i)
		{
			ItemInstance item = m_itemSlots[i].getItem();
			if (item != null)
			{
				if(item.getItemTemplateID() == itemID)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void clearAllSlots()
	{
		for(int i=0; i< m_slotCount; ++i)
		{
			m_itemSlots[i].clearSlot();
		}
	}

    /// <summary>
    /// srcSlot may belong to another inventory, so only the destination index is checked; an
    /// out-of-range index does nothing.
    /// </summary>
    public void swapItemWithItemInSlotIndex( ItemSlot srcSlot, int destSlotIndex)
    {
        if (isSlotInvalid(destSlotIndex))
        {
            return;
        }

        ItemSlot destItemSlot = m_itemSlots[destSlotIndex];
        if (destItemSlot != null)
        {
            ItemSlot.swapItems(srcSlot, destItemSlot);
        }
    }


	/// <summary>
	/// Puts the item into the lowest-index empty slot. When every slot is occupied the call does
	/// nothing and the item is not placed.
	/// </summary>
	public void addItem(ItemInstance instance)
	{
		ItemSlot nextFreeSlot = getNextFreeSlot();
		if (nextFreeSlot == null)
		{
			return;
		}
		nextFreeSlot.addItem(instance, false);
	}

	/// <summary>
	/// Unlike addItem, this does not check that the target slot is empty; what happens to an
	/// existing item is decided by ItemSlot.addItem.
	/// </summary>
	public void addItemByIndex(ItemInstance instance, int slotIndex)
	{
		if (isSlotInvalid(slotIndex))
		{ 
            return;
		}

		ItemSlot itemSlot = m_itemSlots[slotIndex];
		itemSlot.addItem(instance, false);
	}

	/// <summary>
	/// Both indices are validated before any swap, so one bad index cancels the whole operation.
	/// </summary>
	public void swapItemsWithSlotIndices(int sourceSlotIndex, int destSlotIndex)
	{
		if (isSlotInvalid(sourceSlotIndex))
		{ 
            return;
		}

		if (isSlotInvalid(destSlotIndex))
		{
            return;
		}

		ItemSlot destItemSlot = m_itemSlots[destSlotIndex];
		if (destItemSlot != null)
		{
			ItemSlot.swapItems(m_itemSlots[sourceSlotIndex], m_itemSlots[destSlotIndex]);		
		}
	}

    public ItemSlot getItemSlot(int slotIndex)
    {
        if (isSlotInvalid(slotIndex))
        {
            return null;
        }

        return m_itemSlots[slotIndex];
    }

	/// <summary>
	/// Returns the first empty slot in index order, or null when all are occupied; addItem relies
	/// on that null.
	/// </summary>
	public ItemSlot getNextFreeSlot()
	{
		for(int i=0; i< m_slotCount; ++i)
		{
			if (m_itemSlots[i].getItem() == null)
			{
				return m_itemSlots[i];
			}
		}
		return null;
	}

	public ItemInstance getItemInSlot(int slotIndex)
	{
		if (isSlotInvalid(slotIndex))
		{
            return null;
		}

		return m_itemSlots[slotIndex].getItem();
	}

	public void print()
	{
		for(int i=0; i<m_slotCount; ++i)
		{
			ItemInstance item = m_itemSlots[i].getItem();
			if (item != null)
			{
				if (item.getItemTemplate().doesItemHaveMultipleUses())
				{
				}
			}
		}
	}

	/// <summary>
	/// Only equipped items are considered, and an item matches on either its primary or its extra
	/// slot, so an item covering two slots is found through either one.
	/// </summary>
	public ItemInstance getItemEquippedInSlot(WQItemSlot itemSlot)
	{
		for (int i = 0; i < m_slotCount; i++)
		{
			ItemInstance instance = m_itemSlots[i].getItem();
			if (instance == null)
			{
				continue;
			}

			if (!instance.isEquipped())
			{
				continue;
			}

			if ((instance.getItemSlot() == itemSlot) || (instance.getItemSlotExtra() == itemSlot))
			{
				return instance;
			}

		}

		return null;
	}

	public ItemInstance findItemWithID(int itemID)
	{
		for (int i = 0; i < m_slotCount; i++)
		{
			ItemInstance instance = m_itemSlots[i].getItem();
			if (instance == null)
			{
				continue;
			}

			if (instance.getItemTemplateID() == itemID)
			{
				return instance;
			}
		}

		return null;
	}

	/// <summary>
	/// Delegates to each item's resetItemUses, which leaves consumables at their current count.
	/// </summary>
	public void resetUsesOnAllItems()
	{
		for (int i = 0; i < m_slotCount; i++)
		{
			ItemInstance item = m_itemSlots[i].getItem();
			if (item != null)
			{
				item.resetItemUses();
			}
		}
	}

	/// <summary>
	/// An item counts as perishable when its spoil-chance string is non-null and non-empty; the
	/// value itself is not parsed.
	/// </summary>
	public bool doesContainPerishables()
	{
		for (int i = 0; i < getTotalSlots(); i++)
		{
            ItemInstance instance = getItemInSlot(i);
			if (instance == null)
			{
				continue;
			}

			string spoilChance = instance.getSpoilChance();
			if (spoilChance == null || spoilChance.Equals(string.Empty))
			{
				continue;
			}

			//V.2.1 return true if we find an item that will spoil
			return true;
		}
		//V.2.1 return false if we cannot find an item that will spoil
		return false;
	}

    /// <summary>
    /// Valid indices run from 0 to m_slotCount - 1; e.g. with 6 slots, both -1 and 6 are invalid.
    /// </summary>
    bool isSlotInvalid(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= m_slotCount)
        {
            return true;
        }
        return false;
    }

}

/*
 * Holds three fixed-size inventories, one per item quality (green, blue and orange), plus a table
 * of equipped items indexed by item slot. The inventories are built from the talent dictionary and
 * disposed on Dispose or recreateInventory. prepareForSave writes them back under the same keys
 * that createInventory reads. equipItem moves displaced items into the party stash and calls
 * equipToUnit. registerEquippedItem only fills the slot table, for items restored as already
 * equipped.
 */
using System;

public class UnitTalentInventory : IUnitTalent //this is used to house a unit's inventory, and perform inventory related actions
{
    /// <summary>
    /// The inventories are built first; then all 11 equipped-slot entries are cleared.
    /// </summary>
    public UnitTalentInventory(NSMutableDictionary dict) : base(dict)
    {
        createInventory(dict);
        for (int it = 0; it < 11; ++it)
        {   m_equippedItems[it] = null;
        }
    }
    
    /// <summary>
    /// Registered without an editor description or an SQL converter, so only the factory is
    /// available by name.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, null, null);
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentInventory(dict);
    }
    public static string getNameStatic()
    {
        return "inventory";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if(typeName.Equals(getNameStatic()))
        {   return true;
        }
        
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    public override void Dispose()
    {
        // Disposes each of the three inventories that exists before the base cleanup runs.
        for (int it = 0; it < 3; ++it)
        {
            if (m_items[it] != null)
            {   m_items[it].Dispose();
            }
        }
        
        base.Dispose();
    }

    /// <summary>
    /// Each inventory saves into a fresh dictionary stored under the key that createInventory
    /// reads, so a reload rebuilds the same three inventories.
    /// </summary>
    public override void prepareForSave()
    {
        base.prepareForSave();
        NSMutableDictionary dict = getDictionary();

        NSMutableDictionary dictGreen = new NSMutableDictionary();
        m_items[0]._saveDictionary(dictGreen);
        dict.setObjectforKey(dictGreen, "items_green");

        NSMutableDictionary dictBlue = new NSMutableDictionary();
        m_items[1]._saveDictionary(dictBlue);
        dict.setObjectforKey(dictBlue, "items_blue");

        NSMutableDictionary dictOrange = new NSMutableDictionary();
        m_items[2]._saveDictionary(dictOrange);
        dict.setObjectforKey(dictOrange, "items_orange");
    }

    /// <summary>
    /// Quality values start at 1: quality 1 maps to m_items[0] (green) and quality 3 to m_items[2]
    /// (orange).
    /// </summary>
    public InventoryFixedSize getInventory(WQItemQuality quality)
    {
        return m_items[((int)quality) - 1];
    }
    
    /// <summary>
    /// The invalid and category slot values return null instead of indexing the table.
    /// </summary>
    public ItemInstance getItemEquipped(WQItemSlot itemSlot)
    {
        if(itemSlot == WQItemSlot.WQItemSlotInvalid || itemSlot == WQItemSlot.eWQItemSlotCategory)
        {   return null;
        }
        return m_equippedItems[(int)itemSlot];
    }
    
    /// <summary>
    /// Returns without any change when the item or the party stash is missing.
    /// </summary>
    public void equipItem(ItemInstance itemToEquip, bool forceEquip)
    {
        if (itemToEquip == null)
        {   return;
        }

        InventoryFixedSize stash = Adventure.it().getParty().getStash();
        if (stash == null)
        {   return;
        }

        WQItemSlot itemSlot = itemToEquip.getItemSlot();
        WQItemSlot itemSlotExtra = itemToEquip.getItemSlotExtra();

        if (itemSlot != WQItemSlot.WQItemSlotInvalid)
        {
            // A displaced item is unequipped and moved into the next free stash slot; if the stash
            // is full, it is unequipped but stays where it is.
            ItemInstance alreadyEquippedItem = getItemEquipped(itemSlot);
            if (alreadyEquippedItem != null)
            {
                unequipItem(alreadyEquippedItem);
                ItemSlot nextFreeStashSlot = stash.getNextFreeSlot();
                if (nextFreeStashSlot != null)
                {   ItemSlot.swapItems(alreadyEquippedItem.getOwningItemSlot(), nextFreeStashSlot);
                }
            }

            ItemInstance alreadyEquippedExtraSlotItem = getItemEquipped(itemSlotExtra);
            if (alreadyEquippedExtraSlotItem != null)
            {
                // An item that fills both slots was already unequipped above, so it is not
                // unequipped a second time.
                if (alreadyEquippedItem != alreadyEquippedExtraSlotItem)
                {   unequipItem(alreadyEquippedExtraSlotItem);
                }
                ItemSlot nextFreeStashSlot = stash.getNextFreeSlot();
                if (nextFreeStashSlot != null)
                {   ItemSlot.swapItems(alreadyEquippedExtraSlotItem.getOwningItemSlot(), nextFreeStashSlot);
                }
            }

            // Both slots point at the same item, which lets unequipItem and unequipAllItems find
            // it through either one.
            m_equippedItems[(int)itemSlot] = itemToEquip;
            m_equippedItems[(int)itemSlotExtra] = itemToEquip;
        }

        // Reached even when the primary slot is invalid, in which case the slot table is left
        // unchanged.
        itemToEquip.equipToUnit();
    }

    public void unequipItem(ItemInstance itemToUnequip)
    {
        // Each slot is cleared only if it still holds this item, so an item in the other slot is
        // left alone.
        if (m_equippedItems[(int)itemToUnequip.getItemSlot()] == itemToUnequip)
        {   m_equippedItems[(int)itemToUnequip.getItemSlot()] = null;
        }
        if (m_equippedItems[(int)itemToUnequip.getItemSlotExtra()] == itemToUnequip)
        {   m_equippedItems[(int)itemToUnequip.getItemSlotExtra()] = null;
        }
        itemToUnequip.unequipFromUnit();
    }

    public void registerEquippedItem(ItemInstance item) //this is used to register an already equipped item (from a load state, unlike equipItem)
    {
        if (item == null)
        {   return;
        }

        m_equippedItems[(int)item.getItemSlot()] = item;
        m_equippedItems[(int)item.getItemSlotExtra()] = item;
    }

    public void unequipAllItems()
    {
        Unit unit = getOwner();
        // Visits slot values 1 to 10. An item filling two slots is cleared from both on the first
        // hit, so the second slot returns null and is not unequipped again.
        for(int i = 0; i < 10; ++i) 
        {
            ItemInstance item = getItemEquipped((WQItemSlot)(i+1));
            if(item != null)
            {   unequipItem(item);
            }
        }
    }
    
    public void recreateInventory(NSMutableDictionary dict) //this is used to destroy the current inventory(s), and then reload from a dictionary
    {
        for (int it = 0; it < 3; ++it)
        {
            if (m_items[it] != null)
            {   m_items[it].Dispose();
            }
        }
        createInventory(dict);
    }
    
    public bool hasItemWithID(int itemID)
    {
        // Searches green, blue and orange in that order and skips any inventory that does not
        // exist.
        for (int it = 0; it < 3; ++it)
        {
            if(m_items[it] == null)
            {   continue;
            }

            if(m_items[it].hasItemWithID(itemID))
            {   return true;
            }
        }

        return false;
    }
    
    public ItemInstance getItemWithID(int itemID)
    {
        // Returns the first match in green, blue, orange order, or null if none of them holds the
        // ID.
        for (int it = 0; it < 3; ++it)
        {
            if(m_items[it] == null)
            {   continue;
            }
            ItemInstance item = m_items[it].findItemWithID(itemID);
            if(item != null)
            {   return item;
            }
        }

        return null;
    }
    
    /// <summary>
    /// A missing key passes null to InventoryFixedSize, whose handling of it is up to that class.
    /// </summary>
    private void createInventory(NSMutableDictionary dict)
    {
        NSMutableDictionary dictGreen = (NSMutableDictionary)dict.objectForKey("items_green");
        NSMutableDictionary dictBlue = (NSMutableDictionary)dict.objectForKey("items_blue");
        NSMutableDictionary dictOrange = (NSMutableDictionary)dict.objectForKey("items_orange");

        m_items[0] = new InventoryFixedSize(dictGreen);
        m_items[1] = new InventoryFixedSize(dictBlue);
        m_items[2] = new InventoryFixedSize(dictOrange);
    }
    
    /// <summary>
    /// Indexed by item quality minus 1.
    /// </summary>
    private InventoryFixedSize[] m_items = new InventoryFixedSize[3];
    /// <summary>
    /// Indexed directly by the WQItemSlot value, with 11 entries.
    /// </summary>
    private ItemInstance[] m_equippedItems = new ItemInstance[11];
}

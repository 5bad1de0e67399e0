/*
 * Loads item definitions from the database into ItemTemplate objects, keyed by id and held by a
 * reference-counted singleton ItemManager, and models inventory slots that each hold one
 * ItemInstance. The manager's constructor runs two queries, both sorted by item id, and walks them
 * together in one forward pass, so each template gets its warrior-class restrictions before
 * postLoadInitialise builds its use-by string. ItemSlot owns the instance it holds, tells the
 * instance each time its slot changes, and saves or restores itself through an
 * NSMutableDictionary. Lookups go through getTemplate, which returns null for ids that were not
 * loaded.
 */
using System;
using System.Collections.Generic;

public class ItemManager
{
    #region Singleton Pattern
    /// <summary>
    /// Created by the first initialise call; s_refCount counts initialise calls minus destroy calls
    /// and is shared by every instance method below.
    /// </summary>
    private static ItemManager s_singleton = null;
    public static int s_refCount;

    /// <summary>
    /// The first call runs the constructor, and so the full database load. Every call adds one
    /// reference, so each call should be paired with one destroy.
    /// </summary>
    public static ItemManager initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new ItemManager();
        }
        ((ItemManager)s_singleton).addReference();
        return s_singleton;
    }

    /// <summary>
    /// Removes one reference and tears the manager down when the count reaches zero or forced is
    /// non-zero. For example, after two initialise calls, destroy() leaves the count at 1 and keeps
    /// the manager alive, while destroy(1) disposes it at once.
    /// </summary>
    public static void destroy(int forced = 0)
    {
        s_singleton.removeReference(1);
        if ((s_singleton.getReferenceCount() == 0) || (forced != 0))
        {
            if (s_singleton != null)
            {
                ((ItemManager)s_singleton).Dispose();
            }
            s_singleton = null;
        }
    }

    /// <summary>
    /// Returns null before the first initialise and after the manager has been torn down.
    /// </summary>
    public static ItemManager it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return s_singleton != null;
    }
    #endregion

    /// <summary>
    /// Filled only by the constructor, then only read until Dispose clears it.
    /// </summary>
    Dictionary<int, ItemTemplate> m_items = new Dictionary<int, ItemTemplate>();

    public ItemManager()
    {
        // The first query returns one row per item that joins to an equippable type. ItemTemplate
        // reads these columns by position (0 to 22), so the SELECT list and that constructor must
        // change together. ORDER BY Items.id is required by the merge loop below.
        SQLResult allItems = new SQLResult(Database.it().queryDatabase("SELECT Items.id,Items.name,Items.display_name,Items.description," +
            "Items.rp_description,Items.mesh_name,Items.gold,Items.gold_sell_value,Items.uses_size_max,Items.chance_to_spoil,Items.can_have_runes," +
            "Items.is_consumed,Items.is_vendor_item,Items.is_unique,Items.mesh_reflectivity,Items.icon_id,Items.equip_type_id,Items.item_quality_id," +
            "ItemEquippableTypes.attachment_node,ItemEquippableTypes.item_slot_id,item_slot_extra_id,Items.is_trashable,Items.is_legendary " +
            "FROM Items JOIN ItemEquippableTypes ON Items.equip_type_id=ItemEquippableTypes.id " +
            "ORDER BY Items.id"));

        // The second query returns one row per item/class link, also sorted by item id. Because it
        // uses SELECT *, the link's item_id and class columns are read by position (27 and 28), so
        // adding or removing a column in Items would shift them.
        SQLResult allItemClasses = new SQLResult(Database.it().queryDatabase("SELECT * FROM Items JOIN linkItemCanEquip ON Items.id=linkItemCanEquip.item_id " +
            "ORDER BY Items.id"));

        //Now iterate all links and update the correct template with the class useability.
        int navigationIndex = 0;
        int numClassAssignments = allItemClasses.getRowCount();
        int linkAssignmentItemID = allItemClasses.intForColumnIndex(navigationIndex, 27); //linkItemCanEquip.item_id

        int numRowsAllItems = allItems.getRowCount();

        // This is a merge of two sorted lists: navigationIndex only moves forward, so each link
        // row is visited at most once across all items.
        for (int i = 0; i < numRowsAllItems; ++i)
        {
            ItemTemplate item = new ItemTemplate(allItems, i);
            int itemID = item.getID();

            //Fast forward through to the class assignment items
            while (itemID > linkAssignmentItemID && navigationIndex < numClassAssignments)
            {
                // Skips link rows whose item id is lower than the current item's, such as links to
                // items the join dropped. For example, with link ids 3, 3, 5 and current item 5,
                // the index moves past both 3s to reach the 5.
                ++navigationIndex;
                linkAssignmentItemID = allItemClasses.intForColumnIndex(navigationIndex, 27);
            }

            //Scan through assigning all classes setup to this item.
            while (itemID == linkAssignmentItemID)
            {
                // Column 28 holds the warrior type. setWarriorCanEquip also clears the template's
                // anyone-can-equip flag, so an item with any link becomes restricted to the linked
                // classes.
                int targetClass = allItemClasses.intForColumnIndex(navigationIndex, 28); //warrior type that can use this item
                item.setWarriorCanEquip((WQWarriorType)targetClass, true);

                ++navigationIndex;
                // Stops at the last link row so the next read does not go past the end. Items
                // after that point keep their default of being usable by anyone.
                if (navigationIndex == numClassAssignments)
                {
                    break;
                }
                linkAssignmentItemID = allItemClasses.intForColumnIndex(navigationIndex, 27);
            }

            // Must run after all class links are applied, because the use-by string is derived
            // from them.
            item.postLoadInitialise();

            //Cache our item
            m_items[item.getID()] = item;
        }
    }

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }

    /// <summary>
    /// Returns null for unknown ids rather than throwing.
    /// </summary>
    public ItemTemplate getTemplate(int templateID)
    {
        if (!m_items.ContainsKey(templateID))
        {
            return null;
        }
        return m_items[templateID];
    }

    /// <summary>
    /// Empties the cache but does not call Dispose on the templates themselves.
    /// </summary>
    public virtual void Dispose()
    {
        m_items.Clear();
    }
}

/// <summary>
/// One position in an InventoryFixedSize. It holds at most one ItemInstance and is responsible for
/// disposing it.
/// </summary>
public class ItemSlot
{
    private InventoryFixedSize m_owner;
    private int m_index;
    private ItemInstance m_item;
    private ItemSlotType m_slotType;

    //---------------------------------
    // LOAD AND SAVE CONSTRUCTORS
    //---------------------------------
    public ItemSlot(InventoryFixedSize owner, int index, ItemSlotType slotType)
    {
        m_owner = owner;
        m_item = null;
        m_index = index;
        m_slotType = slotType;
    }

    /// <summary>
    /// Restore constructor. It reads the keys written by _saveDictionary. If the "m_item" key is
    /// absent, the slot stays empty. Otherwise the item is rebuilt with this slot as its owner.
    /// </summary>
    public ItemSlot(InventoryFixedSize owner, NSMutableDictionary dictionary)
    {
        m_owner = owner;
        m_item = null;
        m_slotType = (ItemSlotType)dictionary.objectForKey("m_slotType").intValue();
        m_index = dictionary.objectForKey("m_index").intValue();

        NSMutableDictionary itemDictionary = (NSMutableDictionary)dictionary.objectForKey("m_item");
        if (itemDictionary != null)
        {
            m_item = new ItemInstance(this, itemDictionary);
        }
    }

    /// <summary>
    /// Disposes the held item as well, because the slot owns it.
    /// </summary>
    public virtual void Dispose()
    {
        clearSlotAndDeleteItem();
    }

    /// <summary>
    /// Always writes the slot type and index, and writes the item sub-dictionary only when the slot
    /// is occupied. These keys must match the ones read by the restore constructor.
    /// </summary>
    public void _saveDictionary(NSMutableDictionary dictionary)
    {
        dictionary.setObjectforKey(NSNumber.numberWithInt((int)m_slotType), "m_slotType");
        dictionary.setObjectforKey(NSNumber.numberWithInt(m_index), "m_index");
        if (m_item != null)
        {
            NSMutableDictionary itemDictionary = new NSMutableDictionary();
            m_item._saveDictionary(itemDictionary);
            dictionary.setObjectforKey(itemDictionary, "m_item");
        }
    }

    //---------------------------------
    // END LOAD AND SAVE CONSTRUCTORS
    //---------------------------------

    public InventoryFixedSize getOwnerInventory()
    {
        return m_owner;
    }

    public ItemInstance getItem()
    {
        return m_item;
    }

    public int getIndex()
    {
        return m_index;
    }

    /// <summary>
    /// Does nothing for a null or disallowed instance, or for an occupied slot unless
    /// clearSlotIfFull is set. With that flag set, the previous item is disposed before the new one
    /// is stored.
    /// </summary>
    public void addItem(ItemInstance instance, bool clearSlotIfFull = false)
    {
        if (instance == null)
        {
            return;
        }
        else if (!isItemAllowedInSlot(instance))
        {
            return;
        }
        else if (m_item != null)
        {
            if (clearSlotIfFull)
            {
                clearSlotAndDeleteItem(); //reset then carry on..
            }
            else
            {
                return; //nothing else to do
            }
        }

        m_item = instance;
        m_item.onItemSlotChanged(this);
    }

    public void clearSlotAndDeleteItem()
    {
        // The item is captured before clearSlot nulls the field, so it can still be disposed after
        // it has been told it has no slot.
        ItemInstance oldInstance = m_item;
        clearSlot();

        if (oldInstance != null)
        {
            ((ItemInstance)oldInstance).Dispose();
        }
    }

    /// <summary>
    /// Notifies the item of a null slot and drops the reference without disposing it. The caller
    /// becomes responsible for the instance.
    /// </summary>
    public void clearSlot() //without deleting the item
    {
        if (m_item == null)
        {
            return;
        }

        m_item.onItemSlotChanged(null);
        m_item = null;
    }

    /// <summary>
    /// Accepts every instance, so the checks in addItem and swapItems never reject anything.
    /// </summary>
    public bool isItemAllowedInSlot(ItemInstance instance)
    {
        return true;
    }

    /// <summary>
    /// Moves slotA's item into slotB, and does nothing if slotA is empty. If both slots are
    /// occupied, the items are exchanged and each one is told its new slot. If slotB is empty,
    /// slotA is simply emptied without a null-slot notification, and the item is then told it is in
    /// slotB.
    /// </summary>
    public static void swapItems(ItemSlot slotA, ItemSlot slotB)
    {
        if (slotA.m_item == null)
        {
            return;
        }
        else if (!((ItemSlot)slotB).isItemAllowedInSlot(slotA.m_item))
        {
            return;
        }


        ItemInstance instanceA = slotA.m_item;
        ItemInstance instanceB = slotB.m_item;

        //Assign to the other slot.
        if (instanceB != null)
        {
            slotA.m_item = instanceB;
            slotA.m_item.onItemSlotChanged(slotA);
            slotB.m_item = instanceA;
            slotB.m_item.onItemSlotChanged(slotB);
        }
        else //In to empty slot, no swap.
        {
            // Reached only when slotB has no item, so this call finds nothing to dispose.
            slotB.clearSlotAndDeleteItem(); //Extra protection
            slotA.m_item = null;

            slotB.m_item = instanceA;
            slotB.m_item.onItemSlotChanged(slotB);
        }
    }
}

/// <summary>
/// Describes one item type, built from a single row of the ItemManager item query. Only the
/// class-equip flags and the use-by string change after construction, and they change only during
/// loading.
/// </summary>
public class ItemTemplate
{
    private int m_id;
    private string m_internalName;
    private string m_displayName;
    private string m_description;
    private string m_roleplayDescription;
    private string m_meshName;
    private string m_attachmentNode;
    private string m_useBy; //"USE_BY_MARAUDER_ONLY" etc..
    private int m_gold;
    private int m_goldSellValue;
    private int m_maxNumUses;	//use < 2 for no uses (check with doesItemHaveMultipleUses
    private string m_spoilChance;
    private bool m_canHaveRunes;
    private bool m_isConsumable;
    private bool m_isVendorItem;
    private bool m_isUnique;
    private bool m_isTrashable;
    private bool m_isLegendary;
    private float m_specularReflection;
    private int m_iconID;
    private WQEquipType m_equipID;
    private WQItemSlot m_itemSlotID;
    private WQItemSlot m_itemSlotExtraID;
    private WQItemQuality m_itemQualityID;
    /// <summary>
    /// Flags indexed by WQWarriorType. Index 0 being true means the item has no class restriction.
    /// </summary>
    private bool[] m_canWarriorEquip = new bool[12]; //Index 0 set means anyone can equip

    /// <summary>
    /// One bit per warrior class, in the same order as WQWarriorType starting at eWQWarriorFirst.
    /// Compound values are unions of those bits. setUseByString builds a mask in this layout and
    /// matches it against these values.
    /// </summary>
    private enum eMask
    {
        eMaskNone = 0,
        eMaskFirst = 1,
        eMaskMarauder = 1,
        eMaskWaywatcher = 2,
        eMaskIronbreaker = 4,
        eMaskGreyWizard = 8,
        eMaskTrollslayer = 0x0010,
        eMaskWarriorPriest = 0x0020,
        eMaskArchMage = 0x0040,
        eMaskBrightWizard = 0x0080,
        eMaskShadowWarrior = 0x0100,
        eMaskOgreIrongut = 0x0200,
        eMaskWitchHunter = 0x0400,
        eMaskLast = eMaskWitchHunter,
        eMaskElves = (eMaskWaywatcher | eMaskShadowWarrior | eMaskArchMage),
        eMaskDwarves = (eMaskIronbreaker | eMaskTrollslayer),
        eMaskWizardArchMage = (eMaskGreyWizard | eMaskArchMage),
        eMaskMarauderIronbreaker = (eMaskMarauder | eMaskIronbreaker),
        eMaskMarauderWizard = (eMaskMarauder | eMaskGreyWizard),
        eMaskIronbreakerPriest = (eMaskIronbreaker | eMaskWarriorPriest),
        eMaskMarauderWaywatcher = (eMaskMarauder | eMaskWaywatcher),
        eMaskMarauderWaywatcherPriest = (eMaskMarauder | eMaskWaywatcher | eMaskWarriorPriest),
        eMaskMarauderIronbreakerPriest = (eMaskMarauder | eMaskIronbreaker | eMaskWarriorPriest),
        eMaskMarauderDwarves = (eMaskMarauder | eMaskIronbreaker | eMaskTrollslayer),
        eMaskMarauderWaywatcherShadow = (eMaskMarauder | eMaskWaywatcher | eMaskShadowWarrior),
        eMaskWaywatcherArchMage = (eMaskWaywatcher | eMaskArchMage),
        eMaskWaywatcherShadow = (eMaskWaywatcher | eMaskShadowWarrior),
        eMaskMarauderWizards = (eMaskMarauder | eMaskGreyWizard | eMaskBrightWizard),
        eMaskMagicUsers = (eMaskGreyWizard | eMaskArchMage | eMaskBrightWizard),
        eMaskEmpireWizards = (eMaskGreyWizard | eMaskBrightWizard),
    }

    //If only LOAD constructor used  - will act as const Object
    public ItemTemplate(SQLResult result, int rowIndex)
    {
        // Column positions follow ItemManager's SELECT list. Note that quality (17), attachment
        // node (18) and the two slot ids (19, 20) are read out of sequence.
        m_id = result.intForColumnIndex(rowIndex, 0);
        m_internalName = result.stringForColumnIndex(rowIndex, 1);
        // The three text fields are stored already passed through Localisation, unlike the
        // internal, mesh and attachment names.
        m_displayName = Localisation.GetLocalisedString(result.stringForColumnIndex(rowIndex, 2));
        m_description = Localisation.GetLocalisedString(result.stringForColumnIndex(rowIndex, 3));
        m_roleplayDescription = Localisation.GetLocalisedString(result.stringForColumnIndex(rowIndex, 4));
        m_meshName = result.stringForColumnIndex(rowIndex, 5);
        m_gold = result.intForColumnIndex(rowIndex, 6);
        m_goldSellValue = result.intForColumnIndex(rowIndex, 7);
        m_maxNumUses = result.intForColumnIndex(rowIndex, 8);
        m_spoilChance = result.stringForColumnIndex(rowIndex, 9);
        m_canHaveRunes = (result.intForColumnIndex(rowIndex, 10) != 0);
        m_isConsumable = (result.intForColumnIndex(rowIndex, 11) != 0);
        m_isVendorItem = (result.intForColumnIndex(rowIndex, 12) != 0);
        m_isUnique = (result.intForColumnIndex(rowIndex, 13) != 0);
        m_specularReflection = result.intForColumnIndex(rowIndex, 14);
        m_iconID = result.intForColumnIndex(rowIndex, 15);
        m_equipID = (WQEquipType)result.intForColumnIndex(rowIndex, 16);
        m_itemSlotID = (WQItemSlot)result.intForColumnIndex(rowIndex, 19);
        m_itemSlotExtraID = (WQItemSlot)result.intForColumnIndex(rowIndex, 20);
        m_itemQualityID = (WQItemQuality)result.intForColumnIndex(rowIndex, 17);
        m_attachmentNode = result.stringForColumnIndex(rowIndex, 18);
        m_isTrashable = (result.intForColumnIndex(rowIndex, 21) != 0);
        m_isLegendary = (result.intForColumnIndex(rowIndex, 22) != 0);
        m_useBy = null;

        // Empty mesh and attachment names become null, so callers only need to test for null.
        if (m_meshName.Length == 0)
        {
            m_meshName = null;
        }

        if (m_attachmentNode.Length == 0)
        {
            m_attachmentNode = null;
        }

        // Every class flag starts false and the anyone flag starts true. ItemManager then applies
        // the linked restrictions.
        for (int i = 0; i < m_canWarriorEquip.Length; ++i)
        {
            m_canWarriorEquip[i] = false;
        }
        //Anyone can equip until a class restriction is linked
        m_canWarriorEquip[0] = true;
    }

    public virtual void Dispose() { }

    /// <summary>
    /// Must be called after every setWarriorCanEquip call for this template, since the use-by
    /// string is computed once here.
    /// </summary>
    public void postLoadInitialise()
    {
        setUseByString();
    }


    public int getID()
    {
        return m_id;
    }

    public string getDisplayName()
    {
        return m_displayName;
    }

    public string getDescription()
    {
        return m_description;
    }

    public string getRoleplayDescription()
    {
        return m_roleplayDescription;
    }

    public string getMeshName()
    {
        return m_meshName;
    }

    public string getAttachmentNode()
    {
        return m_attachmentNode;
    }

    public int getIconID()
    {
        return m_iconID;
    }

    public WQEquipType getEquipType()
    {
        return m_equipID;
    }

    public WQItemQuality getItemQuality()
    {
        return m_itemQualityID;
    }

    public WQItemSlot getItemSlot()
    {
        return m_itemSlotID;
    }

    public WQItemSlot getItemSlotExtra()
    {
        return m_itemSlotExtraID;
    }

    /// <summary>
    /// Returns true only for more than one use, so values of 0 or 1 both mean a single-use or
    /// no-use item.
    /// </summary>
    public bool doesItemHaveMultipleUses()
    {
        return (m_maxNumUses > 1);
    }

    public bool isConsumable()
    {
        return m_isConsumable;
    }

    public bool isVendorItem()
    {
        return m_isVendorItem;
    }

    public bool isUnique()
    {
        return m_isUnique;
    }

    public bool isTrashable()
    {
        return m_isTrashable;
    }

    public bool isLegendary()
    {
        return m_isLegendary;
    }

    public int getGoldValue()
    {
        return m_gold;
    }

    /// <summary>
    /// A stored value of 0 means a quarter of the buy price, truncated: gold 10 gives 2.5, which
    /// becomes 2. A value of -1 means the item sells for nothing. Any other value is returned as
    /// stored.
    /// </summary>
    public int getGoldSellValue()
    {
        if (m_goldSellValue == 0)
        {
            return (int)(m_gold * 0.25f);
        }
        else if (m_goldSellValue == -1)
        {
            return 0;
        }

        return m_goldSellValue;
    }

    public int getMaxNumUses()
    {
        return m_maxNumUses;
    }

    public string getSpoilChance()
    {
        return m_spoilChance;
    }

    public string getUseBy()
    {
        return m_useBy;
    }

    public float getSpecularReflection()
    {
        return m_specularReflection;
    }

    public bool canHaveRunes()
    {
        return m_canHaveRunes;
    }

    /// <summary>
    /// eWQWarriorNone is always allowed. Unrestricted items allow every class. Otherwise the answer
    /// comes from that class's own flag.
    /// </summary>
    public bool canWarriorEquip(WQWarriorType warriorType)
    {
        if (warriorType == WQWarriorType.eWQWarriorNone) //N/A
        {
            return true;
        }
        else if (m_canWarriorEquip[0])	//Anyone can equip
        {
            return true;
        }

        return m_canWarriorEquip[(int)warriorType];
    }

    /// <summary>
    /// Any call clears the anyone flag, even one passing false. So calling setWarriorCanEquip(x,
    /// false) alone leaves only eWQWarriorNone able to equip the item.
    /// </summary>
    public void setWarriorCanEquip(WQWarriorType warriorType, bool canEquip)
    {
        m_canWarriorEquip[(int)warriorType] = canEquip;
        m_canWarriorEquip[0] = false;
    }

    private void setUseByString()
    {
        // Unrestricted items get an empty string, which is distinct from the null left for
        // unmatched masks below.
        if (m_canWarriorEquip[0])
        {
            m_useBy = String.Empty;
            return;
        }

        int mask = 0;

        WQWarriorType warriorType = WQWarriorType.eWQWarriorFirst;
        // Walks the 11 bits from 1 to 0x400, stepping warriorType alongside, and adds a bit for
        // each allowed class. This relies on WQWarriorType values after eWQWarriorFirst running in
        // eMask order. For example, if only Marauder and Ironbreaker are allowed, the mask is 1 +
        // 4 = 5, which matches eMaskMarauderIronbreaker.
        for (int maskStep = (int)eMask.eMaskFirst; maskStep <= (int)eMask.eMaskLast; maskStep <<= 1)
        {
            mask += canWarriorEquip(warriorType) ? maskStep : 0;
            ++warriorType;
        }

        //Check `enum eMask` to see what each value is representing
        switch (mask)
        {
            case (int)eMask.eMaskMarauder:
                m_useBy = "USE_BY_MARAUDER_ONLY";
                break;
            case (int)eMask.eMaskWaywatcher:
                m_useBy = "USE_BY_WAYWATCHER_ONLY";
                break;
            case (int)eMask.eMaskIronbreaker:
                m_useBy = "USE_BY_IRONBREAKER_ONLY";
                break;
            case (int)eMask.eMaskGreyWizard:
                m_useBy = "USE_BY_WIZARD_ONLY";
                break;
            case (int)eMask.eMaskTrollslayer:
                m_useBy = "USE_BY_TROLLSLAYER_ONLY";
                break;
            case (int)eMask.eMaskWarriorPriest:
                m_useBy = "USE_BY_PRIEST_ONLY";
                break;
            case (int)eMask.eMaskArchMage:
                m_useBy = "USE_BY_ARCHMAGE_ONLY";
                break;
            case (int)eMask.eMaskBrightWizard:
                m_useBy = "USE_BY_BRIGHT_WIZARD_ONLY";
                break;
            case (int)eMask.eMaskOgreIrongut:
                m_useBy = "USE_BY_OGRE_ONLY";
                break;
            case (int)eMask.eMaskShadowWarrior:
                m_useBy = "USE_BY_SHADOW_WARRIOR_ONLY";
                break;
            // Compound values
            case (int)eMask.eMaskElves:
                m_useBy = "USE_BY_ELVES_ONLY";
                break;
            case (int)eMask.eMaskDwarves:
                m_useBy = "USE_BY_DWARVES_ONLY";
                break;
            case (int)eMask.eMaskWizardArchMage:
                m_useBy = "USE_BY_WIZARD_ARCHMAGE_ONLY";
                break;
            case (int)eMask.eMaskMarauderIronbreaker:
                m_useBy = "USE_BY_MARAUDER_IRONBREAKER_ONLY";
                break;
            case (int)eMask.eMaskMarauderWizard:
                m_useBy = "USE_BY_MARAUDER_WIZARD_ONLY";
                break;
            case (int)eMask.eMaskIronbreakerPriest:
                m_useBy = "USE_BY_IRONBREAKER_PRIEST_ONLY";
                break;
            case (int)eMask.eMaskMarauderWaywatcher:
                m_useBy = "USE_BY_MARAUDER_WAYWATCHER_ONLY";
                break;
            case (int)eMask.eMaskMarauderWaywatcherPriest:
                m_useBy = "USE_BY_MARAUDER_WAYWATCHER_PRIEST_ONLY";
                break;
            case (int)eMask.eMaskMarauderIronbreakerPriest:
                m_useBy = "USE_BY_MARAUDER_IRONBREAKER_PRIEST_ONLY";
                break;
            case (int)eMask.eMaskMarauderDwarves:
                m_useBy = "USE_BY_MARAUDER_DWARVES_ONLY";
                break;
            case (int)eMask.eMaskMarauderWaywatcherShadow:
                m_useBy = "USE_BY_MARAUDER_WAYWATCHER_SHADOW_ONLY";
                break;
            case (int)eMask.eMaskWaywatcherArchMage:
                m_useBy = "USE_BY_WAYWATCHER_ARCHMAGE_ONLY";
                break;
            case (int)eMask.eMaskWaywatcherShadow:
                m_useBy = "USE_BY_WAYWATCHER_SHADOW_ONLY";
                break;
            case (int)eMask.eMaskMarauderWizards:
                m_useBy = "USE_BY_MARAUDER_WIZARDS_ONLY";
                break;
            case (int)eMask.eMaskMagicUsers:
                m_useBy = "USE_BY_MAGIC_USERS_ONLY";
                break;
            case (int)eMask.eMaskEmpireWizards:
                m_useBy = "USE_BY_EMPIRE_WIZARDS_ONLY";
                break;
            case (int)eMask.eMaskWitchHunter:
                m_useBy = "HERO_WITCH_HUNTER_ARCHITYPE";
                break;
            // Any combination not listed here, including a mask of 0, leaves m_useBy at the null
            // set by the constructor.
            default:
                break;
        }
    }
}

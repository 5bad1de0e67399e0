/*
 * Holds the summary of one saved adventure and converts it to and from an NSMutableDictionary. The
 * summary covers party name, description, map region, accumulated play time, difficulty, save
 * timestamp and the owned non-consumable expansion packs. The dictionary constructor reads each
 * field with a fallback default, and _saveDictionary writes the same keys. Both share one field
 * block switched by a constant SAVING flag, so key names match in each direction. Play time grows
 * only through systemUpdate. Purchase data is rebuilt from the Store whenever a fresh header is
 * made or a save is written.
 */
using System;
using ExtensionMethods;

using i32 = System.Int32;

using f32 = System.Single;

using NSUInteger = System.UInt32;

using NSInteger = System.Int32;

public class AdventureHeader
{
    private string m_partyName;

    private string m_description;

    private WQMapRegion m_region;

    private double m_playDuration;

    private eDifficulty m_difficulty;

    private NSDate m_saveDate;

    /// <summary>
    /// Maps a pack number, written as a decimal string, to true for each owned non-consumable pack;
    /// it is loaded from "exp_data" or filled from the Store.
    /// </summary>
    private NSMutableDictionary m_purchasesMade;

    /// <summary>
    /// Starts a new adventure at the first region on Casual with zero play time, stamped with the
    /// current time, and snapshots the current Store purchases.
    /// </summary>
    public AdventureHeader()
    {
        m_partyName = string.Empty;
        m_description = string.Empty;
        m_region = WQMapRegion.eWQMapRegionFirst;
        m_playDuration = 0.0;
        m_difficulty = eDifficulty.eDifficultyCasual;
        m_saveDate = NSDate.date();
        m_purchasesMade = new NSMutableDictionary();
        fillInPurchases(m_purchasesMade);
    }

    /// <summary>
    /// Loads a header written by _saveDictionary. Missing string keys fall back to fixed default
    /// text; missing numeric keys fall back to the first region, zero time and Casual. If
    /// dictionary is null nothing is assigned, so every field keeps its default-initialised value
    /// (null or zero).
    /// </summary>
    public AdventureHeader(NSMutableDictionary dictionary)
    {
        if (dictionary != null)
        {
            // With SAVING false only the else branches run; the if branches mirror _saveDictionary
            // so both sides list the same keys in the same order.
            const bool SAVING = false;
            if (SAVING)
            {
                if (m_partyName != null)
                    dictionary.setObjectforKey(m_partyName, "m_partyName");
            }
            else
            {
                m_partyName = StringFunctions.initWithString(GlobalMembersSaveLoad.ObjectForKeyNSString(dictionary, "m_partyName", "The Nameless Ones"));
            }

            if (SAVING)
            {
                if (m_description != null)
                    dictionary.setObjectforKey(m_description, "m_description");
            }
            else
            {
                m_description = StringFunctions.initWithString(GlobalMembersSaveLoad.ObjectForKeyNSString(dictionary, "m_description", "Wandering the Old World"));
            }

            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber((int)m_region), "m_region");
            else
            {
                int value = 0;
                // Enum values are stored as NSNumber ints, so the value is read into an int and
                // then cast back to WQMapRegion.
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<WQMapRegion>(dictionary, "m_region", WQMapRegion.eWQMapRegionFirst), ref value);
                m_region = (WQMapRegion)value;
            }

            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_playDuration), "m_playDuration");
            else
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<f32>(dictionary, "m_playDuration", 0.0f), ref m_playDuration);

            if (SAVING)
            {
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber((int)m_difficulty), "m_difficulty");
            }
            else
            {
                int value = 0;
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<eDifficulty>(dictionary, "m_difficulty", eDifficulty.eDifficultyCasual), ref value);
                m_difficulty = (eDifficulty)value;
            }

            // A save without "exp_data" gets an empty purchase dictionary rather than null, so
            // after loading a non-null dictionary getPurchasedDictionary returns an object.
            var data = (NSMutableDictionary)dictionary.objectForKey("exp_data");
            if (data != null)
            {
                m_purchasesMade = data;
            }
            else
            {
                m_purchasesMade = new NSMutableDictionary();
            }

            // The save date comes from the stored "save_date" entry, which _saveDictionary sets to
            // the time of saving.
            m_saveDate = (NSDate)dictionary.objectForKey("save_date").pointerValue();
        }
    }

    public virtual void Dispose()
    {
        m_description.release();
        m_partyName.release();
        m_purchasesMade.release();
    }

    /// <summary>
    /// Writes the header into dictionary under the keys the loading constructor reads. Null strings
    /// are skipped, so those keys are absent and load back as the default text.
    /// </summary>
    public virtual void _saveDictionary(NSMutableDictionary dictionary)
    {
        const bool SAVING = true;

        if (SAVING)
        {
            if (m_partyName != null)
                dictionary.setObjectforKey(m_partyName, "m_partyName");
        }
        else
        {
            m_partyName = StringFunctions.initWithString(GlobalMembersSaveLoad.ObjectForKeyNSString(dictionary, "m_partyName", "The Nameless Ones"));
        }

        if (SAVING)
        {
            if (m_description != null)
                dictionary.setObjectforKey(m_description, "m_description");
        }
        else
        {
            m_description = StringFunctions.initWithString(GlobalMembersSaveLoad.ObjectForKeyNSString(dictionary, "m_description", "Wandering the Old World"));
        }

        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber((int)m_region), "m_region");
        else
        {
            int value = 0;
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<WQMapRegion>(dictionary, "m_region", WQMapRegion.eWQMapRegionFirst), ref value);
            m_region = (WQMapRegion)value;
        }

        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_playDuration), "m_playDuration");
        else
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<f32>(dictionary, "m_playDuration", 0.0f), ref m_playDuration);

        if (SAVING)
        {
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber((int)m_difficulty), "m_difficulty");
        }
        else
        {
            int value = 0;
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<eDifficulty>(dictionary, "m_difficulty", eDifficulty.eDifficultyCasual), ref value);
            m_difficulty = (eDifficulty)value;
        }

        // The timestamp written is the moment of saving, not m_saveDate; reloading the dictionary
        // picks up this new time.
        dictionary.setObjectforKey(NSDate.date(), "save_date");

        // Purchases are re-queried from the Store at each save instead of copying m_purchasesMade,
        // so the saved set reflects ownership at save time.
        var data = new NSMutableDictionary();
        fillInPurchases(data);
        dictionary.setObjectforKey(data, "exp_data");
    }

    /// <summary>
    /// Adds each float time step to the double total; after construction or loading, this is the
    /// only place play time grows.
    /// </summary>
    public void systemUpdate(f32 timeStep)
    {
        m_playDuration += timeStep;
    }

    public void setDifficulty(eDifficulty difficulty)
    {
        m_difficulty = difficulty;
    }

    public eDifficulty getDifficulty()
    {
        return m_difficulty;
    }

    public double getPlayDuration()
    {
        return m_playDuration;
    }

    public void setMapRegion(WQMapRegion region)
    {
        m_region = region;
    }

    public WQMapRegion getMapRegion()
    {
        return m_region;
    }

    /// <summary>
    /// Releases the previous name before replacing it; the new string is stored as given.
    /// </summary>
    public void setPartyName(string name)
    {
        m_partyName.release();
        m_partyName = name;
    }

    public string getPartyName()
    {
        return m_partyName;
    }

    public NSDate getSaveDate()
    {
        return m_saveDate;
    }

    public void setDescription(string description)
    {
        m_description.release();
        m_description = description;
    }

    public string getDescription()
    {
        return m_description;
    }

    /// <summary>
    /// Answers true for every pack; neither m_purchasesMade nor the Store is consulted.
    /// </summary>
    public bool isPurchased(WQExpansionPack expansion)
    {
        return true;
    }

    public NSMutableDictionary getPurchasedDictionary()
    {
        return m_purchasesMade;
    }

    /// <summary>
    /// Records ownership for pack numbers 1 through 23. Example: if pack 5 is owned and not
    /// consumable, the key "5" maps to true. Unowned packs get no entry at all, so absence means
    /// not owned.
    /// </summary>
    private void fillInPurchases(NSMutableDictionary dictionary)
    {
        for (int i = 1; i < 24; ++i)
        {
            var pack = (WQExpansionPack)i;

            // we don't care about consumable.
            var isConsumable = Store.defaultStore().isProductConsumable(pack);
            if (isConsumable)
                continue;

            var isPurchased = Store.defaultStore().isProductPurchased(pack);
            if (isPurchased)
                dictionary.setObjectforKey((NSObject)true, i.stringValue());
        }
    }

}

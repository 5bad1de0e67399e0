/*
 * Tracks the party's position on the world map and the state tied to it. That state is the current
 * and target location IDs, travel progress in weeks, the last settlement visited, per-location
 * discovery status, the blue quest state and the vendors in stock. It is loaded by a dictionary
 * constructor and written by _saveDictionary. Both share one field block switched by a constant
 * SAVING flag, so each key is read and written the same way. Travel progress is derived from the
 * two week counters. regenerateVendors rebuilds the vendor list from the database for the target
 * location or, with no target, the current one.
 */
using System;
using ExtensionMethods;

using i32 = System.Int32;

using f32 = System.Single;

using NSUInteger = System.UInt32;

using NSInteger = System.Int32;

public class MapStatus
{
    /// <summary>
    /// Location IDs are resolved through MapLocationData; regenerateVendors treats 0 in
    /// m_targetLocation as no target.
    /// </summary>
    private i32 m_currentLocation;

    private i32 m_targetLocation;

    private i32 m_weeksTravelled;

    /// <summary>
    /// Divisor for both progress methods; when it is 0, getCurrentParametricTravelProgress yields
    /// NaN or an infinity.
    /// </summary>
    private i32 m_weeksToTravel;

    private i32 m_lastSettlementID;

    /// <summary>
    /// Null when a loaded save had no "m_blueQuestStatus" entry, so callers of getBlueQuestStatus
    /// must allow for that; Dispose and saving both skip it when null.
    /// </summary>
    private BlueQuestStatus m_blueQuestStatus;

    /// <summary>
    /// Only locations that have been set are stored; getLocationStatus reports any other ID as
    /// undiscovered.
    /// </summary>
    private MapLocationStatusMap m_locationStatuses = new MapLocationStatusMap();

    //Vendor specific data
    private NSMutableArray<Vendor> m_vendors;

    /// <summary>
    /// New game state: the party stands at location 85, with locations 37 and 95 marked discovered
    /// and 37 recorded as the last settlement; no travel is in progress.
    /// </summary>
    public MapStatus()
    {
        m_currentLocation = 85;
        m_targetLocation = 0;
        m_weeksToTravel = 0;
        m_weeksTravelled = 0;

        setLocationStatus(37, MapLocationStatus.eMapLocationDiscovered);
        setLocationStatus(95, MapLocationStatus.eMapLocationDiscovered);
        setLastSettlementVisited(37);

        m_vendors = new NSMutableArray<Vendor>();

        m_blueQuestStatus = new BlueQuestStatus();
    }

    /// <summary>
    /// Loads state written by _saveDictionary. Missing numeric keys default to location 1, target
    /// 0, zero weeks and settlement 37. With a null dictionary only the empty status map is
    /// created, leaving m_vendors and m_blueQuestStatus null.
    /// </summary>
    public MapStatus(NSMutableDictionary dictionary)
    {
        m_locationStatuses = new MapLocationStatusMap();

        const bool SAVING = false;
        if (dictionary != null)
        {
            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_currentLocation), "m_currentLocation");
            else // everything below is part of the loading scheme.
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_currentLocation", 1), ref m_currentLocation);

            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_targetLocation), "m_targetLocation");
            else
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_targetLocation", 0), ref m_targetLocation);

            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_weeksToTravel), "m_weeksToTravel");
            else
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_weeksToTravel", 0), ref m_weeksToTravel);

            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_weeksTravelled), "m_weeksTravelled");
            else
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_weeksTravelled", 0), ref m_weeksTravelled);

            if (SAVING)
                dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_lastSettlementID), "m_lastSettlementID");
            else
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_lastSettlementID", 37), ref m_lastSettlementID);

            if (SAVING)
            {
                if (m_blueQuestStatus != null)
                {
                    var tempMap = new NSMutableDictionary().initWithCapacity(0);

                    m_blueQuestStatus._saveDictionary(tempMap);
                    dictionary.setObjectforKey(tempMap, "m_blueQuestStatus");
                    tempMap.release();
                }
            }
            else
            {
                // A missing quest entry leaves m_blueQuestStatus null instead of creating a fresh
                // one, unlike the parameterless constructor.
                var data = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey(dictionary, "m_blueQuestStatus");
                if (data != null)
                {
                    m_blueQuestStatus = new BlueQuestStatus(data);
                }
                else
                {
                    m_blueQuestStatus = null;
                }
            }

            if (SAVING)
            {
                var tempMap = new NSMutableDictionary().initWithCapacity(0);
                foreach (var it in m_locationStatuses)
                {
                    tempMap.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(it.Value), it.Key.stringValue());
                }
                dictionary.setObjectforKey(tempMap, "m_locationStatuses");
                tempMap.release();
            }
            else
            {
                var tempMap = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey(dictionary, "m_locationStatuses");

                // Keys were saved as decimal strings, so each is parsed back to an int. For
                // example, "37" becomes location 37, and its stored status number is cast to
                // MapLocationStatus.
                foreach (string keyString in tempMap.Keys)
                {
                    var key = Convert.ToInt32(keyString);
                    var locationStatus = 0;
                    GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<MapLocationStatus>(tempMap, keyString, MapLocationStatus.eMapLocationDiscovered), ref locationStatus);
                    m_locationStatuses[key] = (MapLocationStatus)locationStatus;
                }

            }

            m_vendors = new NSMutableArray<Vendor>();
            
            // Each saved vendor is its own sub-dictionary, rebuilt through the Vendor dictionary
            // constructor in saved order.
            var vendors = (NSMutableArray)dictionary.objectForKey("m_vendors");
            foreach (NSMutableDictionary vendor in vendors)
            {
                var tempVendor = new Vendor(vendor);
                m_vendors.addObject(tempVendor);
            }


            // After loading, location 15 is marked discovered regardless of the save, overwriting
            // any stored status for it.
            setLocationStatus(15, MapLocationStatus.eMapLocationDiscovered);
        }
    }

    /// <summary>
    /// Disposes each vendor and, if present, the quest state; the location map needs no cleanup
    /// here.
    /// </summary>
    public virtual void Dispose()
    {
        foreach (var it in m_vendors)
            if (it != null)
                it.Dispose();

        m_vendors.release();
        
        if (m_blueQuestStatus != null)
            m_blueQuestStatus.Dispose();
    }

    /// <summary>
    /// Writes every field under the keys the loading constructor reads; the quest sub-dictionary is
    /// written only when quest state exists.
    /// </summary>
    public virtual void _saveDictionary(NSMutableDictionary dictionary)
    {
        const bool SAVING = true;
        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_currentLocation), "m_currentLocation");
        else // everything below is part of the loading scheme.
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_currentLocation", 1), ref m_currentLocation);

        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_targetLocation), "m_targetLocation");
        else
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_targetLocation", 0), ref m_targetLocation);

        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_weeksToTravel), "m_weeksToTravel");
        else
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_weeksToTravel", 0), ref m_weeksToTravel);

        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_weeksTravelled), "m_weeksTravelled");
        else
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_weeksTravelled", 0), ref m_weeksTravelled);

        if (SAVING)
            dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_lastSettlementID), "m_lastSettlementID");
        else
            GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<i32>(dictionary, "m_lastSettlementID", 37), ref m_lastSettlementID);

        if (SAVING)
        {
            if (m_blueQuestStatus != null)
            {
                var tempMap = new NSMutableDictionary().initWithCapacity(0);

                m_blueQuestStatus._saveDictionary(tempMap);
                dictionary.setObjectforKey(tempMap, "m_blueQuestStatus");
                tempMap.release();
            }
        }
        else
        {
            var data = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey(dictionary, "m_blueQuestStatus");
            if (data != null)
            {
                m_blueQuestStatus = new BlueQuestStatus(data);
            }
            else
            {
                m_blueQuestStatus = null;
            }
        }

        if (SAVING)
        {
            var tempMap = new NSMutableDictionary().initWithCapacity(0);
            foreach (var it in m_locationStatuses)
            {
                // The location ID is turned into a string via NSNumber so the dictionary keys are
                // text, matching the Convert.ToInt32 parse on load.
                tempMap.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber((int)it.Value), GlobalMembersNSNumberHelper.ValueToNSNumber(it.Key).stringValue());
            }
            dictionary.setObjectforKey(tempMap, "m_locationStatuses");
            tempMap.release();
        }
        else
        {
            var tempMap = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey(dictionary, "m_locationStatuses");

            foreach (string keyString in tempMap.Keys)
            {
                var key = Convert.ToInt32(keyString);
                var locationStatus = 0;
                GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<MapLocationStatus>(tempMap, keyString, MapLocationStatus.eMapLocationDiscovered), ref locationStatus);
                m_locationStatuses[key] = (MapLocationStatus)locationStatus;
            }

        }

        // NOTE:: This needs to be the latest because in order for the loader to be backwards compatible, it will essentially ignore everything
        // inside the subscripts.
        var vendors = new NSMutableArray();
        foreach (var it in m_vendors)
        {
            var tempDict = new NSMutableDictionary();
            // Each vendor writes itself into a fresh sub-dictionary, and the saved list keeps
            // vendor order.
            var tempVendor = (Vendor)it.pointerValue();
            tempVendor._saveDictionary(tempDict);
            vendors.addObject(tempDict);
        }
        dictionary.setObjectforKey(vendors, "m_vendors");

    }

    public void setCurrentLocation(i32 locationID)
    {
        m_currentLocation = locationID;
    }

    public i32 getCurrentLocationID()
    {
        return m_currentLocation;
    }

    /// <summary>
    /// Resolves the stored ID through MapLocationData on each call rather than caching a
    /// MapLocation.
    /// </summary>
    public MapLocation getCurrentLocation()
    {
        return MapLocationData.it().getMapLocation(m_currentLocation);
    }

    public void setTargetLocation(i32 locationID)
    {
        m_targetLocation = locationID;
    }

    public i32 getTargetLocationID()
    {
        return m_targetLocation;
    }

    public MapLocation getTargetLocation()
    {
        return MapLocationData.it().getMapLocation(m_targetLocation);
    }

    /// <summary>
    /// True when the destination is a dungeon; isCurrentRouteAwayFromDungeon instead checks the
    /// location being left.
    /// </summary>
    public bool isCurrentRouteTowardsDungeon()
    {
        var targetLocation = getTargetLocation();
        return targetLocation.isDungeon();
    }

    public bool isCurrentRouteAwayFromDungeon()
    {
        var currentLocation = getCurrentLocation();
        return currentLocation.isDungeon();
    }

    public void setLocationStatus(i32 locationID, MapLocationStatus status)
    {
        m_locationStatuses[locationID] = status;
    }

    /// <summary>
    /// Any ID never set reads as undiscovered, so a location needs no map entry until its status
    /// changes.
    /// </summary>
    public MapLocationStatus getLocationStatus(i32 locationID)
    {
        if (!m_locationStatuses.ContainsKey(locationID))
        {
            return MapLocationStatus.eMapLocationUndiscovered;
        }

        return m_locationStatuses[locationID];
    }

    public MapLocationStatusMap getLocationStatusMap()
    {
        return m_locationStatuses;
    }

    /// <summary>
    /// Fraction of the trip done: 2 of 4 weeks gives 0.5. The result is not clamped, so a count
    /// beyond the total gives a value above 1.
    /// </summary>
    public f32 getCurrentParametricTravelProgress()
    {
        return (float)m_weeksTravelled / m_weeksToTravel;
    }

    /// <summary>
    /// Progress one week ahead, capped at 1: 2 of 4 gives 0.75, while 4 of 4 computes 1.25 and
    /// returns 1.0. A zero total with non-negative weeks travelled gives infinity, which the cap
    /// also turns into 1.0.
    /// </summary>
    public f32 getNextWeekParametricTravelProgress()
    {
        var nextWeeks = (float)m_weeksTravelled + 1;
        var floatProgress = nextWeeks / m_weeksToTravel;
        if (floatProgress >= 1.0f)
            return 1.0f;

        return floatProgress;
    }

    public i32 getWeeksToTravel()
    {
        return m_weeksToTravel;
    }

    public void setWeeksToTravel(i32 weeks)
    {
        m_weeksToTravel = weeks;
    }

    public i32 getWeeksTravelled()
    {
        return m_weeksTravelled;
    }

    public void setWeeksTravelled(i32 weeks)
    {
        m_weeksTravelled = weeks;
    }

    public i32 getLastSettlementVisited()
    {
        return m_lastSettlementID;
    }

    public void setLastSettlementVisited(i32 settlementID)
    {
        m_lastSettlementID = settlementID;
    }

    public BlueQuestStatus getBlueQuestStatus()
    {
        return m_blueQuestStatus;
    }

    public NSMutableArray<Vendor> getCurrentVendors()
    {
        return m_vendors;
    }

    /// <summary>
    /// Throws away the current vendors and builds a new set for the settlement being travelled to,
    /// or for the current location when the target is 0. Each vendor linked to that settlement in
    /// linkSettlementVendor is created by ID and given a regenerated inventory before being added.
    /// </summary>
    public void regenerateVendors()
    {
        foreach (var it in m_vendors)
        {
            // Each old vendor is disposed before the list is cleared, since removeAllObjects only
            // drops the references.
            var vendor = (Vendor)it.pointerValue();
            if (vendor != null)
            {
                vendor.Dispose();
            }
        }

        m_vendors.removeAllObjects();

        var currentSettlementOrTargetID = m_targetLocation;

        // If there isn't a target location get the vendors at the current location
        if (currentSettlementOrTargetID == 0)
            currentSettlementOrTargetID = m_currentLocation;

        string queryString = NSString.stringWithFormat("SELECT vendor_id FROM linkSettlementVendor WHERE settlement_id=%i", currentSettlementOrTargetID);
        var query = new SQLResult(Database.it().queryDatabase(queryString));
        for (var i = 0; i < query.getRowCount(); ++i)
        {
            // Column 0 is vendor_id, the only column the query selects.
            var vendorID = query.intForColumnIndex(i, 0);
            var tempVendor = new Vendor(vendorID);
            tempVendor.regenerateInventory(-1);
            m_vendors.addObject(tempVendor);
        }
    }

}

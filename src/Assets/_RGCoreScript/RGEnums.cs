/// <summary>
/// Static helpers for dungeon and rumour generation: monster table IDs by level and denizen, room
/// counts by size, objective rooms, tile sets, SQL WHERE clauses for monster tables, the level a
/// dungeon is built at, and its primary and secondary denizens. Most choices draw from
/// RandomNumbers, by modulo or through weighted picks, and several depend on which expansion packs
/// the Store reports as purchased, so repeated calls with the same inputs can differ. The
/// location-based helpers fall back to defaults when MapLocationData has no entry for the ID.
/// </summary>
public static class GlobalMembersRumourMillEnums
{
	/// <summary>
	/// Three weights that sum to 100.
	/// </summary>
	internal static int[] s_rumourWeights = new int[3]{15,60,25};
	/// <summary>
	/// Four display strings, the last for an unknown size.
	/// </summary>
	internal static string[] s_dungeonSizeString = new string[4]{ "Small", "Medium", "Large", "Unknown"};
	/// <summary>
	/// Covers levels 0 to 9 for three denizen types; any other level or denizen returns 0. The
	/// first-denizen and Skaven cases return identical IDs.
	/// </summary>
	internal static int GetStandardMonsterTableForLevel(int level, WQDenizen denizens)
	{
		switch(denizens)
		{
		case WQDenizen.eWQDenizenFirst:
			switch(level)
			{
			case 0:
				return 198;
			case 1:
				return 199;
			case 2:
				return 200;
			case 3:
				return 201;
			case 4:
				return 202;
			case 5:
				return 203;
			case 6:
				return 204;
			case 7:
				return 205;
			case 8:
				return 206;
			case 9:
				return 207;
			}
			break;
		case WQDenizen.eWQDenizenOrcsGoblins:
			switch(level)
			{
			case 0:
				return 188;
			case 1:
				return 189;
			case 2:
				return 190;
			case 3:
				return 191;
			case 4:
				return 192;
			case 5:
				return 193;
			case 6:
				return 194;
			case 7:
				return 195;
			case 8:
				return 196;
			case 9:
				return 197;
			}
			break;
		case WQDenizen.eWQDenizenSkaven:
			switch(level)
			{
			case 0:
				return 198;
			case 1:
				return 199;
			case 2:
				return 200;
			case 3:
				return 201;
			case 4:
				return 202;
			case 5:
				return 203;
			case 6:
				return 204;
			case 7:
				return 205;
			case 8:
				return 206;
			case 9:
				return 207;
			}
			break;
		default:
			break;
		}
		return 0;
	}
	
	/// <summary>
	/// An unknown size is first resolved by weights 33/34/33, and the picked index is cast straight
	/// to DungeonSize. Small gives 5–6 rooms, medium and any other value 7–9, large 10–11, e.g. a
	/// random 14 for medium gives 14 % 3 + 7 = 9. The initial 10 is always replaced by the switch.
	/// </summary>
	internal static int GetDungeonRequiredRooms(DungeonSize dungeonSize)
	{
		int randomNumberOfRooms = 10;
		if(dungeonSize == DungeonSize.eDungeonUnknown)
        {
			int[] dungeonSizeWeights = new int[]{33,34,33};
			dungeonSize = (DungeonSize)(GlobalMembersMathsFunctions.GetRandomValueWeighted(dungeonSizeWeights, 3, 100));
        }
		switch (dungeonSize)
		{
			case DungeonSize.eDungeonSmall:
				randomNumberOfRooms = ((RandomNumbers.NextNumber()) % 2) + 5;
				break;
			case DungeonSize.eDungeonMedium:
				randomNumberOfRooms = ((RandomNumbers.NextNumber()) % 3) + 7;
				break;
			case DungeonSize.eDungeonLarge:
				randomNumberOfRooms = ((RandomNumbers.NextNumber()) % 2) + 10;
                break;
			default:
				randomNumberOfRooms = ((RandomNumbers.NextNumber()) % 3) + 7;
                break;
		}

        return randomNumberOfRooms;
	}

	/// <summary>
	/// Skaven and vampire tilesets have their own room lists, and every other tileset uses the
	/// default list; one entry is picked by random modulo the list count.
	/// </summary>
	internal static string GetRandomObjectiveRoom(WQTileSet tileSet)
	{
		NSMutableArray<string> objectiveRooms = null;
		switch (tileSet)
		{
			case WQTileSet.eWQTileSetSkaven:
				objectiveRooms = NSMutableArray<string>.arrayWithObjects(new string[]{"ska_objroom_02", "ska_objroom_04", null});
				break;
			case WQTileSet.eWQTileSetVampires:
				objectiveRooms = NSMutableArray<string>.arrayWithObjects(new string[]{"ud_objroom_01", "ud_objroom_02", "ud_objroom_03",null});
				break;
			default:
				objectiveRooms = NSMutableArray<string>.arrayWithObjects(new string[]{"og_objroom_01", "og_objroom_03", "og_objroom_04", "og_objroom_05", null});
				break;
		}

		int randomRoomIndex = ((RandomNumbers.NextNumber()) % objectiveRooms.count());
		return objectiveRooms.objectAtIndex(randomRoomIndex);
	}

	/// <summary>
	/// With the vampire tileset purchased, undead dungeons always use it and others have a 25%
	/// chance. Otherwise the location's region weights decide, with unknown locations treated as
	/// the first region. The picked index is shifted by 1 before the cast, e.g. Reikland's
	/// 30/0/30/0/40/0 yields index 0, 2 or 4 and so tileset values 1, 3 or 5.
	/// </summary>
	internal static WQTileSet GetDungeonTileSet(int dungeonLocationID, WQDenizen dungeonPrimaryDenizens)
	{
		MapLocation mapLocation = MapLocationData.it().getMapLocation(dungeonLocationID);
		WQMapRegion mapRegion = WQMapRegion.eWQMapRegionFirst;
		if (mapLocation != null)
		{
			mapRegion = mapLocation.getRegionID();
		}

		if (Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackTilesetVampire))
		{
			if (dungeonPrimaryDenizens == WQDenizen.eWQDenizenZombiesVampires || dungeonPrimaryDenizens == WQDenizen.eWQDenizenSkeletonsNecromancer)
			{
				return WQTileSet.eWQTileSetVampires;
			}

			int randNum = ((RandomNumbers.NextNumber()) % 100);
			if (randNum < 25)
			{
				return WQTileSet.eWQTileSetVampires;
			}
		}


		switch (mapRegion)
		{
			case WQMapRegion.eWQMapRegionFirst:
				int[] avaWeights = new int[] { 40, 30, 30, 0, 0, 0 };
				return (WQTileSet)(GlobalMembersMathsFunctions.GetRandomValueWeighted(avaWeights, 6, 100) + 1);

			case WQMapRegion.eWQMapRegionAverland:
				int[] avWeights = new int[] { 0, 0, 0, 100, 0, 0 };
				return (WQTileSet)(GlobalMembersMathsFunctions.GetRandomValueWeighted(avWeights, 6, 100) + 1);

			case WQMapRegion.eWQMapRegionWissenland:
				int[] avw1Weights = new int[] { 0, 0, 0, 100, 0, 0 };
				return (WQTileSet)(GlobalMembersMathsFunctions.GetRandomValueWeighted(avw1Weights, 6, 100) + 1);

			case WQMapRegion.eWQMapRegionReikland:
				int[] r1aWeights = new int[] { 30, 0, 30, 0, 40, 0 };
				return (WQTileSet)(GlobalMembersMathsFunctions.GetRandomValueWeighted(r1aWeights, 6, 100) + 1);

			default:
				int[] avWeights2 = new int[] { 50, 50, 0, 0, 0, 0 };
				return (WQTileSet)(GlobalMembersMathsFunctions.GetRandomValueWeighted(avWeights2, 6, 100) + 1);
		}
	}

    /// <summary>
    /// The level is passed 0-based and written 1-based, e.g. 2 gives "level=3"; -1 drops the level
    /// condition. isBoss picks "=" or "&lt;&gt;" for is_objective. A renamables count of 0 or less
    /// adds nothing. Two denizens are joined with OR, while a secondary without a primary is
    /// ignored.
    /// </summary>
    internal static string GetMonsterTableQuery(int level, bool isBoss, int renamables, 
		WQDenizen primaryDenizens = WQDenizen.eWQDenizenNone, WQDenizen secondaryDenizens = WQDenizen.eWQDenizenNone, string filter = null)
	{
        string query = "WHERE";

        if (level != -1)
        {
            query += NSString.stringWithFormat(" level=%i", new object[] { level + 1 });
            query += NSString.stringWithFormat(" AND is_objective%1", new object[] { isBoss==true ? "=" : "<>" });
        }
        else
        {
            query += NSString.stringWithFormat(" is_objective%1", new object[] { isBoss==true ? "=" : "<>" });
        }

        if (renamables > 0)
        {
            query += NSString.stringWithFormat(" AND renamable_count=%i", new object[] { renamables });
        }

        if(primaryDenizens != WQDenizen.eWQDenizenNone)
        {
			if(secondaryDenizens!= WQDenizen.eWQDenizenNone)
			{
            	query += NSString.stringWithFormat(" AND ( denizens_id=%i OR denizens_id=%i )", new object[] { primaryDenizens, secondaryDenizens });
			}
			else
			{
				query += NSString.stringWithFormat(" AND denizens_id=%i", new object[] { primaryDenizens });
			}
        }

        if (filter != null)
        {
            // Single quotes in the filter are doubled before it goes into the LIKE pattern; with
            // no filter, only rows whose filter is empty or NULL match.
            query += " AND filter LIKE " + "'%%" + filter.Replace("'", "''") + "%%'";
        }
        else
        {
            query += " AND (filter='' OR filter IS NULL)";
        }

        return query;
	}

    internal static string GetMonsterTableQueryFromID(int _id)
	{
		return NSString.stringWithFormat("WHERE id=%i", new object[] { _id });
	}

	/// <summary>
	/// Only caps, never raises: undead denizens cap at 7, and others at the region's max from
	/// s_mapRegionMaxLevel, or 5 for an unknown location. E.g. an average of 9 in a region whose
	/// max is 6 gives 6.
	/// </summary>
	internal static int GetCorrectedAverageDungeonLevel(int mapLocationID, WQDenizen primaryDenizen)
	{
        int dungeonLevel = Adventure.it().getParty().getAverageLevelOfDungeonParty();

        if (primaryDenizen == WQDenizen.eWQDenizenSkeletonsNecromancer ||
            primaryDenizen == WQDenizen.eWQDenizenZombiesVampires)
        {
            if ( dungeonLevel > 7)
            {
                dungeonLevel = 7;    
            }
        }
        else
        {
            int maxLevel = 5;
            MapLocation mapLocation = MapLocationData.it().getMapLocation(mapLocationID);
         
            if (mapLocation != null)
            {
                maxLevel = GlobalMembersMetaGameEnums.s_mapRegionMaxLevel[(int)(mapLocation.getRegionID())];
            }

            if (dungeonLevel > maxLevel)
            {
                dungeonLevel = maxLevel;
            }
        }

        return dungeonLevel;
	}

	/// <summary>
	/// Unknown locations return none. With the vampire tileset and at least one undead pack owned,
	/// there is a 25% chance of an undead primary, with a coin flip when both packs are owned.
	/// Otherwise Reikland gets Skaven and every other region orcs and goblins.
	/// </summary>
	internal static WQDenizen GetPrimaryDenizenForMapLocation(int mapLocationID)
	{
		MapLocation mapLocation = MapLocationData.it().getMapLocation(mapLocationID);
        WQDenizen primaryDenizen = WQDenizen.eWQDenizenNone;
        if (mapLocation == null)
        {
            return primaryDenizen;
        }

        int hasNecros = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackEnemySkeletonsNecromancers) ? 1 : 0;
        int hasZombies = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackEnemyVampiresZombies) ? 1 : 0;
        int hasVampDungeon = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackTilesetVampire) ? 1 : 0;


		if (hasVampDungeon != 0)
        {
            if (hasNecros != 0 || hasZombies != 0)
            {
                int probNecroNonSpecial = ((RandomNumbers.NextNumber()) % 100);
                if (probNecroNonSpecial < 25)
                {
                    if (hasNecros == 0)
                    {
                        primaryDenizen = WQDenizen.eWQDenizenZombiesVampires;
                    }
                    else if (hasZombies == 0)
                    {
                        primaryDenizen = WQDenizen.eWQDenizenSkeletonsNecromancer;
                    }
                    else
                    {
						int randDenizen = ((RandomNumbers.NextNumber()) % 2);
						if (randDenizen != 0)
						{
							primaryDenizen = WQDenizen.eWQDenizenZombiesVampires;
						}
						else
						{
							primaryDenizen = WQDenizen.eWQDenizenSkeletonsNecromancer;
						}
                    }
                }
            }
        }
        
		// Specify primary denizens based on map region

		switch (primaryDenizen)
		{
			case WQDenizen.eWQDenizenNone:
			{
				WQMapRegion regionID = mapLocation.getRegionID();
				switch (regionID)
				{
					case WQMapRegion.eWQMapRegionReikland:
						primaryDenizen = WQDenizen.eWQDenizenSkaven;
						break;

					case WQMapRegion.eWQMapRegionFirst:
					case WQMapRegion.eWQMapRegionAverland:
					case WQMapRegion.eWQMapRegionWissenland:
					default:
						primaryDenizen = WQDenizen.eWQDenizenOrcsGoblins;
						break;
				}
			}
			break;
		}
		return primaryDenizen;
	}

    /// <summary>
    /// A secondary is chosen 75% of the time, defaulting to the first denizen value, and half of
    /// those switch to an owned undead pack. With both packs owned that gives 25% none, 37.5% first
    /// denizen and 18.75% for each undead type. The primary argument does not affect the result.
    /// </summary>
    internal static WQDenizen GetSecondaryDenizensFromPrimaryDenizens(WQDenizen primaryDenizens)
	{
		WQDenizen secondaryDenizens = WQDenizen.eWQDenizenNone;

        int prob = ((RandomNumbers.NextNumber()) % 100);
        if(prob < 75)
        {
		    secondaryDenizens = WQDenizen.eWQDenizenFirst;
            int probVampOrNecro = ((RandomNumbers.NextNumber()) % 100);

            bool bHasNecros = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackEnemySkeletonsNecromancers);
            bool hasZombies = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackEnemyVampiresZombies);

            if(probVampOrNecro < 50)
            {
                if(bHasNecros || hasZombies)
                {
                    if(bHasNecros == false)
                    {
                        secondaryDenizens = WQDenizen.eWQDenizenZombiesVampires;
                    }
                    else if(hasZombies == false)
                    {
                        secondaryDenizens = WQDenizen.eWQDenizenSkeletonsNecromancer;
                    }
                    else
                    {
						int whichSec = ((RandomNumbers.NextNumber()) % 2);
						if (whichSec != 0)
						{
							secondaryDenizens = WQDenizen.eWQDenizenZombiesVampires;
						}
						else
						{
							secondaryDenizens = WQDenizen.eWQDenizenSkeletonsNecromancer;
						}
                    }
                }
            }
        }
		return secondaryDenizens;
	}

}

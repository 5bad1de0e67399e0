using UnityEngine;


//TO KEEP TRACK COUNTS TYPE USED FOR MONSTER COUNT
//THIS ENUM IS USED FOR ARROW POINTS 
public enum WQTileType
{
	eWQTileTypeCategory = 0,

	/// <summary>
	/// Corner is set explicitly to 1 after Category 0. CategoryLast is 6.
	/// </summary>
	eWQTileTypeCorner = 1,
	eWQTileTypeCorridor,
	eWQTileTypeJunction,
	eWQTileTypeRoom,
	eWQTileTypeObjectiveRoom,
	
	eWQTileTypeCategoryLast
} //shares with Room

//TO KEEP TRACK OF COUNTS THIS ENUM IS USED FOR MONSTER COUNT
//tilesets can be added to continue monster count 0 - 3 for orks and gobs
public enum WQTileSet
{
	eWQTileSetCategory = 0,
	
	eWQTileSetOrcsGoblinsClassic = 1,
	eWQTileSetOrcsGoblinsSnow,
	eWQTileSetOrcsGoblinsMoss,
	eWQTileSetOrcsGoblinsFire,
	
	eWQTileSetSkaven,
	eWQTileSetVampires,
	
	eWQTileSetCategoryLast,
	/// <summary>
	/// Range is 6 (CategoryLast 7 minus 1), the number of tilesets from 1 to 6.
	/// </summary>
	eWQTileSetRange = eWQTileSetCategoryLast - 1	
};

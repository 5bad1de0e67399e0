/// <summary>
/// Item enums for quality tiers, equipment slots, equip types, expansion packs and pack types. Most
/// reserve 0 as a category or none value and add First, Last, Max or Range markers that give the
/// bounds of the real values.
/// </summary>
public enum WQItemQuality
{
	eWQItemQualityNone = 0,
	
	/// <summary>
	/// First shares value 1 with Common, naming the lowest real tier.
	/// </summary>
	eWQItemQualityFirst = 1,
	eWQItemQualityCommon = 1,
	eWQItemQualitySuperior,
	eWQItemQualityLegendary,
	/// <summary>
	/// Max follows Legendary, so it is 4, one past the last tier.
	/// </summary>
	eWQItemQualityMax,
	/// <summary>
	/// Set explicitly to 3, the number of tiers from Common (1) through Legendary (3); it shares
	/// that value with Legendary.
	/// </summary>
	eWQItemQualityRange = 3,
}

public enum WQItemSlot
{
	eWQItemSlotCategory = 0,
	
	eWQItemSlotMeleeWeapon,
	eWQItemSlotRangedWeapon,
	eWQItemSlotRangedAmmunition,
	eWQItemSlotArmour,
	eWQItemSlotGloves,
	eWQItemSlotHelmet,
	eWQItemSlotBoots,
	eWQItemSlotCloak,	
	eWQItemSlotOffhand,
	eWQItemSlotOgreShield,
	
	/// <summary>
	/// CategoryLast is 11, one past OgreShield at 10.
	/// </summary>
	eWQItemSlotCategoryLast,
	/// <summary>
	/// Range is 10, the count of real slots 1 through 10; MAX equals CategoryLast at 11, so an
	/// array indexed directly by slot needs 11 entries including slot 0.
	/// </summary>
	eWQItemSlotRange = eWQItemSlotCategoryLast - 1,
	eWQItemMAX = eWQItemSlotCategoryLast,
	/// <summary>
	/// At -1 it lies outside 0 to 11, so it never collides with a real slot.
	/// </summary>
	WQItemSlotInvalid = -1,
};


public enum WQEquipType
{
	eWQEquipNone=0,
	eWQEquipWeapon1H,
	eWQEquipWeapon2H,
	eWQEquipOffhand,
	eWQEquipWeaponRanged,
	eWQEquipAmmunition,
	eWQEquipArmour,
	eWQEquipHelmet,
	eWQEquipShield,
	eWQEquipBoots,
	eWQEquipGloves,
	eWQEquipStaff,
	eWQEquipAccessory,
	eWQEquipConsumable,
	eWQEquipOgreShield,
	/// <summary>
	/// eWQEquipLast is 15, one past OgreShield at 14.
	/// </summary>
	eWQEquipLast
}; //Equipment can to this types

public enum WQExpansionPack
{
	eWQExpansionPackCategory = 0,
	
	eWQExpansionPackFirst = 1,
	eWQExpansionPackDwarfTrollslayer = 1,
	eWQExpansionPackWarriorPriest,
	eWQExpansionPackArchMage,
	eWQExpansionPackSkavenRegion,
	eWQExpansionPackGoldA,
	eWQExpansionPackGoldB,
	eWQExpansionPackGoldC,
	eWQExpansionPackBrightWizard,
	eWQExpansionPackShadowWarrior,
	eWQExpansionPackOgreIrongut,
	eWQExpansionPackAverlandRegion,
	eWQExpansionPackItemGotreksAxe,
	eWQExpansionPackItemSlayerOfKings,
	eWQExpansionPackItemSunfang,
	eWQExpansionPackItemStaffOfVolans,
	eWQExpansionPackItemReaverBow,
	eWQExpansionPackEnemySkeletonsNecromancers,
	eWQExpansionPackEnemyVampiresZombies,
	eWQExpansionPackTilesetVampire,
	eWQExpansionPackWitchHunter,
	eWQExpansionPackMagicA,
	eWQExpansionPackMagicB,
	eWQExpansionPackMagicC,
	
	/// <summary>
	/// CategoryLast is 24, since 23 packs occupy values 1 through 23.
	/// </summary>
	eWQExpansionPackCategoryLast,
}

public enum WQExpansionPackTypes
{
	eWQExpansionPackTypeCategory = 0,
	
	eWQExpansionPackCategoryFirst = 1,
	eWQExpansionPackTypeWarrior = 1,
	eWQExpansionPackTypeRegion,
	eWQExpansionPackTypeItem,
	eWQExpansionPackTypeEnemy,
	eWQExpansionPackTypeConsumable,
	
	/// <summary>
	/// CategoryLast is 6, after five types numbered 1 to 5.
	/// </summary>
	eWQExpansionPackTypeCategoryLast,
}

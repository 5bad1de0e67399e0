/// <summary>
/// Shared game enumerations for assets, audio, camera, lighting, directions, features, items,
/// rendering and players. Many end with a Last or Max member equal to the count of the values
/// before it, and several add alias names that reuse an existing value. The camera and lighting
/// enums use single bits that can be OR-ed together.
/// </summary>
public enum eAssetType
{
	eAssetTypeInvalid = -1,

	eAssetTypeMesh = 0,
	eAssetTypeKit,
	eAssetTypeAnimation,
	eAssetTypeTexture,
	eAssetTypeShader,
	eAssetTypeUIImage,
	eAssetTypeBoardColour,
	eAssetTypeSFX,
	
	/// <summary>
	/// eAssetTypeLast is 8, the number of valid types; Invalid sits at -1, outside 0 to 7.
	/// </summary>
	eAssetTypeLast
};

public enum eAdditionalGames
{
	eGameHunters1iPhone = 0,
	eGameHunters1iPad,
	eGameHunters2,
	eGameTalisman,
	eGameChainsaw,
	eGameSpaceHulk,
	/// <summary>
	/// eGameMax is 6, the number of entries before it.
	/// </summary>
	eGameMax
}

public enum eAudioType
{
	eAudioTypeMusic = 0,
	eAudioTypeSFX,
	eAudioTypeLast
};

public enum eAudioChannel
{
	eAudioChannelMusic = 0,

	/// <summary>
	/// SFX channels occupy 1 to 5, with SFXLast at 6 as an exclusive end; Music alone is 0, so a
	/// loop from SFXFirst up to below SFXLast visits every channel except music.
	/// </summary>
	eAudioChannelSFXFirst = 1,
	eAudioChannelAmbient = 1,
	eAudioChannelCombat,
	eAudioChannelCharacter,
	eAudioChannelQuest,
	eAudioChannelUI,
	eAudioChannelSFXLast,

	/// <summary>
	/// Equals SFXLast (6), which also counts all channels including music.
	/// </summary>
	eAudioChannelLast = eAudioChannelSFXLast,
};

public enum eAnimationEventType
{
	eAnimationEventStateAction = 0,
	eAnimationEventVFX,
	eAnimationEventSFX,
	eAnimationEventTypeLast
};
	
public enum eBlessingStrength
{
	eBlessingWeak = 0,
	eBlessingStrong,
	eBlessingStrengthLast
};

public enum eBerserkState
{
	eBerserkIdle = 0,
	eBerserkFailed,
	eBerserkFrenzy,
	eBerserkActive
}

public enum eCameraFlags
{
	/// <summary>
	/// Each flag is one bit (1, 2, 4, 8, 16); AllMovement combines pan, zoom and rotate into 7 and
	/// leaves both bound flags out.
	/// </summary>
	eCameraPan = 1 << 0,
	eCameraZoom = 1 << 1,
	eCameraRotate = 1 << 2,
	eCameraBoundCenter = 1 << 3,
	eCameraBoundEdge = 1 << 4,
	eCameraFlagsAllMovement = eCameraPan | eCameraZoom | eCameraRotate,
}

public enum eChoreographerType
{
	eChoreographerSinglePlayer = 0,
	eChoreographerMaster,
	eChoreographerSlave,
}

public enum eDifficulty
{
	eDifficultyCasual,
	eDifficultyAdventurer,
	eDifficultyHardcore,
	eDifficultyLast,
	/// <summary>
	/// DIFFICULTY_INVALID is -1, below the range 0 to 2, and eHeroic is another name for Hardcore
	/// (2).
	/// </summary>
	DIFFICULTY_INVALID = -1, eHeroic = eDifficultyHardcore
}

public enum eDirection
{
	/// <summary>
	/// Straight directions are 0 to 3 and diagonals 4 to 7; StraightLast and DiagonalFirst are both
	/// 4, and DiagonalLast, Last and Max are all 8.
	/// </summary>
	eDirectionFirst = 0,
	eDirectionN = 0,
	eDirectionE,
	eDirectionS,
	eDirectionW,
	eDirectionStraightLast,

	eDirectionDiagonalFirst = 4,
	eDirectionNE = 4,
	eDirectionSE,
	eDirectionSW,
	eDirectionNW,
	eDirectionDiagonalLast,

	eDirectionLast = 8,
	eDirectionMax = 8
}

public enum eDoorside
{
	eEntrance = 0,
	eExit,
	eDoorsideLast
}

public enum eEditorParameterType
{
	eEditorParameterInt = 0,
	eEditorParameterFloat,
	eEditorParameterString,
	eEditorParameterEventID,
	eEditorParameterImageID,
	eEditorParameterItemID,
	eEditorParameterTutorialID,
	eEditorParameterSQL
}

public enum eEffectSheetSet
{
	eEffectSheetsDungeon=0,
	eEffectSheetsMapScreen
};


public enum eFeature
{
	/// <summary>
	/// Cloud is 0 and SFX through Blood are 1 to 4, so UserControlledLast is 5.
	/// </summary>
	eFeatureCloud = 0,

	eFeatureSFX,
	eFeatureMusic,
	eFeatureVibration,
	eFeatureBlood,
	eFeatureUserControlledLast,

	/// <summary>
	/// Shares 5 with UserControlledLast, so the remaining features run 5 to 10 and eFeaturesMax is
	/// 11.
	/// </summary>
	eFeatureUnitSpecularReflection = eFeatureUserControlledLast,
	eFeatureRoomSpecularReflection,
	eFeatureStaticLights,
	eFeatureMultisampling,
	eFeatureVideoMenus,
	eFeatureMipMaps,
	
	
	eFeaturesMax
}

public enum eGLWrapMode
{
	/// <summary>
	/// The names follow OpenGL wrap modes, but the values here are just 0 and 1.
	/// </summary>
	GL_CLAMP_TO_EDGE=0,
	GL_REPEAT
}

/// <summary>
/// Values run 0 to 22 in declaration order, so inserting a member shifts every later value.
/// </summary>
public enum eItemTemplateDatabaseIndex
{
	eItemID = 0,
	eItemName,
	eItemDisplayName,
	eItemDescription,
	eItemRPDescription,
	eItemMeshName,

	eItemGold,
	eItemGoldSellValue,

	eItemMaxUses,

	eItemSpoilChance,
	eItemCanHaveRunes,
	eItemIsConsumable,
	eItemIsVendorItem,
	eItemIsUnique,
	eItemReflectivity,

	eItemIconID,
	eItemEquipType,
	eItemQuality,
	eItemAttachmentNode,
	eItemSlot,

	eItemSlotExtra,
	eItemIsTrashable,
	eItemIsLegendary,
};
			
public enum eLightingFlags
{
	/// <summary>
	/// Bits 0 to 4; the combined masks give Simple = 1|4 = 5, Complex = 2|8 = 10 and Unit = 4|8 =
	/// 12, and eLightingFlag_Char repeats Unit's 12.
	/// </summary>
	eLightRoomSimple  = (1 << 0),
	eLightRoomComplex = (1 << 1),
	eLightUnitSimple  = (1 << 2),
	eLightUnitComplex = (1 << 3),
	eLightSpecular    = (1 << 4),
	
	eLightSimple      = eLightRoomSimple | eLightUnitSimple,
	eLightComplex     = eLightRoomComplex | eLightUnitComplex,
	eLightUnit        = eLightUnitSimple | eLightUnitComplex,
	eLightingFlag_Char = eLightUnit
}

public enum eMainMenuMode
{
	eMainMenuDungeon = 0,
	eMainMenuMap,
}

public enum eMessageBoxButtonIndex
{
	eMBLeftButton = 0,
	eMBCenterButton,
	eMBRightButton,
	/// <summary>
	/// NoButton at -1 falls outside the button indices 0 to 2, and the longer Index names alias
	/// Left, Center and Right.
	/// </summary>
	eMBNoButton = -1, eMessageBoxButtonIndexLeft = eMBLeftButton, eMessageBoxButtonIndexCenter = eMBCenterButton, eMessageBoxButtonIndexRight = eMBRightButton
}

public enum eNetworkMessageType
{
	eNMDungeonDictionary = 0,
	eNMActionRequest,
	eNMActionBroadcast,
	eNMActionFailureNotification,
	eNMSync,
}

public enum eNewContentFlasherType
{
	eNewContentItems = 0,
	eNewContentRegions,
	eNewContentWarriors,
	eNewContentEnemies,
	/// <summary>
	/// Count is 4, the number of flasher types before it.
	/// </summary>
	eNewContentFlasherCount,
}

public enum eOverlayMapLocationFormat
{
	eFormatSettlement = 0,
	eFormatSettlementLocked,
	eFormatBlackQuest,
	eFormatRedQuest,
	eFormatBlueQuest,
	eFormatWhiteQuestItem,
	eFormatWhiteQuestKill,
	eFormatWhiteQuestRescue
}

public enum ePlayerType
{
	ePlayerLocal,
	ePlayerRemote,
	ePlayerAI,
	ePlayerNeutral,
	/// <summary>
	/// All four aliases name ePlayerLocal, value 0.
	/// </summary>
	ePlayer = ePlayerLocal, ePlayer1 = ePlayerLocal, ePlayerUser = ePlayerLocal, eAlly = ePlayerLocal
}

public enum eRenderableType
{
	eRenderableTypeTexture = 0,
	eRenderableTypeNoNormal,
	eRenderableTypeFogOfWar,
	eRenderableTypeGrass,
	eRenderableTypeRiver,
	eRenderableTypeBoard,
	eRenderableTypeLight,
	eRenderableTypeHealthbar,
	eRenderableTypeActionPoints,
	eRenderableTypeHunter,
	eRenderableTypeWarp,
	eRenderableTypeEdgeOfBoard,

	/// <summary>
	/// Last is 12, the number of renderable types.
	/// </summary>
	eRenderableTypeLast
};

public enum eSelectionType
{
	eFriend = 0,
	eEnemy,
	eSelectionTypeLast
}

public enum eShader
{
	eShaderRoom = 0,
	eShaderRoomUnexplored,
	eShaderMesh,
	eShaderMeshSkinned,	
	/// <summary>
	/// eShaderMax is 4, the number of shaders.
	/// </summary>
	eShaderMax
}

public enum eStatusEffectType
{
	eStatusEffectNone,
	eStatusEffectPositive,
	eStatusEffectNegative,
	eStatusEffectMagic,
	/// <summary>
	/// MagicFailed takes 5, after Neutral at 4.
	/// </summary>
	eStatusEffectNeutral, eStatusEffectMagicFailed
}

public enum eTargettingType
{
	eTargettingAdjacent = 0,
	eTargettingSameGroup,
	eTargettingAll,
	eTargettingLos,
	eTargettingSelf
}

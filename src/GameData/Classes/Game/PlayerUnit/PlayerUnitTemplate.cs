/// <summary>
/// Talent categories 1 to 6 and talent targets 1 to 6 each keep 0 as the category value and
/// CategoryLast at 7.
/// </summary>
public enum WQTalentCategory
{
	eWQTalentCategory = 0,

	eWQTalentCategoryFirst = 1,
	eWQTalentCategoryInvisible = 1,
	eWQTalentCategoryInventory,
	eWQTalentCategoryLearned,
	eWQTalentCategoryRunePassive,
	eWQTalentCategoryRuneActive,
	eWQTalentCategoryContext,
	
	eWQTalentCategoryLast
}

public enum WQTalentTarget
{
	eWQTalentTargetCategory = 0,
	
	eWQTalentTargetFriendSingle = 1,
	eWQTalentTargetEnemySingle,
	eWQTalentTargetEmptyTile,
	eWQTalentTargetEnemyAoE,
	eWQTalentTargetFriendAoE,
	eWQTalentTargetFriendDead,
	
	eWQTalentTargetCategoryLast
}

/// <summary>
/// Values are numbered from 0 in declared order, and the last one, eSpecialSavedByRingOfJade, is
/// 15. Inserting an event shifts every event after it.
/// </summary>
public enum eAchievementEvent
{
	eWarriorLevelUp = 0,		// warrior XP transitions into new LEVEL_DEFINITIONS range
	eWarriorHealed,				// a warrior is healed
	eUnitKilled,				// a unit is killed
	eUnitKnockedDown,			// a unit is knocked down
	eLocationVisited,			// a location/interactive object is entered/triggered/visited

	eItemSold,					// an item is sold
	eItemUsed,					// an item is used e.g. for consumables, bag of gold, staff of transplo
	eQuestStarted,				// a quest is started
	eQuestCompleted,			// a quest is completed
	eBlackQuestCompleted,		// a legendary quest is completed

	eInscribeRune,				// a rune is inscribed onto a weapon

	eJournalUnlock,				// journal pages are unlocked				

	
	eSpecialDeathBlowTalentUsed,			// talent used to kill a critical poison unit (cursed leg, blackguard jaws, roger's eye patch)
	eSpecialKillInsteadOfHeal,				// player killed instead of healed (vampires)
	eSpecialFriendlyKillByBerserk,			// player killed a friendly unit by berserking (elf bird)
	eSpecialSavedByRingOfJade,              // player saved by ring of jade at one or 3 health (holy ball legendary quest)
}

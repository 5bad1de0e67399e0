/*
 * Journal pages run 1 to 4; CategoryLast is 5 and 0 is the category value.
 */
using UnityEngine;

public enum WQJournalPage
{
	eWQJournalPageCategory = 0,

	eWQJournalPageCharacterSheet = 1,
	eWQJournalPageSpell,
	eWQJournalPageMechanic,
	eWQJournalPageTalent,
	
	eWQJournalPageCategoryLast,
}

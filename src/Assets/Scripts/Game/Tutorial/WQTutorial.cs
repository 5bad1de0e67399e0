/// <summary>
/// Each value is its position in this list, starting at 0. Append new conditions at the end so
/// existing numbers stay the same.
/// </summary>
public enum WQTutorialConditions
{
	eWQTutorialConditionTap = 0,				// User taps screen
	eWQTutorialConditionSelect,					// User selects a unit
	eWQTutorialConditionEvent,					// Event has occurred
	eWQTutorialConditionPlayerEndTurn,			// Player ends the turn
	eWQTutorialConditionCombatComplete,			// Combat round is complete
	eWQTutorialConditionPortrait,				// Orientation change
	eWQTutorialConditionLandscape,				// Orientation change
	eWQTutorialConditionDeselect,				// User deselect a unit
	eWQTutorialConditionAttack,					// Attack has been started
	eWQTutorialConditionMove,					// Move has started
	eWQTutorialConditionEnemyEndTurn,			// Enemy turn has ended
	eWQTutorialConditionTime,					// Wait for time
	eWQTutorialConditionHealWizard,				// Player has healed wizard
	eWQTutorialConditionJournalClosed,			// Player closes journal
	eWQTutorialConditionEquipHammer,			// Player has equipped troll slayer hammer
	eWQTutorialConditionAllAttacksUsed,			// Player has used all attacks in turn
	eWQTutorialConditionSpellCast,				// Player has cast a spell
	eWQTutorialConditionSpellSelected,			// Player has selected a spell (and can see its description)
	eWQTutorialConditionOnSwipe,				// Player has swiped over a position
	eWQTutorialConditionOnSelectWizard,			// Player has selected a wizard
	eWQTutorialConditionJournalOpened,          //Player has opened journal
	/// <summary>
	/// These two are 21 and 22.
	/// </summary>
	eWQTutorialConditionWoMInfoOpened,
	eWQTutorialConditionWoMInfoClosed
}

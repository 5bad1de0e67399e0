// the tags of the event views in the event overlay
public enum eIDEventView
{
	eIDEventDecision = 1,
	eIDEventReceiveItem,
	eIDEventUpdateQuest,
	eIDEventRollWarriors,
	eIDEventWarriorDecision,
	eIDEventApplyTalent,
	eIDEventSelectGoldAmount,
	eIDEventTextLarge,
	eIDEventShowImage
}

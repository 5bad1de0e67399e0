/*
 * Slide display modes are numbered 0 to 2; the delegate reports a changed warrior type, answers
 * whether a Game Center entry is shown and handles its selection.
 */
using UnityEngine;

public enum WQWarrioSlideMode
{
	eWQWarriorSlideModeFullParty = 0,
	eWQWarriorSlideModeDungeonParty,
	eWQWarriorSlideModeDeadDungeonUnits,
};

public interface WQWarriorSlideDelegate
{
	void onWarriorChanged(WQWarriorType warriorType);
	bool getShowGameCenterInWarriorList();
	void onGameCenterSelected();
}

/// <summary>
/// Receives a picked warrior type: selected, not in the party, or locked.
/// </summary>
public interface PartyWarriorSelectDelegate
{
	void onSelected(WQWarriorType warriorType);
	void onSelectedButNotInParty(WQWarriorType warriorType);
	void onSelectedButNotUnlocked(WQWarriorType warriorType);
}

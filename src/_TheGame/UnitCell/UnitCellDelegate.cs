/// <summary>
/// Told when the retire button is pressed for a warrior type.
/// </summary>
public interface UnitCellDelegate
{
	void onRetirePressed(WQWarriorType warriorType);
}

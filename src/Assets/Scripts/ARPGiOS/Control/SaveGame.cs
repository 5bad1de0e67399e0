/// <summary>
/// Value type; its default has empty false, name null and level 0.
/// </summary>
public struct SaveGame
{
	public bool empty;
	public string name;
	public int level;
}

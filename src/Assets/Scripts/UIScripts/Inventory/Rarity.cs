/// <summary>
/// An enum that declares no members; its values are bare integers.
/// </summary>
public enum Rarity
{
}

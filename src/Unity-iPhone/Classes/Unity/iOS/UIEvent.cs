/// <summary>
/// Event type with no members.
/// </summary>
public class UIEvent
{
}

/// <summary>
/// An empty class with no fields or methods of its own.
/// </summary>
public class ImprovementItem
{
}

/// <summary>
/// Empty class declaring the NSOperationQueue type with no members.
/// </summary>
public class NSOperationQueue
{
}

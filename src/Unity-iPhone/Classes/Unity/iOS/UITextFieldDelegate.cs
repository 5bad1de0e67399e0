/// <summary>
/// Interface for text field delegates that requires no members.
/// </summary>
public interface UITextFieldDelegate
{
}

/// <summary>
/// Interface for picker view delegates that requires no members.
/// </summary>
public interface UIPickerViewDelegate
{
}

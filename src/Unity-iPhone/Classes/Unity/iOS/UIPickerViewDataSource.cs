/// <summary>
/// Interface for picker view data sources that requires no members.
/// </summary>
public interface UIPickerViewDataSource
{
}

/// <summary>
/// Kinds of rumour, starting from an eRumourTypeFirst marker.
/// </summary>
public enum RumourType
{
	eRumourTypeFirst = 0,
	eRumourLegendaryItem,
	eRumourRescue,
}

/// <summary>
/// Map regions are numbered 1 to 4; Entrance aliases Wissenland at 3, and Max is 5.
/// </summary>
public enum WQMapRegion
{
	eWQMapRegionNone = 0,

	eWQMapRegionFirst = 1,
	eWQMapRegionStirland = 1,
	eWQMapRegionAverland,
	eWQMapRegionWissenland,
	eWQMapRegionReikland,

	eWQMapRegionMax,
	eWQMapRegionEntrance = eWQMapRegionWissenland
}

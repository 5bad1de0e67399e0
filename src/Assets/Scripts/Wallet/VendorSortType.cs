/// <summary>
/// Vendor sort orders: by quality (0) or by gold value.
/// </summary>
public enum VendorSortType
{
	eVendorSortQuality = 0,
	eVendorSortGoldValue,
}

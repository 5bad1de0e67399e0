/// <summary>
/// Vendor filters: none, by warrior, or by item type.
/// </summary>
public enum VendorFilterType
{
	eVendorFilterNone = 0,
	eVendorFilterWarrior,
	eVendorFilterItemType,
}

/// <summary>
/// Shop modes: buying, selling, or buying back sold items.
/// </summary>
public enum ShopMode
{
	eShopModeBuy = 0,
	eShopModeSell,
	eShopModeBuyBack,
}

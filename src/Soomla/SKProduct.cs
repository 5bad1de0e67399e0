/*
 * Holds one product's identifier, display text and price; the constructor fills placeholder text,
 * price 1.99 and locale en-GB until real values are assigned.
 */
using UnityEngine;

public class SKProduct
{
	public string productIdentifier;
	public string price;
	public string priceLocale;
	public string localizedTitle;
	public string localizedDescription;
	public SKProduct()
	{
		localizedDescription = "localizedDescription to be filled in";
		localizedTitle = "localizedTitle to be filled in";
		price = "1.99";
		priceLocale = "en-GB";
		productIdentifier = string.Empty;
	}
}

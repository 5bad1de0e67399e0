/*
 * Carries the product list passed to the delegate's response callback.
 */
using UnityEngine;
using Soomla.Store;

public class SKProductsResponse
{
	public NSMutableArray products;
}

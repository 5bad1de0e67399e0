/*
 * Requests product details for a set of identifiers and hands them to delegateVar as an
 * SKProductsResponse. start asks SoomlaStoreManager to deliver products through
 * onConnectedProducts and creates an updater GameObject whose per-frame Update calls update.
 * update polls a Parse cloud task when one is set, turns matching result rows into SKProducts,
 * caches them statically with the fetch time, and destroys the updater object when it delivers a
 * result or the cached list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using System.Linq;
using Soomla.Store;

public class SKProductsRequest : SKRequest
{
	/// <summary>
	/// Receives the response or failure callback; it must be set before start, since
	/// onConnectedProducts and the failure paths call it without a null check.
	/// </summary>
	public SKProductsRequestDelegate delegateVar;
	Task<object> parseTask;
	SKProductsRequestUpdater unityObject;
	public static string currency;
	
	string priceLocale;
	/// <summary>
	/// Set by initWithProductIdentifiers; update keeps only result rows whose GameItemID equals one
	/// of these.
	/// </summary>
	NSMutableArray productIDs;
	Dictionary<string, string> euroCountryCode;
	static List<SKProduct> cachedProducts;

    public SKProductsRequest()
    {
        euroCountryCode = new Dictionary<string, string>
        {
            { "AU", "de-AT" },
            { "BE", "fr-BE" },
            { "CY", "el-CY" },
            { "EE", "et-EE" },
            { "FI", "fi-FI" },
            { "DE", "de-DE" },
            { "GR", "el-GR" },
            { "IE", "en-IE" },
            { "IT", "it-IT" },
            { "LV", "lv-LV" },
            { "LT", "lt-LT" },
            { "LU", "fr-LU" },
            { "MT", "mt-MT" },
            { "NL", "nl-NL" },
            { "PT", "pt-PT" },
            { "SK", "sk-SK" },
            { "SL", "sl-SL" },
            { "ES", "es-ES" }
        };
    }

	private static bool returnCachedProducts = false;
	public void start()
	{
		// Delivery happens later from SoomlaStoreManager's coroutine, not inside this call.
		SoomlaStoreManager.GetSingleton.StartGetProductsCallback(this);
		unityObject = new GameObject("SKProductsRequestUpdater").AddComponent<SKProductsRequestUpdater>();
		unityObject.request = this;
	}
	
	public void update()
	{
		if (parseTask != null)
		{
			// While the task runs, update returns here, so the cached-product step below also
			// waits.
			if (parseTask.IsCompleted)
			{
				UnityEngine.Object.Destroy(unityObject.gameObject);
				if (parseTask.IsCanceled || parseTask.IsFaulted)
				{
					if (parseTask.Exception != null)
					{
						foreach (Exception e in parseTask.Exception.InnerExceptions)
						{
							UnityEngine.Debug.LogError(e.ToString());
						}
					}
					// Failure is reported with code 0; the exceptions are only logged.
					delegateVar.requestdidFailWithError(this, 0);
				}
				else if (parseTask.Result != null && parseTask.Result is System.Collections.IList)
				{
					IList products = (IList)parseTask.Result;
					List<SKProduct> skproducts = new List<SKProduct>();
					// Each row must be a Dictionary<string, object> with string GameItemID,
					// Description, Name and Price values; a missing key or other type throws out
					// of update.
					foreach (Dictionary<string, object> dictionary in products)
					{
						bool found = false;
						foreach (string s in productIDs)
						{
							// For example, productIDs a and b with result rows a and c keeps only
							// row a.
							if (s == (string)dictionary["GameItemID"])
							{
								found = true;
							}
						}
						if (found)
						{
							SKProduct skproduct = new SKProduct
							{
								localizedDescription = (string)dictionary["Description"],
								localizedTitle = (string)dictionary["Name"],
								price = (string)dictionary["Price"],
								priceLocale = this.priceLocale,
								productIdentifier = (string)dictionary["GameItemID"]
							};
							skproducts.Add(skproduct);
						}
					}
					onConnectedProducts(skproducts.ToArray());
					cachedProducts = skproducts;
					lastProductFetchTime = DateTime.Now;
				}
				else
				{
					delegateVar.requestdidFailWithError(this, 0);
				}
			}
			else
			{
				return;
			}
		}
		// Replays the static cache from an earlier fetch, so cachedProducts must be non-null here.
		if (returnCachedProducts)
		{
			UnityEngine.Object.Destroy(unityObject.gameObject);
			onConnectedProducts(cachedProducts.ToArray());
			returnCachedProducts = false;
		}
	}
	public static DateTime lastProductFetchTime = DateTime.MinValue;

	public void onConnectedProducts(SKProduct[] products)
	{
		Debug.Log("public void SKProductsRequest::onConnectedProducts (SKProduct[] products)");
	
		SKProductsResponse response = new SKProductsResponse();
		response.products = new NSMutableArray(products);
		delegateVar.productsRequestdidReceiveResponse(this, response);
	}
	public SKProductsRequest initWithProductIdentifiers(NSMutableArray products)
	{
		productIDs = products;
		return this;
	}
	
	public void Stop()
	{
		SoomlaStore.StopIabServiceInBg();
	}
}

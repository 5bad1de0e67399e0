/*
 * Unity component that starts Soomla on Start: it publishes itself as GetSingleton, adds a
 * StoreEventHandler to the same GameObject, initialises SoomlaStore with GameStoreAssets, routes
 * StoreEvents to the handler and starts the billing service. SKProductsRequest.start calls
 * StartGetProductsCallback, which answers after one second with GameAssets.GetProducts().
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class SoomlaStoreManager : MonoBehaviour {
	
	public StoreEventHandler EventHandler;
	public GameStoreAssets GameAssets;

	public static SoomlaStoreManager GetSingleton;

	SKProductsRequest servicingRequest;

    public void StartGetProductsCallback(SKProductsRequest request)
    {
        // Only one request is held; a second call before the first coroutine fires makes both
        // deliveries go to the newer request.
        servicingRequest = request;
        StartCoroutine(getProducts());
    }
	private IEnumerator<WaitForSeconds> getProducts()
	{
		yield return new WaitForSeconds(1.0f);
		servicingRequest.onConnectedProducts(GameAssets.GetProducts());
	}
	
    // Use this for initialization
    void Start()
    {
		GetSingleton = this;

		EventHandler = gameObject.AddComponent<StoreEventHandler>();
		GameAssets = new GameStoreAssets();
		SoomlaStore.Initialize(GameAssets);
		StoreEvents.OnMarketPurchase += EventHandler.onMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += EventHandler.onMarketPurchaseCancelled;
		StoreEvents.OnBillingSupported += EventHandler.onBillingSupported;
		StoreEvents.OnBillingNotSupported += EventHandler.onBillingNotSupported;
		StoreEvents.OnRestoreTransactionsFinished += EventHandler.onRestoreFinished;
		StoreEvents.OnUnexpectedErrorInStore += EventHandler.onUnexpectedErrorInStore;
		SoomlaStore.StartIabServiceInBg();
		StoreEvents.OnIabServiceStarted += EventHandler.onIabServiceStarted;
    }

    // Update is called once per frame
    void Update()
    {
    }
}

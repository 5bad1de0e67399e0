/*
 * Routes Soomla StoreEvents to the shared SKPaymentQueue: a completed purchase marks matching
 * queued transactions Purchased, a cancellation marks them Failed, a restore result triggers
 * CheckForRestoredTransactions or RestoreFailed, and an unexpected error fails all queued
 * transactions. The billing and service-start callbacks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class StoreEventHandler : MonoBehaviour{

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}


	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, 
	                             Dictionary<string, string> extra){
		// Matching compares pvi.ItemId with each queued transaction's productIdentifier.
		SKPaymentQueue.defaultQueue ().soomlaPurchaseComplete (pvi.ItemId);
	}


	public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi){
		SKPaymentQueue.defaultQueue().soomlaPurchaseCancelled(pvi.ItemId);
	}


	public void onBillingSupported(){
	}


	public void onBillingNotSupported(){
	}
	public void onIabServiceStarted(){
	}


	public void onRestoreFinished(bool success){
		if (SKPaymentQueue.defaultQueue () != null) {
			if (success) {
				SKPaymentQueue.defaultQueue().CheckForRestoredTransactions();
			} else {
				SKPaymentQueue.defaultQueue().RestoreFailed();
			}
		}
	}

	public void onUnexpectedErrorInStore(string message)
	{
		if (SKPaymentQueue.defaultQueue () != null) {
			SKPaymentQueue.defaultQueue ().SoomlaUnexpectedError( message);
		}
	}
}

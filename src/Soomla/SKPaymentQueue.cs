/*
 * Acts as a payment queue on top of Soomla purchases and Parse cloud calls. addPayment queues a
 * Purchasing transaction and starts a Soomla buy, StoreEventHandler callbacks change its state,
 * and update and those callbacks report every queued non-Purchasing transaction to observers until
 * finishTransaction removes it. Redeem codes and restores run as Parse cloud tasks that update
 * polls through HandleRedeem and HandleRestore. GrantDLCItems and CheckForRestoredTransactions
 * build Restored transactions straight from the ExpansionPacks table, and every observer loop goes
 * through observers.Clone().
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Soomla.Store;
using Parse;

public class SKPaymentQueue
{
	/// <summary>
	/// Set outside this class; HandleRestore polls it and clears it after reporting the outcome.
	/// </summary>
	public Task<object> parseRestoreTask;
	/// <summary>
	/// Non-null while a redeem call runs; useRedeemCode ignores new codes until HandleRedeem clears
	/// it.
	/// </summary>
	public Task<object> parseRedeemTask;
	ListHelper<SKPaymentTransactionObserver> observers = new ListHelper<SKPaymentTransactionObserver>();
	/// <summary>
	/// Queued purchases; entries stay until finishTransaction, so each update reports every
	/// resolved one again.
	/// </summary>
	NSArray<SKPaymentTransaction> transactions = new NSArray<SKPaymentTransaction>();
	/// <summary>
	/// Shared instance that StoreEventHandler reaches through defaultQueue.
	/// </summary>
	public static SKPaymentQueue def = new SKPaymentQueue();
	public static SKPaymentQueue defaultQueue()
	{
		return def;
	}
	
	List<string> userAuthorisedTransactions = new List<string>();
	List<string> userCancelledTransactions = new List<string>();
	/// <summary>
	/// Records the id in one of two lists chosen by the authorised flag; a repeated id is added
	/// again.
	/// </summary>
	public void transactionResponded(string id, bool authorised)
	{
		if (authorised)
		{
			userAuthorisedTransactions.Add(id);
		}
		else
		{
			userCancelledTransactions.Add(id);
		}
	}

	/// <summary>
	/// Does nothing until the redeem task completes, then reports the outcome to observers and
	/// clears the task.
	/// </summary>
	void HandleRedeem()
	{
		if (parseRedeemTask != null)
		{
			if (parseRedeemTask.IsCompleted)
			{
				try
				{
					if (parseRedeemTask.IsFaulted || parseRedeemTask.IsCanceled)
					{
						foreach (SKPaymentTransactionObserver observer in observers.Clone())
						{
							observer.paymentQueuerestoreCompletedTransactionsFailedWithError(this, Localisation.GetLocalisedString("LOC_FAILED") + "\nInvalid code?");
						}
					}
					else
					{
						string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
						// The result must be an IList of Dictionary<string, object> rows with Item
						// and Confirm keys, plus Amount for gold; a bad cast or missing key throws
						// into the catch below.
						if (parseRedeemTask != null && parseRedeemTask.Result != null && parseRedeemTask.Result is IList)
						{
							IList products = (IList)parseRedeemTask.Result;
							NSMutableArray<SKPaymentTransaction> transactions = new NSMutableArray<SKPaymentTransaction>();
							foreach (Dictionary<string, object> dictionary in products)
							{
								SKPaymentTransaction origTran = new SKPaymentTransaction();
								origTran.transactionReceipt = new byte[0];
								SKPaymentTransaction transactionProduct = new SKPaymentTransaction
								{
									originalTransaction = origTran,
									transactionState = SKPaymentTransactionState.Purchased,
									payment = new SKPayment()
								};
								transactionProduct.payment.productIdentifier = (string)dictionary["Item"];
								origTran.payment = transactionProduct.payment;
								// The confirmation string is recomputed locally as a Base64
								// HMAC-MD5 over a prefix, the device identifier and the item, then
								// compared with the row's Confirm value.
								HMACMD5 hmacmd = new HMACMD5(System.Text.Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER"));
								byte[] purchaseIDBytes = null;
								// Gold rows hash "Gold" + device id + amount and take product id
								// "gold" + amount; for example Amount 500 gives productIdentifier
								// gold500.
								if (dictionary["Item"].Equals("gold"))
								{
									int goldAmount = System.Convert.ToInt32(dictionary["Amount"]);
									purchaseIDBytes = hmacmd.ComputeHash(System.Text.Encoding.UTF8.GetBytes("Gold" + deviceUniqueIdentifier + goldAmount.ToString()));
									transactionProduct.payment.productIdentifier = "gold" + goldAmount.ToString();
								}
								else
								{
									purchaseIDBytes = hmacmd.ComputeHash(System.Text.Encoding.UTF8.GetBytes("Purchased" + deviceUniqueIdentifier + (string)dictionary["Item"]));
								}
								string purchaseID = System.Convert.ToBase64String(purchaseIDBytes);
								// Rows whose hash differs are dropped without any report.
								if (purchaseID.Equals(dictionary["Confirm"]))
								{
									transactions.Add(transactionProduct);
								}
							}
							
							// Zero confirmed rows count as failure: the throw lands in the catch
							// and gives the same invalid-code message as a faulted task.
							if (transactions.Count > 0)
							{
								foreach (SKPaymentTransactionObserver observer in observers.Clone())
								{
									observer.paymentQueueupdatedTransactions(this, transactions);
								}
							}
							else
							{
								throw new System.Exception();
							}
						}
						else
						{
							throw new System.Exception();
						}
					}
				}
				catch
				{
					// Any exception in the success path, including one thrown by an observer,
					// reports failure to every observer.
					foreach (SKPaymentTransactionObserver observer in observers.Clone())
					{
						observer.paymentQueuerestoreCompletedTransactionsFailedWithError(this, Localisation.GetLocalisedString("LOC_FAILED") + "\nInvalid code?");
					}
				}
				// Cleared on both outcomes so a later useRedeemCode can start a new call.
				parseRedeemTask = null;
			}
			else
			{
				return;
			}
		}
	}
	/// <summary>
	/// Granted by GrantDLCItems when baseOwned is true.
	/// </summary>
	List<string> packIDs = new List<string>
	{
		"uk.co.evmemex.wq.tileset.vampire",
		"uk.co.evmemex.wq.enemy.vampireandzombies",
		"uk.co.evmemex.wq.regionaverland",
		"uk.co.evmemex.wq.regionskaven"
	};
	/// <summary>
	/// Granted by GrantDLCItems when deluxeOwned is true.
	/// </summary>
	List<string> deluxePackIDs = new List<string>
	{
		"uk.co.evmemex.wq.witchhunter",
		"uk.co.evmemex.wq.enemy.skeletonsandnecromancers",
		"uk.co.evmemex.wq.item.reaverbow",
		"uk.co.evmemex.wq.item.staffofvolans",
		"uk.co.evmemex.wq.item.sunfang",
		"uk.co.evmemex.wq.item.slayerofkings",
		"uk.co.evmemex.wq.item.gotreksaxe",
		"uk.co.evmemex.wq.ogreirongut",
		"uk.co.evmemex.wq.elfshadowwarrior",
		"uk.co.evmemex.wq.brightwizard",
		"uk.co.evmemex.wq.archmage",
		"uk.co.evmemex.wq.warriorpriest",
		"uk.co.evmemex.wq.dwarftrollslayer"
	};
	/// <summary>
	/// Builds a Restored transaction for each ExpansionPacks row the Store does not yet list as
	/// purchased and that sits in an owned pack list; for example baseOwned true and deluxeOwned
	/// false grants only rows found in packIDs.
	/// </summary>
	public void GrantDLCItems(bool baseOwned, bool deluxeOwned)
	{
		NSArray<SKPaymentTransaction> transactions = new NSArray<SKPaymentTransaction>();
		SQLResult sQLResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT store_kit_token FROM ExpansionPacks", new object[0])));
		for (int i = 0; i < sQLResult.getRowCount(); i++)
		{
			string productId = sQLResult.stringForColumnIndex(i, 0);
			if (!Store.defaultStore().isProductPurchasedFromIdentifier(productId))
			{
				if ((baseOwned && packIDs.Contains(productId)) || (deluxeOwned && deluxePackIDs.Contains(productId)))
				{
					SKPaymentTransaction origTran = new SKPaymentTransaction();
					origTran.transactionReceipt = System.Text.Encoding.UTF8.GetBytes("0");
					SKPaymentTransaction restoredTransaction = new SKPaymentTransaction
					{
						originalTransaction = origTran,
						transactionState = SKPaymentTransactionState.Restored,
						payment = new SKPayment
						{
							productIdentifier = productId
						}
					};
					origTran.payment = restoredTransaction.payment;
					transactions.Add(restoredTransaction);
				}
			}
		}
		
		// Set before observers are notified; nothing here resets it.
		Store.defaultStore().suppressUI = true;
		// Observers get the updated transactions only when something was granted, but always get
		// the finished callback, so an empty grant still completes.
		foreach (SKPaymentTransactionObserver observer in observers.Clone())
		{
			if (transactions.count() > 0)
			{
				observer.paymentQueueupdatedTransactions(this, transactions);
			}
			observer.paymentQueueRestoreCompletedTransactionsFinished(this);
		}
	}
	/// <summary>
	/// Reached from StoreEventHandler when a Soomla restore reports failure.
	/// </summary>
	public void RestoreFailed()
	{
		foreach (SKPaymentTransactionObserver observer in observers.Clone())
		{
			observer.paymentQueuerestoreCompletedTransactionsFailedWithError(this, Localisation.GetLocalisedString("TRANSACTION_CANCELLED"));
		}
	}
	public void CheckForRestoredTransactions()
	{
		//For all expansion packs on disk, check if they have been made an IAP in the store. If so, then tell the store it has been restored.
		SQLResult sQLResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT store_kit_token FROM ExpansionPacks", new object[0])));
		NSArray<SKPaymentTransaction> transactions = new NSArray<SKPaymentTransaction>();
		for (int i = 0; i < sQLResult.getRowCount(); i++)
		{
			string productId = sQLResult.stringForColumnIndex(i, 0);
			// A row qualifies only if it is not consumable, not already purchased in the Store,
			// known to StoreInfo and held with a Soomla balance of at least 1.
			if (!Store.defaultStore().isProductConsumableFromIdentifier(productId) && !Store.defaultStore().isProductPurchasedFromIdentifier(productId) && StoreInfo.PurchasableItems.ContainsKey(productId) && VirtualGoodsStorage.GetBalance(StoreInfo.GetPurchasableItemWithProductId(productId)) >= 1)
			{
				SKPaymentTransaction origTran = new SKPaymentTransaction();
				origTran.transactionReceipt = new byte[0];
				SKPaymentTransaction restoredTransaction = new SKPaymentTransaction
				{
					originalTransaction = origTran,
					transactionState = SKPaymentTransactionState.Restored,
					payment = new SKPayment
					{
						productIdentifier = productId
					}
				};
				origTran.payment = restoredTransaction.payment;
				transactions.Add(restoredTransaction);
			}
		}
		foreach (SKPaymentTransactionObserver observer in observers.Clone())
		{
			if (transactions.count() > 0)
			{
				observer.paymentQueueupdatedTransactions(this, transactions);
			}
			observer.paymentQueueRestoreCompletedTransactionsFinished(this);
		}
	}
	/// <summary>
	/// Polls the restore task like HandleRedeem: on fault or cancel it logs the inner exceptions
	/// and reports cancellation; on a list result it maps owned hashes back to expansion tokens and
	/// reports Restored transactions.
	/// </summary>
	void HandleRestore()
	{
		if (parseRestoreTask != null)
		{
			if (parseRestoreTask.IsCompleted)
			{
				try
				{
					if (parseRestoreTask.IsFaulted || parseRestoreTask.IsCanceled)
					{
						if (parseRestoreTask.Exception != null)
						{
							foreach (System.Exception e in parseRestoreTask.Exception.InnerExceptions)
							{
								Debug.LogError(e.ToString());
							}
						}
						foreach (SKPaymentTransactionObserver observer in observers.Clone())
						{
							observer.paymentQueuerestoreCompletedTransactionsFailedWithError(this, Localisation.GetLocalisedString("TRANSACTION_CANCELLED"));
						}
					}
					else if (parseRestoreTask.Result != null && parseRestoreTask.Result is IList)
					{
						SQLResult sQLResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT store_kit_token FROM ExpansionPacks", new object[0])));
						// Maps the Base64 HMAC-MD5 of "AlreadyOwned" + SteamInterface.SteamID +
						// token back to that token, so server rows carrying only the hash can be
						// resolved.
						Dictionary<string, string> dictionary = new Dictionary<string, string>();
						for (int i = 0; i < sQLResult.getRowCount(); i++)
						{
							string text = sQLResult.stringForColumnIndex(i, 0);
							HMACMD5 hmacmd = new HMACMD5(System.Text.Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER"));
							byte[] purchaseIDBytes = hmacmd.ComputeHash(System.Text.Encoding.UTF8.GetBytes("AlreadyOwned" + SteamInterface.SteamID + text));
							string key = System.Convert.ToBase64String(purchaseIDBytes);
							dictionary[key] = text;
						}
						NSArray<SKPaymentTransaction> transactions = new NSArray<SKPaymentTransaction>();
						IList list = (IList)parseRestoreTask.Result;
						foreach (Dictionary<string, object> dictionary2 in list)
						{
							// Rows missing either key or carrying an unknown hash are skipped.
							if (dictionary2.ContainsKey("ItemOwned") && dictionary2.ContainsKey("TransactionID") && dictionary.ContainsKey((string)dictionary2["ItemOwned"]))
							{
								SKPaymentTransaction origTran = new SKPaymentTransaction();
								// The server's TransactionID becomes the original transaction's
								// receipt bytes.
								origTran.transactionReceipt = System.Text.Encoding.UTF8.GetBytes((string)dictionary2["TransactionID"]);
								SKPaymentTransaction restoredTransaction = new SKPaymentTransaction
								{
									originalTransaction = origTran,
									transactionState = SKPaymentTransactionState.Restored,
									payment = new SKPayment
									{
										productIdentifier = dictionary[(string)dictionary2["ItemOwned"]]
									}
								};
								origTran.payment = restoredTransaction.payment;
								transactions.Add(restoredTransaction);
							}
						}
						foreach (SKPaymentTransactionObserver observer in observers.Clone())
						{
							if (transactions.count() > 0)
							{
								observer.paymentQueueupdatedTransactions(this, transactions);
							}
							observer.paymentQueueRestoreCompletedTransactionsFinished(this);
						}
					}
				}
				catch (System.Exception)
				{
					foreach (SKPaymentTransactionObserver observer in observers.Clone())
					{
						observer.paymentQueuerestoreCompletedTransactionsFailedWithError(this, Localisation.GetLocalisedString("TRANSACTION_CANCELLED"));
					}
				}
				parseRestoreTask = null;
			}
			else
			{
				return;
			}
		}
	}
	/// <summary>
	/// Each call handles a finished restore task, then a finished redeem task, then reports the
	/// queued transactions.
	/// </summary>
	public void update()
	{
		HandleRestore();
		HandleRedeem();
		if (transactions.Count > 0)
		{
			NSArray<SKPaymentTransaction> updatedTransactions = new NSArray<SKPaymentTransaction>();
			// Purchasing entries are held back until a Soomla callback changes their state; the
			// rest are sent again on every call until finished.
			updatedTransactions.AddRange(transactions.Where(t => t.transactionState != SKPaymentTransactionState.Purchasing));
			if (updatedTransactions.Count > 0)
			{
				foreach (SKPaymentTransactionObserver observer in observers.Clone())
				{
					observer.paymentQueueupdatedTransactions(this, updatedTransactions);
				}
			}
		}
	}
	
	/// <summary>
	/// Always reports payments as possible and logs the call.
	/// </summary>
	public static bool canMakePayments()
	{
		Debug.Log("public static bool SKPaymentQueue::canMakePayments ()");
		return true;
	}
	
	/// <summary>
	/// Queues a Purchasing transaction and starts a Soomla buy only when the product is consumable
	/// or its balance is 0; an owned non-consumable with balance 1 or more is marked Failed at once
	/// and reported on the next update.
	/// </summary>
	public void addPayment(SKPayment p)
	{
		SKPaymentTransaction newTransaction = new SKPaymentTransaction();
		newTransaction.payment = p;
		newTransaction.transactionReceipt = new byte[0];
		newTransaction.transactionState = SKPaymentTransactionState.Purchasing;
		
		PurchasableVirtualItem purchaseItem = StoreInfo.GetPurchasableItemWithProductId(p.productIdentifier);
		
		if (Store.defaultStore().isProductConsumableFromIdentifier(p.productIdentifier) || VirtualGoodsStorage.GetBalance(purchaseItem) == 0)
		{
			// Bought with an empty payload; the outcome arrives through StoreEventHandler as
			// soomlaPurchaseComplete, soomlaPurchaseCancelled or SoomlaUnexpectedError.
			purchaseItem.Buy (string.Empty);
		}
		else
		{
			newTransaction.transactionState = SKPaymentTransactionState.Failed;
		}
		
		transactions.Add(newTransaction);
	}

	/// <summary>
	/// Applies the message to every queued transaction, including ones already resolved, then
	/// reports all non-Purchasing ones.
	/// </summary>
	public void SoomlaUnexpectedError(string message)
	{
		foreach (SKPaymentTransaction transaction in transactions)
		{
			transaction.errorMessage = message;
			// A message starting with this text, in any letter case, counts as a user cancel; any
			// other message counts as a failure.
			if (message.StartsWith("The purchase has failed. No message", System.StringComparison.InvariantCultureIgnoreCase))
			{
				transaction.transactionState = SKPaymentTransactionState.Cancelled;
			}
			else
			{
				transaction.transactionState = SKPaymentTransactionState.Failed;
			}
		}
		if (transactions.Count > 0)
		{
			NSArray<SKPaymentTransaction> updatedTransactions = new NSArray<SKPaymentTransaction>();
			updatedTransactions.AddRange(transactions.Where(t => t.transactionState != SKPaymentTransactionState.Purchasing));
			if (updatedTransactions.Count > 0)
			{
				foreach (SKPaymentTransactionObserver observer in observers.Clone())
				{
					observer.paymentQueueupdatedTransactions(this, updatedTransactions);
				}
			}
		}
	}
	/// <summary>
	/// Marks every queued transaction whose productIdentifier equals productID as Purchased,
	/// whatever its state, then reports.
	/// </summary>
	public void soomlaPurchaseComplete(string productID)
	{
		foreach (SKPaymentTransaction transaction in transactions)
		{
			if (transaction.payment.productIdentifier == productID)
			{
				transaction.transactionState = SKPaymentTransactionState.Purchased;
			}
		}
		if (transactions.Count > 0)
		{
			NSArray<SKPaymentTransaction> updatedTransactions = new NSArray<SKPaymentTransaction>();
			updatedTransactions.AddRange(transactions.Where(t => t.transactionState != SKPaymentTransactionState.Purchasing));
			if (updatedTransactions.Count > 0)
			{
				foreach (SKPaymentTransactionObserver observer in observers.Clone())
				{
					observer.paymentQueueupdatedTransactions(this, updatedTransactions);
				}
			}
		}
	}
	/// <summary>
	/// Works like soomlaPurchaseComplete, but matching transactions become Failed rather than
	/// Cancelled.
	/// </summary>
	public void soomlaPurchaseCancelled(string productID)
	{
		foreach (SKPaymentTransaction transaction in transactions)
		{
			if (transaction.payment.productIdentifier == productID)
			{
				transaction.transactionState = SKPaymentTransactionState.Failed;
			}
		}
		
		if (transactions.Count > 0)
		{
			NSArray<SKPaymentTransaction> updatedTransactions = new NSArray<SKPaymentTransaction>();
			updatedTransactions.AddRange(transactions.Where(t => t.transactionState != SKPaymentTransactionState.Purchasing));
			if (updatedTransactions.Count > 0)
			{
				foreach (SKPaymentTransactionObserver observer in observers.Clone())
				{
					observer.paymentQueueupdatedTransactions(this, updatedTransactions);
				}
			}
		}
	}
	/// <summary>
	/// Observers must call this after handling a transaction, or update reports it again on every
	/// call.
	/// </summary>
	public void finishTransaction(SKPaymentTransaction transaction)
	{
		transactions.Remove(transaction);
	}
	
	
	/// <summary>
	/// Starts a Parse cloud call with the device identifier and the trimmed code; HandleRedeem
	/// handles the result on a later update.
	/// </summary>
	public void useRedeemCode(string code)
	{
		if (parseRedeemTask == null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("SteamID", SystemInfo.deviceUniqueIdentifier);
			parameters.Add("Code", code.Trim());
			parseRedeemTask = ParseCloud.CallFunctionAsync<object>("useRedeemCode", parameters);
		}
	}
	
	/// <summary>
	/// Starts a Soomla restore whose result comes back through StoreEventHandler.onRestoreFinished
	/// as CheckForRestoredTransactions or RestoreFailed; the return value is always true.
	/// </summary>
	public bool restoreCompletedTransactions()
	{
		SoomlaStore.RestoreTransactions();
		return true;
	}
	public void addTransactionObserver(SKPaymentTransactionObserver o)
	{
		observers.Add (o);
	}
	public void removeTransactionObserver(SKPaymentTransactionObserver o)
	{
		observers.Remove (o);
	}
}

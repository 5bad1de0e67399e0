/// <summary>
/// Callbacks from a payment queue: transactions updated or removed, and a restore of completed
/// purchases finishing or failing with a localised message.
/// </summary>
public interface SKPaymentTransactionObserver
{
	void paymentQueueupdatedTransactions(SKPaymentQueue queue, NSArray<SKPaymentTransaction> transactions);
	void paymentQueueremovedTransactions(SKPaymentQueue queue, NSArray transactions);
	void paymentQueueRestoreCompletedTransactionsFinished(SKPaymentQueue queue);
	void paymentQueuerestoreCompletedTransactionsFailedWithError(SKPaymentQueue queue, string localizedErrorMessage);
}

/// <summary>
/// Callbacks for product data arriving or failing and for a finished transaction.
/// </summary>
public interface StoreDelegate
{
	void onProductDataReceived();
	void onProductDataFailed();
	void onTransactionFinished();
}

/// <summary>
/// Payment transaction states, from purchasing as 0 through purchased, failed and restored to
/// cancelled as 4.
/// </summary>
public enum SKPaymentTransactionState
{
	Purchasing = 0,
	Purchased,
	Failed,
	Restored,
	Cancelled
}

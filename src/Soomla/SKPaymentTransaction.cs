/*
 * Data record for one queued transaction; errorMessage stays empty until SoomlaUnexpectedError
 * sets it.
 */
using UnityEngine;

public class SKPaymentTransaction
{
	public SKPayment payment;
	public byte[] transactionReceipt;
	public SKPaymentTransaction originalTransaction;
	public SKPaymentTransactionState transactionState;
	public string errorMessage = string.Empty;

}

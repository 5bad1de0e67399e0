/*
 * Wraps a store product in a payment, copying its identifier; a null product makes
 * paymentWithProduct throw.
 */
using UnityEngine;

public class SKPayment
{
    public SKProduct product;
    public string productIdentifier;

    public static SKPayment paymentWithProduct(SKProduct p)
    {
        SKPayment toReturn = new SKPayment();
        toReturn.product = p;
        toReturn.productIdentifier = toReturn.product.productIdentifier;
        return toReturn;
    }
}

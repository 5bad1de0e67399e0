/// <summary>
/// Answers a products request: either the response arrives, or the request fails with an integer
/// error.
/// </summary>
public interface SKProductsRequestDelegate
{
	void productsRequestdidReceiveResponse(SKProductsRequest request, SKProductsResponse response);
	void requestdidFailWithError(SKRequest request, int error);
}

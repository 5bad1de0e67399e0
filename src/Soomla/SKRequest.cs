/// <summary>
/// Empty base type that SKProductsRequest derives from; it declares no members.
/// </summary>
public class SKRequest
{
	
}

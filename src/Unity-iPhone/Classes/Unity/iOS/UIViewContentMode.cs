/// <summary>
/// View content modes; only scale-to-fill, as 0, is defined.
/// </summary>
public enum UIViewContentMode
{
	ScaleToFill = 0
}

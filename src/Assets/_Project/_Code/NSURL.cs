/// <summary>
/// Empty placeholder class; it has only a parameterless constructor and holds no data.
/// </summary>
public class NSURL
{
	public NSURL() { }
}

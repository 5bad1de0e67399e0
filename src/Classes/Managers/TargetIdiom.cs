/// <summary>
/// The two interface idioms: phone or tablet layout.
/// </summary>
public enum TargetIdiom
{
	iPhone = 0,
	iPad
}

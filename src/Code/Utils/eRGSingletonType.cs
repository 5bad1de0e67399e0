// the priorities an RGSingleton is registered with (SingletonManager ticks the higher first)
public static class eRGSingletonType
{
	public const int RGSingleton_Default = 0;
}

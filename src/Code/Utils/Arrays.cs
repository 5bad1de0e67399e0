/// <summary>
/// Fills a new array of the given length with separate new T() instances instead of default values.
/// </summary>
public static class Arrays
{
	public static T[] InitializeWithDefaultInstances<T>(int length) where T : new()
	{
		T[] array = new T[length];
		for (int i = 0; i < length; i++)
		{
			array[i] = new T();
		}
		return array;
	}
}

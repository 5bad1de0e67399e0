// a boxed int that can be shared and incremented by reference
public class NSInt
{
	public int value;

	public NSInt(int i) { value = i; }
}

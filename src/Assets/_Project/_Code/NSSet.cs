/*
 * A hash set of objects with a count() alias for Count.
 */
using System.Collections.Generic;

public class NSSet : HashSet<object>
{
	public NSSet() { }

	public int count() { return Count; }
}

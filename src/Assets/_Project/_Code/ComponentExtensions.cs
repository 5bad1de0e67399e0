using UnityEngine;

// the port's Objective-C release calls on the toolkit's widgets; memory is the runtime's
public static class ComponentExtensions
{
	public static void release(this Component component) { }
}

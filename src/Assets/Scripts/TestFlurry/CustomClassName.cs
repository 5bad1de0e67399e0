using UnityEngine;

// on a prefab object bound to a controller's field: the UIView subclass to make for it, by type name
public class CustomClassName : MonoBehaviour
{
	public string className;
}

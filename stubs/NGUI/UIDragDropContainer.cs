// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;
}

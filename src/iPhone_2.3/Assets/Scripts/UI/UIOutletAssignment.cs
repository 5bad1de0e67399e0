/*
 * A component holding one untyped reference, assignedTo, for other code to read from its
 * GameObject.
 */
using UnityEngine;

public class UIOutletAssignment : MonoBehaviour {
    public object assignedTo;	
}

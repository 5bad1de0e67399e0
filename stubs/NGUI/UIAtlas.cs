// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

/*
 * Component holding a material assigned in the Inspector as androidMaterial.
 */
using UnityEngine;

public class PlatformMaterialReference : MonoBehaviour {
	
	public Material androidMaterial;
}

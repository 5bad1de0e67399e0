/*
 * On Awake, gives each atlas the Android material at the same index of androidMaterials.
 */
using UnityEngine;

public class UIMaterials : MonoBehaviour {
	
	public Material[] originalMaterials;
	public UIAtlas[] atlases;
	public Material[] androidMaterials;

	public void Awake() {
		for (int i=0; i < atlases.Length; i++) {
			atlases[i].spriteMaterial = androidMaterials[i];
		}
	}
}

/*
 * Replaces the UITexture's image with the MediaPlayerCtrl video texture at start, and turns the
 * object 180 degrees.
 */
using UnityEngine;

public class MovieBackground : MonoBehaviour {

	private Texture originalTexture;

	// Use this for initialization
	void Start () {
		originalTexture = GetComponent<UITexture> ().mainTexture;
		GetComponent<UITexture> ().mainTexture = GetComponent<MediaPlayerCtrl> ().GetVideoTexture ();

		this.transform.Rotate (0, 0, 180);
	}
	
}

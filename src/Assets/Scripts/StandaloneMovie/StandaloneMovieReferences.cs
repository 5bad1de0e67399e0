/*
 * Unity component whose per-frame Update method has an empty body.
 */
using UnityEngine;

public class StandaloneMovieReferences : MonoBehaviour
{
	void Update ()
	{
	}
}

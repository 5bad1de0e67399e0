/*
 * Mirrors this camera's image horizontally each frame, reversing backface culling while it renders
 * so mirrored faces still draw.
 */
using UnityEngine;

public class CameraFlip : MonoBehaviour {
	void OnPreCull() {
		camera.ResetWorldToCameraMatrix();
		camera.ResetProjectionMatrix();
		camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
	}

	void OnPreRender() {
		GL.SetRevertBackfacing(true);
	}

	void OnPostRender() {
		GL.SetRevertBackfacing(false);
	}
}

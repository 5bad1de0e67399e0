/*
 * On start, loads the scene named by the static levelToLoad, which MainMenuButton sets before
 * opening the Loading scene.
 */
using UnityEngine;

public class LoadingScreenTest : MonoBehaviour {
    public static string levelToLoad = "MainMenu";

    public LoadingScreenTest() {
    }

    private void Start() {
        Application.LoadLevel(levelToLoad);
    }

    private void Update() {
    }
}

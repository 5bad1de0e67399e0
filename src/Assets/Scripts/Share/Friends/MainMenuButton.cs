/*
 * On click, makes LoadingScreenTest target MainMenu and opens the Loading scene that performs that
 * load.
 */
using UnityEngine;

public class MainMenuButton : MonoBehaviour {
    public MainMenuButton() {
    }

    private void Start() {
    }

    private void Update() {
    }

    public void OnClick() {
        LoadingScreenTest.levelToLoad = "MainMenu";
        Application.LoadLevel("Loading");
    }
}

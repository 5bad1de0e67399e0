/*
 * Button handler that names the dungeon test scene as the level to load, then opens the Loading
 * scene.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour {
	
	void Start ()
    {
	}
	
	void Update () 
    {
	}
    
    public void OnClick()
    {
        LoadingScreenTest.levelToLoad = "DungeonTestScene";
		Application.LoadLevel ("Loading");
	}
}

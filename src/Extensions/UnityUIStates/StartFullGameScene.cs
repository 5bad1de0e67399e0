using UnityEngine;

public class StartFullGameScene : MonoBehaviour
{
    public float musicFadeTime = 2.0f;  // across how many seconds are we fading the audio volume

    float fadeTime;
    int startFlag;


    public void StartFadeMusic()
    {
        fadeTime = musicFadeTime;
    }

    public void LoadNextScene()
    {
        // Two means the load runs on the second Update: the first call leaves 1, and the second
        // reaches 0 and loads.
        startFlag = 2;
    }

    // Update is called once per frame
    void Update ()
    {
        if (fadeTime > 0.0f)
        {
            fadeTime -= Time.deltaTime;
            if (fadeTime < 0.0f)
            {
                fadeTime = 0.0f;
            }
            // Falls linearly. With musicFadeTime 2 and 0.5 seconds left, the volume is 0.25.
            audio.volume = fadeTime / musicFadeTime;
        }

        // Avoid race condition in build, give time for event to be registered before proceeding
        if (startFlag > 0)
        {
            startFlag--;
            if (startFlag <= 0)
            {
                startFlag = 0;
                // Loads the scene that follows the current one in build order.
                Application.LoadLevel(Application.loadedLevel + 1);
            }
        }
    }
}

using UnityEngine;

public class SteamTest : MonoBehaviour {

    private const uint SteamAppId = 0;

    /// <summary>
    /// Held in a field so the callback registration is not garbage-collected while this component
    /// lives.
    /// </summary>
    private Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t> microTxnCallback;
    bool opened;

    void Start() {
        // A failed check is only logged, and start-up continues.
        if (!Steamworks.Packsize.Test())
        {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }

        try
        {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
            // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
            // See the Valve documentation for more information: https://partner.steamgames.com/documentation/drm#devguide
            if (Steamworks.SteamAPI.RestartAppIfNecessary(new Steamworks.AppId_t(SteamAppId)))
            {
                Application.Quit();
                return;
            }
        }
        catch (System.DllNotFoundException e)
        { // We catch this exception here, as it will be the first occurance of it.
          Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

            Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/documentation/bootstrap_error
        bool bRet = Steamworks.SteamAPI.Init();

        // OnMicroTxn only fires while Update keeps calling RunCallbacks.
        microTxnCallback = Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t>.Create(OnMicroTxn);
    }

    void OnMicroTxn(Steamworks.MicroTxnAuthorizationResponse_t t)
    {
    }

    void Update() {
        // Steam callbacks are dispatched only from this call, so it must run every frame.
        Steamworks.SteamAPI.RunCallbacks();
        Steamworks.CSteamID CurrentUser = Steamworks.SteamUser.GetSteamID();
        string lang = Steamworks.SteamApps.GetCurrentGameLanguage();
        Steamworks.AppId_t id = Steamworks.SteamUtils.GetAppID();
        // The opened flag is never reset, so the overlay opens at most once for the life of this
        // component.
        if (Steamworks.SteamUtils.IsOverlayEnabled() && !opened)
        {
            opened = true;
            Steamworks.SteamFriends.ActivateGameOverlay("Settings");
        }
    }

    void OnDestroy() {
        // Pairs with SteamAPI.Init in Start. No Steam calls may follow this.
        Steamworks.SteamAPI.Shutdown();
    }
}

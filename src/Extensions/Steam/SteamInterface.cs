/*
 * Static Steam ID strings, both starting empty, plus an initialised flag.
 */
using UnityEngine;


public class SteamInterface : MonoBehaviour {
    public static string SteamID = string.Empty;
    public static string SteamIDHashed = string.Empty;

    public static bool isInitialised;
}

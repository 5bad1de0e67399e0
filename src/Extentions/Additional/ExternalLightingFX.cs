/*
 * Declares a static lighting-controller field and a set of named 32-bit colour values for game
 * situations. It also offers static entry points to set up external lights, choose a backing
 * colour, change the light colour and release the lights.
 */
using UnityEngine;

public class ExternalLightingFX : MonoBehaviour {

	private static AlienFXManagedWrapper.LightFXController devLights = null;
	
	public enum Light_Colour : uint
	{
        Default_House       = 4293102598,
		In_Combat			= 4294901760,
		Map_Screen			= 4278255360,
		Dungeon_Normal 		= 4294919424,
		Dungeon_Fire		= 4283039744,
		Dungeon_Snow 		= 4281089611,
		Dungeon_Moss		= 4281879866,
	};
	public static Light_Colour backingColour;

    static bool lightsInitialised;

    public static void Initialise()
    {
    }

    public  static void SetBacking(string backingName)
    {
    }


    public  static void ChangeLightColour(Light_Colour targetColour)
    {
    }

    public static void ReleaseLights()
    {
    }
}

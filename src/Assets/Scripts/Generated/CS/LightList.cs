/*
 * Named ListHelper of Light, adding no members of its own.
 */
using ELROREL;

public class LightList : ListHelper<Light> {
}

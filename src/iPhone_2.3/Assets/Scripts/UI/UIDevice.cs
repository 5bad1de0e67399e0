/*
 * A class with no fields and only a parameterless constructor, so its instances carry no state.
 */
using UnityEngine;

public class UIDevice
{
    public UIDevice ()
    {
    }
}

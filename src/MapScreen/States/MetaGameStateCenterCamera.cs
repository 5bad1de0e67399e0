/*
 * Plays a camera move as a blocking state. The constructor reads optional seconds, zoom, x and y
 * from the dictionary; the defaults are zoom 2.5 and 0 seconds. onPush starts the camera animation
 * toward either the custom point or the current location. update pops the state once the camera
 * control stops animating.
 */
using UnityEngine;
using ELROREL;

public class MetaGameStateCenterCamera : IMetaGameState
{
    float m_seconds;
    float m_zoom;
    Vector2 m_location;
    /// <summary>
    /// True only when both x and y were supplied. It decides whether onPush overwrites m_location
    /// with the current location's position.
    /// </summary>
    bool m_useCustomLocation;
    public MetaGameStateCenterCamera(NSMutableDictionary dict)
    {
        m_useCustomLocation = false;
        m_zoom = 2.5f;
        m_seconds = 0f;
        DictionaryValueItem secondsDVI = (DictionaryValueItem)dict.objectForKey("seconds");
        DictionaryValueItem xDVI = (DictionaryValueItem)dict.objectForKey("x");
        DictionaryValueItem yDVI = (DictionaryValueItem)dict.objectForKey("y");
        DictionaryValueItem zoomDVI = (DictionaryValueItem)dict.objectForKey("zoom");
        if (secondsDVI != null)
        {
            m_seconds = secondsDVI.floatValue();
        }
        if (zoomDVI != null)
        {
            m_zoom = zoomDVI.floatValue();
        }
        // Both coordinates are required. A dictionary with only x or only y is treated as having
        // neither, and the camera centers on the current location.
        if (xDVI != null && yDVI != null)
        {
            m_useCustomLocation = true;
            m_location = new Vector2(xDVI.floatValue(), yDVI.floatValue());
        }
        else
        {
            m_location = new Vector2(0f, 0f);
        }
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateCenterCamera(dict);
    }
    public static string getNameStatic()
    {
        return "center_camera";
    }
    public override string getNameIMetaGameState()
    {
        return getNameStatic();
    }

    public override bool respondsToIMetaGameState(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return base.respondsToIMetaGameState(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
    }
    public override void onPush()
    {
        base.onPush();
        // The current location is looked up when the state is pushed, not when it is built, so it
        // reflects any location change made in between.
        if (m_useCustomLocation == false)
        {
            MapStatus mapStatus = Adventure.it().getMapStatus();
            MapLocation currLocation = mapStatus.getCurrentLocation();

            float posX = 0, posY = 0;
            currLocation.getPosition(ref posX, ref posY);

            m_location = new Vector2(posX, posY);
        }
        MapScreen.it().getCameraControl().moveToLocation(m_location, m_zoom, m_seconds, false);
    }
    public override void onPop()
    {
        base.onPop();
    }
    public override void update(float timeStep)
    {
        base.update(timeStep);

        // The state stays on the stack, polled each update, for as long as the animation started
        // in onPush is still running.
        if (!MapScreen.it().getCameraControl().isAnimating())
        {
            MapScreen.it().popState(this);
        }
    }
    
}

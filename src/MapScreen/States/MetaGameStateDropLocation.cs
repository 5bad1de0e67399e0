/*
 * Plays a scripted pin drop for one map location, advancing one step per update through completion
 * flags. The steps are: push center_camera onto the location, reveal its pin and play the drop
 * sound, wait two seconds, push center_camera back to the camera position saved in onPush, then
 * pop. Each flag is set as its step starts, so every step runs once.
 */
using System;
using ELROREL;
using ExtensionMethods;

public class MetaGameStateDropLocation : IMetaGameState
{
    /// <summary>
    /// Read from map_location_id. It is used both to look up the MapLocation and, as a string, as
    /// the key into the map screen's representation dictionary.
    /// </summary>
    private int m_mapLocationID;
    /// <summary>
    /// Together with m_startY, captured from the active camera in onPush; this is the target of the
    /// return move.
    /// </summary>
    private float m_startX;
    private float m_startY;
    private bool m_didMoveCameraToDrop;
    private bool m_didDropPin;
    private bool m_didWaitForPin;
    private bool m_didMoveCameraBack;
    /// <summary>
    /// Countdown in seconds for the pause after the pin is revealed, starting at 2.0.
    /// </summary>
    private float m_waitTime;
    public MetaGameStateDropLocation(NSMutableDictionary dict)
    {
        m_didMoveCameraToDrop = false;
        m_didDropPin = false;
        m_didWaitForPin = false;
        m_didMoveCameraBack = false;
        m_waitTime = 2.0f;
        m_mapLocationID = dict.objectForKey("map_location_id").intValue();
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateDropLocation(dict);
    }
    public static string getNameStatic()
    {
        return "drop_location_pin";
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

        m_startX = ELROREL.Camera.getActiveCamera().getPosition().x;
        m_startY = ELROREL.Camera.getActiveCamera().getPosition().y;
    }
    public override void onResume()
    {
        base.onResume();
    }
    public override void onPop()
    {
        base.onPop();
    }
    public override void update(float timeStep)
    {
        base.update(timeStep);

        if (!m_didMoveCameraToDrop)
        {
            m_didMoveCameraToDrop = true;
            //move camera to the drop location
            NSMutableDictionary cameraDict = new NSMutableDictionary();

            // If the location is not found, the dictionary carries no x or y, and
            // MetaGameStateCenterCamera falls back to centering on the current location.
            MapLocation location = MapLocationData.it().getMapLocation(m_mapLocationID);
            if (location != null)
            {
                float posX = 0, posY = 0;
                location.getPosition(ref posX, ref posY);

                cameraDict.setObjectforKey(NSNumber.numberWithFloat(posX), "x");
                cameraDict.setObjectforKey(NSNumber.numberWithFloat(posY), "y");
            }

            // The type key names the state to build, and zoom and seconds are the keys
            // MetaGameStateCenterCamera's constructor reads.
            cameraDict.setObjectforKey("center_camera", "type");
            cameraDict.setObjectforKey(NSNumber.numberWithFloat(2.5f), "zoom");
            cameraDict.setObjectforKey(NSNumber.numberWithFloat(2.0f), "seconds");

            IMetaGameState state = MetaGameStateFactory.it().createObject(cameraDict);
            MapScreen.it().pushState(state);
        }
        else if (!m_didDropPin)
        {
            m_didDropPin = true;

            NSMutableDictionary representations = MapScreen.it().getMapLocationRepresentations();
            // Representations are stored under the location ID as a string and wrapped, so
            // pointerValue unwraps the object before the cast.
            MapLocationRepresentation rep = (MapLocationRepresentation)representations.objectForKey(m_mapLocationID.stringValue()).pointerValue();

            rep.requestState(MapLocationState.eMapLocationVisible);
            AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_point_drop, eAudioChannel.eAudioChannelUI, false);
        }
        else if (!m_didWaitForPin)
        {
            // Example: at a timeStep of 1/60 the 2.0 seconds run out after about 120 updates. A
            // larger step can overshoot below zero, which also ends the wait.
            m_waitTime -= timeStep;
            if (m_waitTime <= 0f)
            {
                m_didWaitForPin = true;
            }
        }
        else if (!m_didMoveCameraBack)
        {
            m_didMoveCameraBack = true;

            //move camera back to the start location
            NSMutableDictionary cameraDict = new NSMutableDictionary();
            // The return move uses the same 2.5 zoom and 2-second duration as the outbound one.
            cameraDict.setObjectforKey("center_camera", "type");
            cameraDict.setObjectforKey(NSNumber.numberWithFloat(m_startX), "x");
            cameraDict.setObjectforKey(NSNumber.numberWithFloat(m_startY), "y");
            cameraDict.setObjectforKey(NSNumber.numberWithFloat(2.5f), "zoom");
            cameraDict.setObjectforKey(NSNumber.numberWithFloat(2.0f), "seconds");

            IMetaGameState state = MetaGameStateFactory.it().createObject(cameraDict);
            MapScreen.it().pushState(state);
        }
        else
        {
            // Reached only after all four flags are set, so the pop happens on the update after
            // the return camera state was pushed.
            MapScreen.it().popState(this);
        }
    }
}

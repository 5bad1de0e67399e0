/*
 * Map editing mode. Camera control is switched on when the state is pushed and off when it is
 * popped. Each update asks OverlayManager to show the map-screen editor overlay. The state has no
 * path that pops itself.
 */
using UnityEngine;
using ELROREL;

public class MetaGameStateDoodadEditor : IMetaGameState
{

    public MetaGameStateDoodadEditor(NSMutableDictionary dict)
    {
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateDoodadEditor(dict);
    }
    public static string getNameStatic()
    {
        return "doodad_editor";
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
        MapScreen.it().getCameraControl().setEnableCamera(true);
    }
    public override void onPop()
    {
        base.onPop();
        // Switches the camera off rather than restoring an earlier setting; this matches the
        // decider, which disables the camera on push.
        MapScreen.it().getCameraControl().setEnableCamera(false);
    }
    public override void update(float timeStep)
    {
        base.update(timeStep);
        // Requested on every update, not once on push.
        OverlayManager.it().showComponent(OverlayComponentType.eOverlayMapScreenEditor);
    }

}

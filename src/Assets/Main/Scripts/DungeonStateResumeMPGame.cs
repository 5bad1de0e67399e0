/// <summary>
/// Dungeon state registered under the name "resumempgame". Its push only calls the base push, and
/// its update and draw are empty, so it adds no behaviour of its own. It matches its own name and
/// passes any other name to the base state.
/// </summary>
public class DungeonStateResumeMPGame : DungeonState
{
    public DungeonStateResumeMPGame(NSMutableDictionary dict) : base(dict)
    {
    }

    private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateResumeMPGame.getNameStatic(), create, null, null);
    public static new DungeonState create(NSMutableDictionary dict)
    {
        return new DungeonStateResumeMPGame(dict);
    }
    public static new string getNameStatic()
    {
        return "resumempgame";
    }
    public override string getNameDungeonState()
    {
        return getNameStatic();
    }
    public override bool respondsToDungeonState(string typeName)
    {
        return typeName.Equals(getNameStatic()) ? true : base.respondsToDungeonState(typeName);
    }
    public override void Dispose()
    {
        // inherited Dispose
        base.Dispose();
    }
    public override void onPush()
    {
        base.onPush();
    }
    public override void update(float timeStep)
    {
    }
    public override void draw()
    {
    }
}

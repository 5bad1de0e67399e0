/*
 * Checks the blue quest once when pushed. An undiscovered quest pushes new_blue_quest. A quest
 * that is out of time gets a new one generated in place. Any other blue quest state is left alone.
 * update then pops.
 */
using System;
using ELROREL;

public class MetaGameStateCheckBlueQuest : IMetaGameState
{
    public MetaGameStateCheckBlueQuest(NSMutableDictionary dict)
    {
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateCheckBlueQuest(dict);
    }
    public static string getNameStatic()
    {
        return "check_blue_quest";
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
        BlueQuestStatus blueQuestStatus = Adventure.it().getMapStatus().getBlueQuestStatus();
        BlueQuestState blueQuestState = blueQuestStatus.getBlueQuestState();

        // Only these two enum values cause action; any other value passes through the switch
        // without doing anything.
        switch (blueQuestState)
        {
            case BlueQuestState.eBlueQuestUndiscovered:
            {
                IMetaGameState newBlueQuest = MetaGameStateFactory.it().createObject("new_blue_quest");
                MapScreen.it().pushState(newBlueQuest);
            }
            break;
            case BlueQuestState.eBlueQuestOutOfTime:
            {
                blueQuestStatus.generateNewBlueQuest();
            }
            break;
        }
    }
    public override void update(float timeStep)
    {
        base.update(timeStep);
        // Uses the parameterless popState, unlike the sibling states, which pass themselves.
        MapScreen.it().popState();
    }
}

/*
 * Gives a unit a context action to leave the dungeon from the starting room when it is not in
 * combat, and ends the dungeon once no placed hero remains. The talent category doubles as an
 * availability flag: checkForExit sets it to Context or First on entering the player turn and
 * after the spawn-units event, and canBeTriggered requires Context. The category is saved into the
 * dictionary and restored by the constructor. Choosing the action opens a confirmation box with
 * this class as its delegate. The OK button requests a CAUnitAction for this talent, and
 * performMechanic removes the unit and may push the "dungeonfinished" state.
 */
using System;

public class UnitTalentLeaveDungeon : IUnitTalent, CMessageBoxDelegate
{
    public UnitTalentLeaveDungeon(NSMutableDictionary dict) : base(dict)
    {
        // Restores the category that prepareForSave wrote, so availability survives a save.
        setCategory((WQTalentCategory)dict.objectForKey("category").intValue());
    }

    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    /// <summary>
    /// Only the name is exported; the talent has no editor parameters.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey(getNameStatic(), "name");
        int optionCount = 0;

        return dictionary;
    }
    /// <summary>
    /// Copies only id and type, since there are no parameter columns.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        object objID = sql.objectForKey("id");
        if(objID != null)
        {
            dict.setObjectforKey(objID, "id");
        }

        object objType = sql.objectForKey(typeIdentifier);
        if(objType != null)
        {
            dict.setObjectforKey(objType, "type");
        }

        int oi = 1;
        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentLeaveDungeon(dict);
    }
    public static string getNameStatic()
    {
        return "leave_dungeon";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if(typeName.Equals(getNameStatic()))
            return true;
        
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
         
    }

    public override void prepareForSave()
    {
        base.prepareForSave();
        getDictionary().setObjectforKey(NSNumber.numberWithInt((int)getCategory()), "category");
    }
    
    public void checkForExit()
    {
        // Room 0 is treated as the map start; not being in any room also blocks the exit.
        DungeonRoom currentRoom = getOwner().getRoom();

        //Cannot exit in combat, and must be on the map start
        if (CombatManager.it().getInCombat() || currentRoom == null || currentRoom != Dungeon.it().getRoom(0))
        {   setCategory(WQTalentCategory.eWQTalentCategoryFirst);
        }
        else
        {   setCategory(WQTalentCategory.eWQTalentCategoryContext);
        }
    }
    
    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);
        // Re-checks at the start of each player turn, since combat or the unit's room may have
        // changed.
        if(stateName == DungeonStatePlayerTurn.getNameStatic())
        {   checkForExit();   
        }
    }

    public override void onDungeonStateChangedFrom(string stateName)
    {
        base.onDungeonStateChangedFrom(stateName);
        // Re-checks when the spawn-units event ends, since spawned units can change the combat
        // state.
        if(stateName == DungeonEventSpawnUnits.getNameStatic())
        {   checkForExit();   
        }
    }

    public override void performMechanic()
    {
        // The floating text is shown at the unit's position before the unit is taken off the
        // board.
        CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LEAVE_DUNGEON"));
        
        getOwner().removeFromBoard();
    
        // The flag becomes true as soon as a hero that is still placed is found, and the loop
        // stops there. The finished state is pushed only when the flag stays false. For example,
        // with two heroes where one has left, the other is still placed, so the dungeon continues.
        bool allHeroesHaveLeft = false;
        UnitGroup group = Dungeon.it().getPlayerUnitGroup(); 
        if(group != null){
    
            for(int a = group.getUnitCount(), b = 0; b < a; ++b) 
            {
                Unit u = group.getUnit(b);
                if(u.isPlaced() && u.getPlayerType() == UnitPlayerType.UnitPlayerTypeHero){
                    allHeroesHaveLeft = true;
                    break;
                }
    
            }
        }
        
        if(!allHeroesHaveLeft){
            DungeonState finishedState = DungeonStateFactory.it().createObject("dungeonfinished");
            Dungeon.it().pushState(finishedState);
        }
    }
    
    public override bool canBeTriggered()
    {
        // Besides the base checks, the action is only available while checkForExit has set the
        // Context category.
        return getCategory() == WQTalentCategory.eWQTalentCategoryContext && base.canBeTriggered();
    }

    public override void startDisplayingOptions()
    {
        OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
        // This talent is passed as the delegate, so the button choice comes back through
        // onMessageBoxButtonSelected.
        messageBox.prepareToDisplayMessagewithTitlecdelegate(NSString.stringWithFormat("Are you sure you want % to leave the dungeon?  They will not be able to re-enter, even if things start to go horribly wrong.", getOwner().getName()), "Are you sure?", this);
        messageBox.displayWithRightButtonleftButton("OK", "Cancel");
        base.startDisplayingOptions();
    }

    public override void addToUnit(Unit owner)
    {
        base.addToUnit(owner);
        
        // Gives the move talent, if the unit has one, a reference back to this talent.
        IUnitSkillMove talentMove = (IUnitSkillMove)owner.getTalent("move");
        if(talentMove != null)
        {
            talentMove.setLeaveDungeonTalent(this);
        }
    }

    public void onMessageBoxButtonSelected(eMessageBoxButtonIndex button)
    {
        // OK is the right button and requests the unit action at the owner's position; any other
        // button closes the options.
        switch(button)
        {
        case eMessageBoxButtonIndex.eMBRightButton:
            CAUnitAction action = new CAUnitAction(this, getOwner().getPosition());
            Choreographer.it().requestChoreographedAction(action);
            break;
        default:
            stopDisplayingOptions();
            break;
        }
    }
}

/*
 * Implements an AI skill that, once pushed as a state on its unit, applies up to two talents
 * temporarily. They can go to the caster, to the units of the caster's own group, and to units of
 * other dungeon groups whose race matches a configured list. The static editor functions describe
 * nine parameters and turn database columns p1 to p9 into the game keys that the constructor
 * reads. At run time performMechanic pushes the skill, and onPush either requests the animation or
 * transfers at once. onAnimationEvent then runs doTransfer on the first event and pops the state
 * on a later one, and m_completedTransfer tells the two cases apart.
 */
using System;
using Parse;
using ExtensionMethods;
public class UnitSkillAIMultiTransfer : IUnitSkill {
    private string m_animation;
    private bool   m_targetSelf;
    private bool   m_targetOwnGroup;
    /// <summary>
    /// False from onPush until doTransfer finishes; onAnimationEvent reads it to decide between
    /// transferring and popping the state.
    /// </summary>
    private bool   m_completedTransfer;
    /// <summary>
    /// Talent IDs per slot, read from keys t0 and t1. A zero ID ends the list in doTransfer, so a
    /// talent in slot 1 is ignored whenever slot 0 is zero.
    /// </summary>
    private int[]    m_talentIDs = new int[(int)AppliedTalentLimit.eMaxAppliedTalents];
    /// <summary>
    /// End-trigger state for each talent slot, read from s0 and s1 and passed with the matching
    /// talent to addToUnitTemporary.
    /// </summary>
    private string[] m_triggerStates = new string[(int)AppliedTalentLimit.eMaxAppliedTalents];
    /// <summary>
    /// Race IDs from r0 and r1. A zero in r0 turns off the other-groups pass entirely, and a zero
    /// in r1 leaves only r0 to match.
    /// </summary>
    private int[]    m_targetRaces = new int[(int)TargetRaceLimit.eMaxTargetRaces];

    public UnitSkillAIMultiTransfer(NSMutableDictionary dict) : base(dict) {
        m_animation = (string)dict.objectForKey("animation");
        m_targetSelf = dict.objectForKey("target_self").boolValue();
        m_targetOwnGroup = dict.objectForKey("owngroup").boolValue();
        m_completedTransfer = false;

        for (int x = 0; x < (int)AppliedTalentLimit.eMaxAppliedTalents; ++x) {
            // Keys are built from the slot index, so slot 0 reads t0 and s0 and slot 1 reads t1
            // and s1, the same names convertSQLDictionaryToGameDictionary writes.
            m_talentIDs[x] = dict.objectForKey(NSString.stringWithFormat("t%i", x)).intValue();
            m_triggerStates[x] = (string)dict.objectForKey(NSString.stringWithFormat("s%i", x));
        }
        for (int x = 0; x < (int)TargetRaceLimit.eMaxTargetRaces; ++x) {
            // Race slots follow the same scheme, giving r0 and r1.
            m_targetRaces[x] = dict.objectForKey(NSString.stringWithFormat("r%i", x)).intValue();
        }
    }
  
    // static class initialisation
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));

    // Editor
    public static NSDictionary getEditorExportDictionary() {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        // The running counter sets each entry's pindex, so block order alone fixes the numbering.
        // The two required entries get 0 and 1 and the seven optional ones 2 to 8, the same order
        // in which the import reads p1 to p9.
        int index = 0;
        NSMutableDictionary required = new NSMutableDictionary();
        {
            NSMutableDictionary requiredParam = new NSMutableDictionary();
            requiredParam.setObjectforKey("Talent ID 1", "name");
            requiredParam.setObjectforKey("", "tooltip");
            // Entries the constructor reads as numbers (talent IDs, flags, races) use type 0,
            // while entries read as strings (end triggers, animation) use type 2.
            requiredParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            requiredParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            requiredParam.setObjectforKey("", "sql");
            required.setObjectforKey(requiredParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            NSMutableDictionary requiredParam = new NSMutableDictionary();
            requiredParam.setObjectforKey("End trigger 1", "name");
            requiredParam.setObjectforKey("eg playerturn", "tooltip");
            requiredParam.setObjectforKey(NSNumber.numberWithInt(2), "type");
            requiredParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            requiredParam.setObjectforKey("", "sql");
            required.setObjectforKey(requiredParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        // Required and optional entries are kept in separate sub-dictionaries, each keyed by the
        // pindex written as a string.
        dict.setObjectforKey(required, "required");

        NSMutableDictionary optional = new NSMutableDictionary();
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("Talent ID 2", "name");
            optionalParam.setObjectforKey("", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("End trigger 2", "name");
            optionalParam.setObjectforKey("eg playerturn", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(2), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            // Its value ends up under owngroup, which the import defaults to 1.0 when blank.
            optionalParam.setObjectforKey("Target own group", "name");
            optionalParam.setObjectforKey("", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("Target race", "name");
            optionalParam.setObjectforKey("", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            // Second race entry with the same display name as the first; its pindex 6 lines up
            // with column p7 and so with r1.
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("Target race", "name");
            optionalParam.setObjectforKey("", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("Animation", "name");
            optionalParam.setObjectforKey("", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(2), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("Target self", "name");
            optionalParam.setObjectforKey("", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        dict.setObjectforKey(optional, "optional");
        return dict;
    }
    // configure the gamePlay Dictionary
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql) {
        NSMutableDictionary gameDictionary = new NSMutableDictionary();
        object idDatabase = sql.objectForKey("id");
        if (idDatabase != null) gameDictionary.setObjectforKey(idDatabase, "id");
        object typeDatabase = sql.objectForKey(typeIdentifier);
        if (typeDatabase != null) gameDictionary.setObjectforKey(typeDatabase, "type");


        // Column numbering starts at 1, one above the export's pindex, so p1 pairs with Talent ID
        // 1 at pindex 0.
        int index = 1;
        NSObject t0 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
        if ( t0 != null) gameDictionary.setObjectforKey(t0, "t0");
        index++;
        NSObject s0 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
        if ( s0 != null) gameDictionary.setObjectforKey(s0, "s0");
        index++;

        {
            NSObject t1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            // A missing or empty second talent ID becomes 0, which doTransfer treats as the end of
            // the talent list.
            if (t1 == null || (typeof(String).IsInstanceOfType(t1.GetObject()) && t1.GetObject().Equals("") ) ) t1 = NSNumber.numberWithFloat(0.0f);
            gameDictionary.setObjectforKey(t1, "t1");
        }
        index++;

        {
            NSObject s1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            // A blank second end trigger becomes an empty string.
            if ( s1 == null || (typeof(String).IsInstanceOfType(s1.GetObject()) && s1.GetObject().Equals("") ) ) s1 = new NSObject("");
            gameDictionary.setObjectforKey(s1, "s1");
        }
        index++;

        {
            NSObject owngroup = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            // Own-group targeting defaults to 1.0 here, while the race and self-target flags
            // default to 0.
            if ( owngroup == null || (typeof(String).IsInstanceOfType(owngroup.GetObject()) && owngroup.GetObject().Equals("") ) ) owngroup = NSNumber.numberWithFloat(1.0f);
            gameDictionary.setObjectforKey(owngroup, "owngroup");
        }
        index++;
        {
            NSObject r0 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            // Blank race columns become 0; with r0 at 0, doTransfer skips the other-groups pass.
            if ( r0 == null || (typeof(String).IsInstanceOfType(r0.GetObject()) && r0.GetObject().Equals("") ) ) r0 = NSNumber.numberWithFloat(0.0f);
            gameDictionary.setObjectforKey(r0, "r0");
        }
        index++;
        {
            NSObject r1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            if ( r1 == null || (typeof(String).IsInstanceOfType(r1.GetObject()) && r1.GetObject().Equals("") ) ) r1 = NSNumber.numberWithFloat(0.0f);
            gameDictionary.setObjectforKey(r1, "r1");
        }
        index++;
        {
            NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            // A blank animation becomes an empty string, which onPush treats as no animation and
            // transfers immediately.
            if ( animation == null || (typeof(String).IsInstanceOfType(animation.GetObject()) && animation.GetObject().Equals("") ) ) animation = new NSObject("");
            gameDictionary.setObjectforKey(animation, "animation");
        }
        index++;
        {
            NSObject selfTarget = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            if ( selfTarget == null || (typeof(String).IsInstanceOfType(selfTarget.GetObject()) && selfTarget.GetObject().Equals("") ) )  selfTarget = NSNumber.numberWithFloat(0.0f);
            gameDictionary.setObjectforKey(selfTarget, "target_self");
        }
        index++;
        return gameDictionary; // configure to existing data
    }


    // Class Methods
    public static IUnitTalent create(NSMutableDictionary dict) {
        return new UnitSkillAIMultiTransfer(dict);
    }

    public static string getNameStatic() {
        return "ai_multitransfer";
    }

    // IUnitTalent
    public override string getNameIUnitTalent() {
        return UnitSkillAIMultiTransfer.getNameStatic();
    }

    /// <summary>
    /// Matches this talent's own name first, then defers to the shared IUnitTalent check for any
    /// other type name.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName) {
        if (typeName.Equals(UnitSkillAIMultiTransfer.getNameStatic())) {
            return true;
        }
        return this.IUnitTalentRespondsToIUnitTalent(typeName);
    }

    // IUnitState 

    public override void Dispose() {
        base.Dispose();
    }

    public override bool onTap(UnityEngine.Vector4 worldPos) {
        return false;
    }

    public override void calculateOptions() {
        return;   
    }

    public override void startDisplayingOptions() {
        // The animation is only cached while options are shown; the request to play it happens in
        // onPush.
        getOwner().cacheAnimation(m_animation);
        base.startDisplayingOptions();
    }
    public override void stopDisplayingOptions() {
        base.stopDisplayingOptions();
    }
    /// <summary>
    /// First animation event after onPush runs doTransfer, which sets m_completedTransfer; any
    /// later event pops the state.
    /// </summary>
    public override void onAnimationEvent(AnimationEvent eventVar) {
        if (m_completedTransfer) {
            getOwner().popState(this);
        } else {
            doTransfer();
        }
    }

    public override bool canBeTriggered() {
        return true;
    }

    public override void performMechanic() {
        // Activation only pushes this skill as a state on its owner, and onPush and
        // onAnimationEvent carry out the work.
        getOwner().pushState(this);
    }
    public override void onPush() {
        base.onPush();
        // Reset so a reused instance transfers again instead of popping on its first animation
        // event.
        m_completedTransfer = false;
        UnityEngine.Vector4 combatTextColour = new UnityEngine.Vector4(0, 0, 0, 0);    
        CombatTextManager.it().triggerCombatText(getOwner().getPosition(), combatTextColour, UIColor.redColor, 1.0f, getDisplayName());
        // A null or empty name requests no animation, so the transfer and the pop are done right
        // here instead of in onAnimationEvent.
        if (m_animation != null && m_animation.Length > 0) {
            getOwner().requestAnimation(m_animation, false, 1.0f);
        } else {
            doTransfer();
            getOwner().popState(this);
        }
    }


    /// <summary>
    /// Builds the talent dictionaries once, then applies fresh talent objects from them to each
    /// target in three independent passes: self, own group, and race-matched other groups.
    /// </summary>
    private void doTransfer() {    
        UnitGroup ownerUnitGroup = getOwner().getOwner();
    
        NSMutableDictionary[] applyDicts = new NSMutableDictionary[(int)AppliedTalentLimit.eMaxAppliedTalents];
        for (int x = 0; x < (int)AppliedTalentLimit.eMaxAppliedTalents; ++x) {
            // Stops at the first zero ID, so later slots stay null; with t0 = 5 and t1 = 0, only
            // applyDicts[0] is filled.
            if (m_talentIDs[x] == 0) break;
            NSDictionary tempTalentDict = TalentManager.it().getDictionaryForTalentWithID(m_talentIDs[x]);
            // Each filled slot holds a deep mutable copy of the talent's dictionary, reused to
            // create a new talent object for every target below.
            applyDicts[x] = tempTalentDict.copyMutableDeep();
        }
        string displayString = getDisplayName();
        // An empty display name becomes null so the per-unit combat text in the group passes is
        // skipped.
        if (displayString.Length == 0) displayString = null;


        if (m_targetSelf) {

            Unit selectedUnit = getOwner();
            // The caster receives the talents only while alive and placed, and no combat text is
            // shown for it in this pass.
            if (selectedUnit.isAlive() && selectedUnit.isPlaced()) {                
                for (int x = 0; x < (int)AppliedTalentLimit.eMaxAppliedTalents; ++x) {
                    // Null slots are skipped by this check, whereas the group passes below pass
                    // every slot to createObject and test the returned talent instead.
                    if (applyDicts[x] == null) continue;

                    IUnitTalent theTalent = UnitTalentFactory.it().createObject(applyDicts[x]);
                    theTalent.setItemInstance(getItemInstance());
                    theTalent.addToUnitTemporary(selectedUnit, m_triggerStates[x], 1);
                }
            }
        }

        // same group
        UnitGroupAIController groupController = null;
        // groupController stays null unless own-group targeting is on, which also decides whether
        // the other-groups pass can exclude groups.
        if (m_targetOwnGroup) {
            groupController = ownerUnitGroup.getAIController();
            // Walks unit-type lists 0 to 4 of the owner group's AI controller, casting each index
            // to eUnitType.
            for(int y = 0; y < 5; ++y) {
                UnitList unitList = groupController.getUnitList((UnitGroupAIController.eUnitType)y);
                foreach (Unit selectedUnit in unitList) {
                    // Dead or unplaced units get neither talents nor combat text.
                    if ( !selectedUnit.isAlive() || !selectedUnit.isPlaced()) continue;    

                    for (int x = 0; x < (int)AppliedTalentLimit.eMaxAppliedTalents; ++x) {
                        IUnitTalent theTalent = UnitTalentFactory.it().createObject(applyDicts[x]);
                        if (theTalent != null) {
                            theTalent.setItemInstance(getItemInstance());
                            theTalent.addToUnitTemporary(selectedUnit, m_triggerStates[x], 1);
                        }
                    }
                    if (displayString != null) {
                        CombatTextManager.it().triggerCombatTextUp(selectedUnit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, displayString);
                    }
                }
            }
        }


        // other groups
        if (m_targetRaces[0] != 0) {
            Dungeon theDungeon = Dungeon.it();
           
            // The group count is read once into x before looping.
            for (int x = theDungeon.getUnitGroupCount(), i = 0; i < x; ++i) {
                UnitGroup otherUnitGroup = theDungeon.getUnitGroup(i);
                // Groups that are null or have CSID 0 are skipped; the CSID is what the race
                // lookup below uses.
                if ( otherUnitGroup == null || otherUnitGroup.getCSID() == 0) continue;

                // Groups the controller reports containing are left out only when own-group
                // targeting set groupController. Otherwise every group, the owner's included, is
                // tested by race.
                if (groupController == null || !groupController.containsUnitGroup(otherUnitGroup)) {

                    bool containedInGroups = false;
                    // Sets containedInGroups when the group's race equals any configured race
                    // before the first zero. With r0 = 3 and r1 = 0, only race 3 matches.
                    for (int y = 0; y < (int)TargetRaceLimit.eMaxTargetRaces; ++y) {
                        if (m_targetRaces[y] == 0) break;
                        
                        if (GlobalMembersDungeonHelper.getUnitRace(otherUnitGroup.getCSID()) == m_targetRaces[y]) {
                            containedInGroups = true;
                        }
                    }

                    if (containedInGroups == false) continue; // contains group no apply

                    // Unit count is read once into y, and units are indexed from 0 to y - 1.
                    for (int y = otherUnitGroup.getUnitCount() , z = 0;z < y; ++z) {
                        Unit selectedUnit = otherUnitGroup.getUnit(z);
                        if (!selectedUnit.isAlive() || !selectedUnit.isPlaced()) continue;

                        for (int b = 0; b < (int)AppliedTalentLimit.eMaxAppliedTalents; ++b) {
                            IUnitTalent theTalent = UnitTalentFactory.it().createObject(applyDicts[b]);
                            if (theTalent != null) {
                                theTalent.setItemInstance(getItemInstance());
                                theTalent.addToUnitTemporary(selectedUnit, m_triggerStates[b], 1);
                            }
                        }
                        if (displayString != null) {
                            CombatTextManager.it().triggerCombatTextUp(selectedUnit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, displayString);
                        }
                    }
                }        
            }
        }
        // Set after all three passes so the next animation event pops the state rather than
        // transferring again.
        m_completedTransfer = true;
    }


    /// <summary>
    /// These limits size the per-slot arrays and bound every slot loop, so changing one also needs
    /// matching editor entries and import keys.
    /// </summary>
    private enum AppliedTalentLimit : int {
        eMaxAppliedTalents = 2
    };
    private enum TargetRaceLimit : int {
        eMaxTargetRaces = 2
    };

};

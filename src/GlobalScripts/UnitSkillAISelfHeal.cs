/*
 * Implements an AI skill that heals the caster by a dice-rolled amount. onPush plays the animation
 * and shows the skill name, the first animation event rolls m_healAmount and applies it through
 * the unit's get-hit talent, and a later event pops the state. It can be triggered only while the
 * unit's wounds value is below 1.0. The static editor functions describe the heal and animation
 * parameters and map SQL columns p1 and p2 to the keys the constructor reads.
 */
using System;
using Parse;
using System.Collections.Generic;
using ExtensionMethods;
public class UnitSkillAISelfHeal : IUnitSkill {
    /// <summary>
    /// Dice expression evaluated for the owner each time the heal is applied, so the amount can
    /// differ from one use to the next.
    /// </summary>
    private string m_healAmount;
    private string m_animation;
    /// <summary>
    /// Chooses between healing and popping in onAnimationEvent; reset by onPush.
    /// </summary>
    private bool m_completedTransfer;
    public UnitSkillAISelfHeal(NSMutableDictionary dict) : base(dict) {
        m_healAmount        = (string)dict.objectForKey("heal");
        m_completedTransfer = false;
        m_animation     = (string)dict.objectForKey("animation");
        // this is hardcode to attack    
        if (m_animation.Equals("")) m_animation = "attack";

    }
  
    // static class initialisation
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));

    // Editor
    public static NSDictionary getEditorExportDictionary() {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        int index = 0;
        NSMutableDictionary required = new NSMutableDictionary();
        {
            NSMutableDictionary requiredParam = new NSMutableDictionary();
            requiredParam.setObjectforKey("Heal amount", "name");
            requiredParam.setObjectforKey("dice maths on self", "tooltip");
            requiredParam.setObjectforKey(NSNumber.numberWithInt(2), "type");
            requiredParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            requiredParam.setObjectforKey("", "sql");
            required.setObjectforKey(requiredParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
        dict.setObjectforKey(required, "required");

        NSMutableDictionary optional = new NSMutableDictionary();
        {
            NSMutableDictionary optionalParam = new NSMutableDictionary();
            optionalParam.setObjectforKey("Animation", "name");
            optionalParam.setObjectforKey("animation to play, plays atack if 0", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(2), "type");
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

        // Columns start at p1, one above the export's pindex. A missing heal column leaves the
        // heal key unset, while a blank animation becomes an empty string that the constructor
        // replaces with attack.
        int index = 1;

        // p1 , healAmount
        NSObject heal = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
        if ( heal != null) gameDictionary.setObjectforKey(heal, "heal");
        index++;
        // p2, animation triggered by skill
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
        if ( animation == null || (typeof(String).IsInstanceOfType(animation.GetObject()) && animation.GetObject().Equals("") ) ) animation = new NSObject("");
        gameDictionary.setObjectforKey(animation, "animation");
        index++;
        return gameDictionary; // configure to existing data
    }


    // Class Methods
    public static IUnitTalent create(NSMutableDictionary dict) {
        return new UnitSkillAISelfHeal(dict);
    }

    public static string getNameStatic() {
        return "ai_heal_self";
    }

    // IUnitTalent
    public override string getNameIUnitTalent() {
        return UnitSkillAISelfHeal.getNameStatic();
    }

    public override bool respondsToIUnitTalent(string typeName) {
        if (typeName.Equals(UnitSkillAISelfHeal.getNameStatic())) {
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
        // Unlike the other two skills here, which only cache the animation while options are
        // shown, this one requests it at this point, and onPush requests it again.
        getOwner().requestAnimation(m_animation, false, 1.0f);
        base.startDisplayingOptions();
    }
    public override void stopDisplayingOptions() {
        base.stopDisplayingOptions();
    }
    public override void onAnimationEvent(AnimationEvent eventVar) {
        if (m_completedTransfer) {
            getOwner().popState(this);
        } else {
            // The heal is rolled at the animation event rather than in onPush. If the get-hit
            // talent is missing, no healing is applied, but the heal is still marked done so the
            // next event pops.
            int value = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_healAmount, DiceRollMode.eDiceRollResult);
            UnitTalentGetHit getHit = getOwner().getGetHitTalent();

            if (getHit != null) {
                // The second argument is always true here.
                getHit.applyHealing(value, true);
            }
            m_completedTransfer = true;
        }
    }

    public override bool canBeTriggered() {
        // Available only while getUnitWounds returns less than 1.0.
        return getOwner().getGetHitTalent().getUnitWounds() < 1.0f;
    }

    public override void performMechanic() {
        getOwner().pushState(this);
    }
    public override void onPush() {
        base.onPush();
        getOwner().requestAnimation(m_animation, false, 1.0f);
        CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
      
        // Reset after the animation request so the first animation event heals instead of popping.
        m_completedTransfer = false;
    }  
};

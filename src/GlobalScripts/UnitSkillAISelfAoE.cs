/*
 * Implements an AI skill in which the caster hits every adjacent enemy at once. onPush plays the
 * animation, rolls a resist check and damage for each enemy, registers each outcome with
 * CombatManager and keeps the results. On the first animation event the stored results are packed
 * into ProjectileData and sent as an invisible projectile from the caster's projectile node; the
 * next event pops the state. The static editor functions describe damage, miss chance and
 * animation, and map SQL columns p1 to p3 to the keys the constructor reads.
 */
using System;
using Parse;
using System.Collections.Generic;
using ExtensionMethods;
public class UnitSkillAISelfAoE : IUnitSkill {
    private string m_damage;
    private string m_animation;
    private float m_averageDistance;
    private int m_resistChance;
    private bool m_completedTransfer;
    /// <summary>
    /// Up to nine combat results, filled in order from index 0 by onPush. onAnimationEvent reads
    /// them until the first null slot.
    /// </summary>
    private CombatResult[]  m_combatResults = Arrays.InitializeWithDefaultInstances<CombatResult>(9);

    public UnitSkillAISelfAoE(NSMutableDictionary dict) : base(dict) {
        m_damage        = (string)dict.objectForKey("damage");
        // Threshold compared against a D6 roll for each target in onPush.
        m_resistChance  = dict.objectForKey("misschance").intValue();
        m_completedTransfer = false;
        m_animation     = (string)dict.objectForKey("animation");
        // Slots 1 to 8 are cleared, while slot 0 keeps the default instance from the initialiser
        // until onPush overwrites it.
        for (int x = 1; x < 9; ++x) {
            m_combatResults[x] = null;
        }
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
            requiredParam.setObjectforKey("Damage", "name");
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
            optionalParam.setObjectforKey("Miss chance", "name");
            optionalParam.setObjectforKey("This or higher on 1D6", "tooltip");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(0), "type");
            optionalParam.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
            optionalParam.setObjectforKey("", "sql");
            optional.setObjectforKey(optionalParam, NSNumber.numberWithInt(index).stringValue());
            index++;
        }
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


        // p1 to p3 line up with pindex 0 to 2 of the export. Damage and misschance are copied only
        // when present, while a blank animation becomes an empty string that the constructor
        // replaces with attack.
        int index = 1;
        NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
        if ( damage != null) gameDictionary.setObjectforKey(damage, "damage");
        index++;

        NSObject misschance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
        if ( misschance != null) gameDictionary.setObjectforKey(misschance, "misschance");
        index++;

        // p3, animation triggered by skill
        {
            NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",index));
            if ( animation == null || (typeof(String).IsInstanceOfType(animation.GetObject()) && animation.GetObject().Equals("") ) ) animation = new NSObject("");
            gameDictionary.setObjectforKey(animation, "animation");
        }
        index++;

        return gameDictionary; // configure to existing data
    }


    // Class Methods
    public static IUnitTalent create(NSMutableDictionary dict) {
        return new UnitSkillAISelfAoE(dict);
    }

    public static string getNameStatic() {
        return "ai_self_aoe";
    }

    // IUnitTalent
    public override string getNameIUnitTalent() {
        return UnitSkillAISelfAoE.getNameStatic();
    }

    public override bool respondsToIUnitTalent(string typeName) {
        if (typeName.Equals(UnitSkillAISelfAoE.getNameStatic())) {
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
        getOwner().cacheAnimation(m_animation);
        base.startDisplayingOptions();
    }
    public override void stopDisplayingOptions() {
        base.stopDisplayingOptions();
    }
    public override void onAnimationEvent(AnimationEvent eventVar) {
        if (m_completedTransfer) {
            getOwner().popState(this);
        } else {

            // Aims the projectile at the owner of slot 0's target, so it relies on onPush having
            // stored at least one result.
            ProjectileData projateData = new ProjectileData(m_combatResults[0].getTarget().getOwner().getPosition());
            for (int x = 0; x < 9; ++x) {
                // Copies results until the first null and clears each slot, so the next onPush
                // starts from an empty array.
                if (m_combatResults[x] == null) break;
                projateData.addCombatResult( m_combatResults[x]);
                m_combatResults[x] = null;
            }
            UnityEngine.Vector4 firePosition = getOwner().getProjectileNodePosition();
            firePosition.z = 0; // visible float
            // Results are handed to ProjectileManager with the invisible projectile instead of
            // being applied in this class.
            ProjectileManager.it().triggerProjectile("invisible", firePosition, projateData);
            m_completedTransfer = true;
        }
    }

    public override bool canBeTriggered() {
        // Offered only while hasAdjacentEnemies is true; onPush then gathers its targets with
        // getListOfAdjacentEnemies.
        return getOwner().hasAdjacentEnemies();
    }

    public override void performMechanic() {
        getOwner().pushState(this);
    }
    public override void onPush() {
        base.onPush();
        getOwner().requestAnimation(m_animation, false, 1.0f);
        CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
      
        UnitList adjacentEnemies = new UnitList();
        getOwner().getListOfAdjacentEnemies(adjacentEnemies);

        UnityEngine.Vector4 casterUnitPosition = getOwner().getPosition();    
        m_averageDistance = 0;
        int index = 0;
        // One D6 roll per enemy: a roll at or above the miss chance registers a localised resist,
        // and anything lower rolls damage from the dice string. With misschance 5, rolls of 5 or 6
        // resist and 1 to 4 deal damage.
        foreach (Unit targetUnit in adjacentEnemies) {
            m_averageDistance += VectorMathHelpers.Vector4Distance(casterUnitPosition, targetUnit.getPosition());
            int roll = Dungeon.it().rollD6();
            if (roll >= m_resistChance) {
                m_combatResults[index] = CombatManager.it().registerMagicMiss(this, targetUnit.getGetHitTalent(), Localisation.GetLocalisedString("LOC_RESIST"), UIColor.whiteColor);
            } else {
                int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damage, DiceRollMode.eDiceRollResult);
                m_combatResults[index] = CombatManager.it().registerMagicAttack(this, targetUnit.getGetHitTalent(), damage);
            }
            ++index;
          }
        // Sum of distances divided by the number of enemies; distances 1 and 2 give 1.5.
        m_averageDistance /= index;
        // Cleared last so the first animation event fires the projectile instead of popping.
        m_completedTransfer = false;
    }  
};

using UnityEngine;
using ELROREL;
public class UnitTalentGetHit : IUnitTalent
{
	private int m_wounds;
	private int m_damageTakenFromLastHit;
	private bool m_lastHitWasCritical;
	private int m_lastAttackerCSID;

    public UnitTalentGetHit(NSMutableDictionary dict):base(dict)
	{
		m_wounds = dict.objectForKey("wounds").intValue();
		m_damageTakenFromLastHit = 0;
		m_lastHitWasCritical = false;
		m_lastAttackerCSID = 0;
	}
	
	/// <summary>
	/// No editor export or SQL converter is registered for this talent.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, null, null);

    public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentGetHit(dict);
	}

    public static string getNameStatic()
    {
        // unique typename of this behavior and is the name passed into the constructor above.
        return "gethit";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

	public override void prepareForSave()
	{
		base.prepareForSave ();
		
		// We only need to save things that we need if we were evicted from memory and then recreated
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_wounds), "wounds");
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_damageTakenFromLastHit), "damageTakenFromLastHit");
		getDictionary().setObjectforKey(NSNumber.numberWithBool(m_lastHitWasCritical), "lastHitWasCritical");
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_lastAttackerCSID), "lastAttackerCSID");
	}
	
    // Game code specific functions called from Unit and CombatResult
    public void applyCombatResult(CombatResult combat)
    {
		Unit attacker = combat.getSource();
		UnityEngine.Vector4 hitMarkerDif = new Vector4();
		
		if(attacker != null)
		{
			hitMarkerDif = VectorMathHelpers.Vector4Subtract(getOwner().getPosition(), attacker.getPosition());
			
			// If we have an A->B->A attack, counter it by altering the "this" position offset
			if(getOwner() != attacker)
			{
				// Normalised and divided by 1.4, the offset is about 0.71 long, pointing from
				// attacker to owner. A self-hit keeps the raw zero difference.
				hitMarkerDif = VectorMathHelpers.Vector4DivideScalar(VectorMathHelpers.Vector4Normalize(hitMarkerDif), 1.4f);
			}
			
		}

        // A miss returns before any wound or attacker state changes, and before setDirty.
        if (!combat.getHit() && !combat.getCritical())
        {
			// If someone attacked us and we reacted, show MISSED text
			if(combat.getSourcePhysical() != null)
			{
				CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, Localisation.GetLocalisedString("LOC_MISS"));
			}
            return;
        }

		getOwner().setDirty();

		int woundsBeforeAttack = m_wounds;
		// This needs to be preserved and changed over the duration of this function, do not change ^^
        m_lastAttackerCSID = attacker != null ? attacker.getOwner().getCSID() : 0;

		m_damageTakenFromLastHit = combat.getWounds();
		m_lastHitWasCritical = combat.getCritical();

		// special override for spells killing units straight off the bat
		// in case the spell damage is less then the current wounds of the target unit
		// we need to adjust the wounds up to match the damage we take so the unit dies
		if (m_damageTakenFromLastHit > m_wounds)
		{
			// Raising wounds to the damage makes the subtraction below land on exactly 0. Example:
			// 2 wounds and a 5-damage hit give 5 - 5 = 0, while woundsBeforeAttack keeps 2.
			m_wounds = m_damageTakenFromLastHit;
		}
		
		int actualDamageTaken     = m_damageTakenFromLastHit;
		m_wounds                 -= m_damageTakenFromLastHit;
		int woundsAfterHit        = m_wounds;
		
		checkForMinHealthTalent(woundsBeforeAttack, actualDamageTaken);

		// checkForMinHealthTalent only changes its own copy of actualDamageTaken, so the lift it
		// gave m_wounds is taken out here. Example: 5 wounds, a hit for 3 and min health 3.
		// m_wounds goes to 2 and then back up to 3, and damage becomes 3 - (3 - 2) = 2.
		actualDamageTaken -= m_wounds - woundsAfterHit;
		if(attacker != null && getOwner().getPlayerType() == ePlayerType.ePlayerAI)
		{
			getOwner().setTarget(attacker);
		}
	
		if(attacker != null && getOwner() != attacker)
		{
			float f = GlobalMembersDungeonHelper.getFacing(getOwner(), attacker);
			
			getOwner().forceFacing(f);
		}
		
		if(combat.getDodger() != null)
		{
			combat.getDodger().performMechanic();
		}
		
		// Do Blood
		if(GameSettings.it().getFeature(eFeature.eFeatureBlood) && actualDamageTaken != 0)
		{
			if(combat.getCritical() || combat.getTargetKilled())
			{
				Vector4 rand = VectorMathHelpers.Vector4DivideScalar(getOwner().getTransform().GetColumn(0),2.2f);
				Vector4[] tilep = new Vector4[3];
				tilep[0] = VectorMathHelpers.Vector4Add(getOwner().getPosition(), getOwner().getTransform().GetColumn(1));
				tilep[1] = VectorMathHelpers.Vector4Subtract(tilep[0], rand);
				tilep[2] = VectorMathHelpers.Vector4Add(tilep[0], rand);
				// "blood2" is used only when all three tiles ahead of the owner exist and none
				// holds a neutral unit. Otherwise "blood1" is used.
				bool dovoid = true;
				for(int i = 0; i < 3; ++i)
				{
					DungeonTile t = Dungeon.it().getTileFromWorldPosition(tilep[i]);
					if(t == null)
					{
						dovoid = false;
						break;
					}

					Unit occupant = t.getUnit();
					if(occupant != null && occupant.getPlayerType() == ePlayerType.ePlayerNeutral)
					{
						dovoid = false;
						break;
					}
				}
				// For a non-negative rand() this scales x and y by 0.9 to 1.1 and tilts by -0.15
				// to +0.15.
				Matrix4x4 mat = VectorMathHelpers.Matrix4x4Scale(getOwner().getTransform(),0.9f+((Dungeon.it().rand()%201)/1000.0f),0.9f+((Dungeon.it().rand()%201)/1000.0f),1.0f);
				mat = VectorMathHelpers.Matrix4x4RotateZ(mat, -0.15f+((Dungeon.it().rand()%301)/1000.0f));
				if(dovoid)
				{
					EffectManager.it().triggerBlood("blood2", mat, true);
				}
				else
				{
					EffectManager.it().triggerBlood("blood1", mat, true);
				}
			}
		}
		
		bool playgethit = getOwner().isIdle() != false && actualDamageTaken != 0;

        if (m_damageTakenFromLastHit > 0)
        {
			// If we took regular simple damage, go straight to it
			// If dmg is zero (dodge/reflect and stuff) don't subtract any remaining wounds
			if (woundsBeforeAttack != 0 && m_wounds == 0)
			{
				UnitTalentWithValue endure = (UnitTalentWithValue)getOwner().getTalent("endure");
				// Endure saves the unit once: its value goes from 0 to 1 and the wounds from
				// before the hit are restored. A later lethal hit with value 1 goes on to the
				// knockdown.
				if (endure != null && endure.getValue() == 0)
				{
					CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, Localisation.GetLocalisedString("TALENT_ENDURE_NAME"));
					endure.setValue(1);
					m_wounds = woundsBeforeAttack;
				}
				else
				{
					if (getOwner().isStanding())
					{
						// A failed knockdown returns at once, skipping the damage text, the
						// get-hit animation and the final update of m_damageTakenFromLastHit.
						if (!getOwner().knockDown(false))
						{
							return;
						}

						// If the owner is still standing after knockDown, it is sent into the
						// death state instead.
						if (!getOwner().isStanding())
							CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, Localisation.GetLocalisedString("KNOCKED_DOWN"));
						else
						{
							IUnitState deathstate = UnitStateFactory.it().createObject(UnitStateDeath.getNameStatic());
							getOwner().pushState(deathstate);
						}
					}
					playgethit = false;
				}
			}
			// Do fancy combat text on collide
			if(attacker != null)
			{
				// Fancy stuff of combat text
				CombatTextManager.it().triggerCombatText(getOwner().getPosition(), hitMarkerDif, UIColor.redColor, (combat.getCritical()? 1.5f: 1.2f), @"" + (m_damageTakenFromLastHit) + @"");
			}
        }
		else
		{
			// Zero damage with a dodger shows no text here, because the dodger's mechanic already
			// ran above.
			if(combat.getDodger() == null)
			{
				if(combat.getSourcePhysical() != null)
				{
					// Deflect normal is just fancy text, the real reflect occurs elsewhere
					CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, combat.getSourcePhysical().getDeflectText());
				}
				else
				{
					CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, Localisation.GetLocalisedString("LOC_DEFLECT"));
				}
			}
		}
	
		if(playgethit)
		{
			getOwner().requestAnimation("gethit", false, 1);
		}
		
		// Until here the field held the raw combat damage, which the red text above shows. From
		// here it holds the damage left after the min-health adjustment.
		m_damageTakenFromLastHit = actualDamageTaken;
	}
	
	public void applyHealing(int wounds, bool showCombatText = true)
    {
		IUnitTalent talent = getOwner().getTalent("poisoned");
		int stat = 0;
		if(talent != null)
		{
			stat = getOwner().getUnmodifiedProperty(eCharacterProperty.eStrength);
			// On Hardcore, a poisoned unit at 0 wounds or less with Strength 1 or less cannot be
			// healed. The poison stays and nothing changes.
			if(Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore && stat <= 1 && this.m_wounds <= 0)
			{
				CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0, UIColor.redColor, 1, Localisation.GetLocalisedString("LOC_FAILED"));
				return;
			}

			talent.removeFromUnitPermanent();
			if(talent != null)
			{
				talent.Dispose();
			}
		}

		getOwner().removeTemporaryTalentsWithType(UnitTalentDamageOnEvent.getNameStatic());

		int oldwounds = m_wounds;
		m_wounds += wounds;


		int max = getOwner().getProperty(eCharacterProperty.eMaxWounds);
		
		// Healing is capped at eMaxWounds: 3 wounds healed by 4 with a max of 5 ends at 5 and
		// shows 2 healed.
		if(m_wounds > max)
		{
			m_wounds = max;
		}

		int woundHealed = m_wounds - oldwounds;
		string word = (woundHealed == 1) ? Localisation.GetLocalisedString("HEALED_WOUND") : Localisation.GetLocalisedString("HEALED_WOUNDS");
		
		if(showCombatText)
		{
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0.5f, UIColor.greenColor, 1, NSString.stringWithFormat("+%i %", woundHealed, word));
		}
		
		// Healing a poisoned unit from exactly 0 costs one point of unmodified Strength, floored
		// at 1. On Hardcore the party's warrior unit gets the same value.
		if (oldwounds == 0 && talent != null)
		{
			int newStat = stat - 1;
			if (newStat < 1)
				newStat = 1;

			this.getOwner().setProperty(eCharacterProperty.eStrength, newStat);
			if (Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore)
			{
				Unit warriorUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(getOwner().getWarriorTypeID());
				if (warriorUnit != null)
				{
					warriorUnit.setProperty(eCharacterProperty.eStrength, newStat);
				}
			}

			if(getOwner().getTalentWithID(257) == null)
			{
				GlobalMembersDungeonHelper.createAndAddTalentToUnit(this.getOwner(), 257);
			}
		}

		// Only non-AI units that were at 0 are stood back up.
		if (oldwounds == 0 && getOwner().isAlive() && !getOwner().isStanding() && (getOwner().getPlayerType() != ePlayerType.ePlayerAI))
		{
			getOwner().standUp();
		}
		
		UnitTalentIgnoreWounds talIgnoreDeath;
		talIgnoreDeath = (UnitTalentIgnoreWounds)getOwner().getTalent(UnitTalentIgnoreWounds.getNameStatic());
		if(talIgnoreDeath != null)
		{
			talIgnoreDeath.setActive(false);
		}
		
		getOwner().setDirty();
		AchievementManager.it().eventTriggered(eAchievementEvent.eWarriorHealed, this.getOwner());
    }

	public void takeDamage(int wounds, Vector4?source = null, bool react = true)
	{
		Vector4 hitMarkerDif = ELROREL.Camera.getActiveCamera().getViewInverse().GetColumn(1);;
		if(source.HasValue)
		{
			hitMarkerDif = VectorMathHelpers.Vector4Subtract(getOwner().getPosition(), source.Value);
			
			// A source within 0.1 keeps the camera-based offset and does not turn the owner.
			if(VectorMathHelpers.Vector4Length(hitMarkerDif) > 0.1f)
			{
				hitMarkerDif = VectorMathHelpers.Vector4Normalize(hitMarkerDif);
				if(react)
				{
					float f = GlobalMembersDungeonHelper.getFacing(getOwner(), source.Value);
					getOwner().forceFacing(f);
				}
			}
		}
		hitMarkerDif = VectorMathHelpers.Vector4DivideScalar(hitMarkerDif, 2.0f);
		
		
		// The text shows the requested amount. The clamp that follows stops a positive m_wounds
		// from ending below 0.
		if(wounds != 0)
		{
			CombatTextManager.it().triggerCombatText(getOwner().getPosition(), hitMarkerDif, UIColor.redColor, 1.5f, NSString.stringWithFormat("%i", wounds));
			// be sure we don't take more damage than we have
			if (wounds > m_wounds)
			{
				wounds = m_wounds;
			}
		}

        m_lastAttackerCSID = 0;
		m_damageTakenFromLastHit = wounds;
		m_lastHitWasCritical = false;
		m_wounds -= m_damageTakenFromLastHit;
 
        // If we took regular simple damage, do deflect/deathknockdown combat text here
		if (m_wounds <= 0)
        {
			if (getOwner().isStanding())
			{
				if (!getOwner().knockDown(false))
				{
					return;
				}

				if (!getOwner().isStanding())
				{
					CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0, UIColor.redColor, 1, Localisation.GetLocalisedString("KNOCKED_DOWN"));
					// A knocked-down unit returns here without calling setDirty.
					return;
				}
				else
				{
					IUnitState deathState = UnitStateFactory.it().createObject(UnitStateDeath.getNameStatic());
					getOwner().pushState(deathState);
				}
			}
        }
		else if(react && getOwner().isIdle())
		{
			getOwner().requestAnimation("gethit", false, 1);
		}
		getOwner().setDirty();
	}

    public void killUnit(object osourceVector, bool react)
    {
		Vector4 sourceVector = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
		
		// osourceVector must be null or a boxed Vector4, because unboxing any other type throws.
		if( osourceVector != null)
		{
			Vector4 source = (Vector4)osourceVector;
			
			sourceVector = VectorMathHelpers.Vector4Subtract(getOwner().getPosition(), source);
			
			if(VectorMathHelpers.Vector4Length(sourceVector) > 0.1f)
			{
				sourceVector = VectorMathHelpers.Vector4DivideScalar(VectorMathHelpers.Vector4Normalize(sourceVector), 2.0f);
			}
			if(react)
			{
				float f = GlobalMembersDungeonHelper.getFacing(getOwner(), source);
				getOwner().forceFacing(f);
			}
		}
		
		// Do CombatText only if we were intentionally killed (not a placement_corrupted)
		// Check not "in void" as opposed to a full isAlive() because isAlive() changes at the beginning of onDeathSequence
		if(getOwner().isPlaced())
		{
			CombatTextManager.it().triggerCombatText(getOwner().getPosition(), sourceVector, UIColor.redColor, 1.5f, NSString.stringWithFormat("%i", (m_wounds)));
		}

		// Always do this because it affects our On Kill code, look there
		m_lastAttackerCSID = 0;
		// The hit equals all remaining wounds, so m_wounds reaches 0 unless the min-health talent
		// holds it up. In that case the method returns below without the death state.
		m_damageTakenFromLastHit = m_wounds;
		m_lastHitWasCritical = false;

		int woundsBeforeAttack   = m_wounds;
		int actualDamageTaken    = m_damageTakenFromLastHit;
		m_wounds                -= m_damageTakenFromLastHit;

		checkForMinHealthTalent(woundsBeforeAttack, actualDamageTaken);

		if(m_wounds > 0)
        {
            return;
        }

		// currently not idle implies we are dead, thus we must regenerate our history states
		// only if we are confident we are attacking back/were killed from this current state
        if (getOwner().isIdle() && !getOwner().isInVoid())
		{
			getOwner().knockDown(true); // This is forced
			if(getOwner().isPlaced())
			{
				CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 0, UIColor.redColor, 1, Localisation.GetLocalisedString("KNOCKED_DOWN"));
			}
			IUnitState deathstate = UnitStateFactory.it().createObject(UnitStateDeath.getNameStatic());
			getOwner().pushState(deathstate);
		}
    }
	
	// Setters & getters for wounds
	public int getWounds()
	{
		return m_wounds;
	}
	
	public void setWounds(int amount)
	{
		// Clamped into 0..eMaxWounds: -3 becomes 0, and 12 with a max of 10 becomes 10.
		if(amount < 0)
		{
			amount = 0;
		}
		
		m_wounds = amount;
		
		int max = getOwner().getProperty(eCharacterProperty.eMaxWounds);
		
		if(m_wounds > max)
		{
			m_wounds = max;
		}
		
		getOwner().setDirty();
	}
	
	public float getUnitWounds()
	{
		// This is a fraction of max. A max of 0 gives infinity or NaN from the float division
		// rather than an exception.
		return (float)m_wounds/(float)getOwner().getProperty(eCharacterProperty.eMaxWounds);
	}
	
	public bool getlastHitWasCritical()
	{
		return m_lastHitWasCritical;
	}
	
	public int getDamageTakenFromLastHit()
	{
		return m_damageTakenFromLastHit;
	}
	
	public int getLastAttackerCSID()
	{
		return m_lastAttackerCSID;
	}
	
	private void checkForMinHealthTalent(int woundsBeforeAttack, int actualDamageTaken)
	{
		int minHealth                              = 0;
		UnitTalentMinHealth minHealthTalent        = (UnitTalentMinHealth)getOwner().getTalent(UnitTalentMinHealth.getNameStatic());
		if(minHealthTalent != null)
		{
			minHealth = minHealthTalent.getMinHealth();
		}
	
		// Applies when the hit took the unit from at or above minHealth to at or below it. With no
		// talent minHealth is 0, so wounds are floored there: 4 wounds hit for 6 ends at 0, not
		// -2.
		if(woundsBeforeAttack >= minHealth && m_wounds <= minHealth)
		{
			// This changes only the local copy. Callers see the result through m_wounds.
			actualDamageTaken -= minHealth - m_wounds;
			m_wounds           = minHealth;
			
			// We can always kill the entire party, but only on purpose (aka with UnitTalentTriggerEventOnDamage)
			if(minHealthTalent != null)
			{
				EventManager.it().requestEventChain(minHealthTalent.getEventID());
			}
		}

	}
}

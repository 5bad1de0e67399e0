/*
 * Gives a unit a limited number of attack rerolls per turn and shows the talent as a status effect
 * on the unit. performMechanic arms the talent: it spends one charge and marks the talent active.
 * onUse later consumes the armed state, removes the status effect and runs the base mechanic.
 * While options are displayed, a highlight effect sits on the owner, and tapping the owner queues
 * a CAUnitAction for this talent. When the dungeon enters the enemy turn, an unused armed state is
 * cleared and the charges refill to the per-turn count.
 */
using System;
using UnityEngine;
public class UnitTalentRerollAttack : IUnitTalent
	{
		public UnitTalentRerollAttack (NSMutableDictionary dict) : base(dict)
		{
			m_unitHighlightEffectInstance = null;
			m_effectName = (string)(dict.objectForKey ("effect"));
			// Charges come from an integer read of chargesperturn. The status type starts neutral
			// when this is 0, so a talent with no charges is not shown as positive.
			m_chargesPerTurn = (dict.objectForKey ("chargesperturn")).intValue ();
			m_remainingCharges = m_chargesPerTurn;
			// The melee and ranged flags are read as booleans from values that the SQL converter
			// stores as floats and defaults to 1.
			m_rerollMelee = (dict.objectForKey ("melee")).boolValue ();
			m_rerollRanged = (dict.objectForKey ("ranged")).boolValue ();
			m_active = false;
			setStatusEffectType ((m_remainingCharges == 0 ? eStatusEffectType.eStatusEffectNeutral : eStatusEffectType.eStatusEffectPositive));
		}

		
		private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar (getNameStatic (), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

		/// <summary>
		/// Lists one required field, the highlight effect name at pindex 0, and three optional
		/// numeric fields at pindex 1 to 3: charges per turn, reroll melee and reroll ranged. The
		/// index keeps counting across the required and optional groups.
		/// </summary>
		public static NSDictionary getEditorExportDictionary()
		{
			NSMutableDictionary dict = new NSMutableDictionary();
			
			dict.setObjectforKey (getNameStatic(), "name");
			int index = 0;
			//required
			{
				NSMutableDictionary required = new NSMutableDictionary();
				
				{
					NSMutableDictionary dictEffect = new NSMutableDictionary();
					dictEffect.setObjectforKey ("Select Effect", "name");
					dictEffect.setObjectforKey ("Effect to show when highlighting the unit", "tooltip");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeString), "type");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(index), "pindex");
					dictEffect.setObjectforKey ("", "sql");
					required.setObjectforKey (dictEffect, NSNumber.numberWithInt(index).stringValue());
					index++;
				}
				
				dict.setObjectforKey (required, "required");
			}
			
			//optional
			{
                NSMutableDictionary optional = new NSMutableDictionary();
				
				{
					NSMutableDictionary dictEffect = new NSMutableDictionary();
					dictEffect.setObjectforKey ("Charges per turn", "name");
					dictEffect.setObjectforKey ("0 or 1", "tooltip");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeFloat), "type");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(index), "pindex");
					dictEffect.setObjectforKey ("", "sql");
					optional.setObjectforKey (dictEffect, NSNumber.numberWithInt(index).stringValue());
					index++;
				}

				{
					NSMutableDictionary dictEffect = new NSMutableDictionary();
					dictEffect.setObjectforKey ("Reroll melee", "name");
					dictEffect.setObjectforKey ("0 or 1", "tooltip");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeFloat), "type");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(index), "pindex");
					dictEffect.setObjectforKey ("", "sql");
					optional.setObjectforKey (dictEffect, NSNumber.numberWithInt(index).stringValue());
					index++;
				}

				{
					NSMutableDictionary dictEffect = new NSMutableDictionary();
					dictEffect.setObjectforKey ("Reroll ranged", "name");
					dictEffect.setObjectforKey ("0 or 1", "tooltip");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeFloat), "type");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(index), "pindex");
					dictEffect.setObjectforKey ("", "sql");
					optional.setObjectforKey (dictEffect, NSNumber.numberWithInt(index).stringValue());
					index++;
				}

				dict.setObjectforKey (optional, "optional");
			}
			return dict;
		}
		
		/// <summary>
		/// Maps p1 to effect, then p2, p3 and p4 to chargesperturn, melee and ranged.
		/// </summary>
		public static NSMutableDictionary convertSQLDictionaryToGameDictionary (string typeIdentifier, NSMutableDictionary sql)
		{
			NSMutableDictionary dict = new NSMutableDictionary ();
			object idSql = sql.objectForKey ("id");
			if (idSql != null)
			{
				dict.setObjectforKey (idSql, "id");
			}
			object typeSql = sql.objectForKey (typeIdentifier);
			if (typeSql != null)
			{
				dict.setObjectforKey (typeSql, "type");
			}
			int pindex = 1;
			//required
			{
				{
					NSObject effect = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
                     
					if(effect != null)
					{
						dict.setObjectforKey (effect, "effect");
					}
                    pindex++;
				}
			}
			//optional
            {
                {
                    NSObject chargesPerTurn = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
					// An empty string in the charges column becomes one charge per turn. A missing
					// column leaves the key out, unlike the two flags below.
					if(chargesPerTurn != null && typeof(string).IsInstanceOfType(chargesPerTurn.GetObject()))
					{
						string chargesPerTurnString = (string)chargesPerTurn.GetObject();
						if(chargesPerTurnString.Equals(string.Empty))
						{
							chargesPerTurn = NSNumber.numberWithFloat(1.0f);
						}
					}
                    if(chargesPerTurn != null)
                    {
						dict.setObjectforKey (chargesPerTurn, "chargesperturn");
                    }
                    pindex++;
                }

				{
					NSObject rerollMelee = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
					// A missing or empty flag column becomes 1.0, so rerolls apply to that attack
					// kind unless a value is given.
					if(rerollMelee == null || (typeof(string).IsInstanceOfType(rerollMelee.GetObject()) && rerollMelee.GetObject().Equals(string.Empty)))
					{
						rerollMelee = NSNumber.numberWithFloat(1.0f);
					}
					dict.setObjectforKey (rerollMelee, "melee");
					pindex++;
				}

				{
					NSObject rerollRanged = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
					if(rerollRanged == null || (typeof(string).IsInstanceOfType(rerollRanged.GetObject()) && rerollRanged.GetObject().Equals(string.Empty)))
					{
						rerollRanged = NSNumber.numberWithFloat(1.0f);
					}
					dict.setObjectforKey (rerollRanged, "ranged");
					pindex++;
				}
			}
			return dict;
		}

		
		public static IUnitTalent create (NSMutableDictionary dict)
		{
			return new UnitTalentRerollAttack (dict);
		}



		public static string getNameStatic ()
		{
			return "reroll_attack";
		}

		public override string getNameIUnitTalent ()
		{
			return getNameStatic ();
		}

		public override bool respondsToIUnitTalent (string typeName)
		{
			return (typeName.Equals (getNameStatic ()) || IUnitTalentRespondsToIUnitTalent (typeName));
		}

		public override void Dispose ()
		{
			base.Dispose ();
		}

		/// <summary>
		/// Consumes the armed state: the unit loses its status effect and the base mechanic runs.
		/// The charge itself was already taken in performMechanic.
		/// </summary>
		public void onUse()
		{
			m_active = false;
			getOwner().removeStatusEffect(this);

			base.performMechanic();
		}

		public override bool rollForMechanic()
		{
			return true;
		}

		/// <summary>
		/// Worked case with one charge per turn: remaining goes from 1 to 0, the status type turns
		/// neutral, and canBeTriggered returns false until the enemy turn refills the charge.
		/// </summary>
		public override void performMechanic()
		{
			getOwner().addStatusEffect(this);
			m_active = true;
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
			m_remainingCharges--;
			setStatusEffectType((m_remainingCharges == 0 ? eStatusEffectType.eStatusEffectNeutral : eStatusEffectType.eStatusEffectPositive));
		}

		public override bool canBeTriggered()
		{
			// Blocks re-arming while a reroll is already active and once the charges run out.
			return (!m_active && m_remainingCharges > 0 && base.canBeTriggered());
		}

		public bool getRerollsMelee()
		{
			return m_rerollMelee;
		}

		public bool getRerollsRanged()
		{
			return m_rerollRanged;
		}


		/// <summary>
		/// The status effect is shown as soon as the talent joins a unit, before any charge is
		/// used.
		/// </summary>
		public override void addToUnit(Unit owner)
		{
			base.addToUnit (owner);
			owner.addStatusEffect (this);
		}

		/// <summary>
		/// The status effect is removed while getOwner still returns the unit, before the base
		/// class detaches the talent.
		/// </summary>
		public override void removeFromUnit()
		{
			getOwner ().removeStatusEffect (this);
			base.removeFromUnit ();
		}

		public override void startDisplayingOptions()
		{
			Vector4 bottomLeft = getOwner().getPosition();
			Matrix4x4 transformWorld = MathsUtils.Matrix4x4MakeTranslation(bottomLeft.x, bottomLeft.y, bottomLeft.z);
			// The stored instance is what onTap checks first, so taps are handled only after an
			// effect instance has been stored here.
			m_unitHighlightEffectInstance = EffectManager.it().triggerEffect(m_effectName, transformWorld);
			base.startDisplayingOptions ();
		}
		
		public override void stopDisplayingOptions()
		{
			EffectManager.it().stopEffect(ref m_unitHighlightEffectInstance);
			base.stopDisplayingOptions ();
		}
		
		public override bool onTap(Vector4 worldPos)
		{
			if(m_unitHighlightEffectInstance == null)
			{
				return false;
			}
			Unit unit = Dungeon.it().getUnitFromWorldPosition(worldPos);
			// This is a reference comparison: a tap on any unit other than the owner, or on no
			// unit, is ignored.
			if((object)unit != (object)getOwner())
			{
				return false;
			}
			CAUnitAction unitAction = new CAUnitAction(this, worldPos);
			Choreographer.it().queueChoreographedAction(unitAction);
			return true;
		}
		/// <summary>
		/// Only entry into the enemy turn matters here. An armed but unused reroll is dropped and
		/// the charges are set back to the per-turn count, so unused charges do not add up across
		/// turns.
		/// </summary>
		public override void onDungeonStateChangedTo(string stateName)
		{
			if(stateName != DungeonStateEnemyTurn.getNameStatic())
			{
				return;
			}

			if(m_active)
			{
				getOwner().removeStatusEffect(this);
				m_active = false;
			}

			m_remainingCharges = m_chargesPerTurn;
			setStatusEffectType(eStatusEffectType.eStatusEffectPositive);

		}

		private EffectInstance m_unitHighlightEffectInstance;
		private string m_effectName;
		private int m_chargesPerTurn;
		private int m_remainingCharges;
		private bool m_rerollMelee;
		private bool m_rerollRanged;
		private bool m_active;
	}

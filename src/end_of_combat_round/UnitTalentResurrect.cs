/*
 * Implements a resurrection talent. A unit with enough power, an empty tile next to it and at
 * least one dead member in its group can bring a chosen dead unit back onto the board with a fixed
 * amount of healing. Settings arrive as a dictionary that convertSQLDictionaryToGameDictionary
 * builds from columns p1 to p3, in the layout getEditorExportDictionary describes to the editor.
 * startDisplayingOptions clears the target and opens the resurrection overlay. performMechanic
 * runs performResurrection, which does nothing until setTarget has supplied a unit. A resurrection
 * spends the talent's mana cost and notifies Witch Hunters who can see the caster through their
 * faith store.
 */
using System;
public class UnitTalentResurrect : IUnitTalent
	{
		public UnitTalentResurrect (NSMutableDictionary dict) : base(dict)
		{
			m_casterAnimation = (string)(dict.objectForKey ("casteranim"));
			m_targetAnimation = (string)(dict.objectForKey ("targetanim"));
			m_target = null;
			m_health = (dict.objectForKey ("health")).intValue ();
			// Empty animation names are stored as null, and performResurrection plays "idle" on
			// the target when its animation is null.
			if (m_casterAnimation.Length == 0)
			{
				m_casterAnimation = null;
			}
			if (m_targetAnimation.Length == 0)
			{
				m_targetAnimation = null;
			}
		}

		
		/// <summary>
		/// Registers this talent's factory, editor layout and SQL converter under the name
		/// "resurrect" when the static field is initialised.
		/// </summary>
		private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar (getNameStatic (), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

		/// <summary>
		/// Describes three required fields in order: caster animation, target animation and health,
		/// at pindex 0, 1 and 2. All three are entered as strings, and the optional group stays
		/// empty.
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
					dictEffect.setObjectforKey ("Caster anim", "name");
					dictEffect.setObjectforKey ("", "tooltip");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeString), "type");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(index), "pindex");
					dictEffect.setObjectforKey ("", "sql");
					required.setObjectforKey (dictEffect, NSNumber.numberWithInt(index).stringValue());
					index++;
				}

				{
					NSMutableDictionary dictEffect = new NSMutableDictionary();
					dictEffect.setObjectforKey ("Target anim", "name");
					dictEffect.setObjectforKey ("", "tooltip");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeString), "type");
					dictEffect.setObjectforKey (NSNumber.numberWithInt(index), "pindex");
					dictEffect.setObjectforKey ("", "sql");
					required.setObjectforKey (dictEffect, NSNumber.numberWithInt(index).stringValue());
					index++;
				}
				
				{
					NSMutableDictionary dictEffect = new NSMutableDictionary();
					dictEffect.setObjectforKey ("Health", "name");
					dictEffect.setObjectforKey ("Dice maths on target", "tooltip");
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
				
				dict.setObjectforKey (optional, "optional");
			}
			
			return dict;
		}
		
		/// <summary>
		/// Copies id and type, then reads p1, p2 and p3 into casteranim, targetanim and health,
		/// following the editor order but counting from 1. A missing column leaves its key out
		/// instead of writing a default.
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
					NSObject intimidateCasterAnimSQL = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
					if(intimidateCasterAnimSQL != null)
					{
						dict.setObjectforKey (intimidateCasterAnimSQL, "casteranim");
					}
					pindex++;
				}
				
				{
					NSObject targetAnimSQL = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
					if(targetAnimSQL != null)
					{
						dict.setObjectforKey (targetAnimSQL, "targetanim");
					}
					pindex++;
				}

				{
					NSObject healthSQL = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
					if(healthSQL != null)
					{
						dict.setObjectforKey (healthSQL, "health");
					}
					pindex++;
				}
			}

			return dict;
		}
		
		public static IUnitTalent create (NSMutableDictionary dict)
		{
			return new UnitTalentResurrect (dict);
		}
		
		public static string getNameStatic ()
		{
			return "resurrect";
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

		public override void startDisplayingOptions()
		{
			// Clears any target left from an earlier display so that an old choice is not
			// resurrected.
			m_target = null;
			// The cast assumes the overlay component registered under this type is an
			// OverlayResurrection.
			OverlayResurrection overlay = (OverlayResurrection)OverlayManager.it().getComponent(OverlayComponentType.eOverlayResurrection);
			overlay.showWithTalent(this);
			base.startDisplayingOptions ();
		}

		public override bool canBeTriggered()
		{
			if(!base.canBeTriggered())
			{
				return false;
			}
			// Power is checked against the same mana cost that performResurrection later spends.
			if(!GlobalMembersDungeonHelper.unitHasPower(this.getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(this.getOwner(), this.getID())))
			{
				return false;
			}
			UnitGroup group = this.getOwner().getOwner();
			// Both conditions serve performResurrection: there must be a dead unit to bring back
			// and a free tile to place it on.
			return group.getDeadUnitCount() != 0 && getOwner().hasAdjacentEmptyTile();
		}

		/// <summary>
		/// The mechanic never fails on a roll; canBeTriggered and the presence of a target decide
		/// whether anything happens.
		/// </summary>
		public override bool rollForMechanic()
		{
			return true;
		}

		public override void performMechanic()
		{
			performResurrection();
		}

		public Unit getTarget()
		{
			return m_target;
		}

		public void setTarget(Unit target)
		{
			m_target = target;
		}

		public void performResurrection()
		{
			// Without a target the whole resurrection is skipped, including the power cost.
			if(m_target == null)
			{
				return;
			}
			// The tile is chosen at random among the owner's free neighbours, and canBeTriggered
			// required at least one to exist.
			DungeonTile tile = getOwner().getRandomAdjacentEmptyTile();
			StandST stand = (StandST)m_target.getStand();
			stand.placeOnBoard(tile);
			UnitCombatReport report = CombatManager.it().getCombatReportForUnit(m_target);
			report.onResurrected();
			UnitTalentGetHit getHitTalent = m_target.getGetHitTalent();
			// Healing uses the fixed m_health read at construction; for example, health 3 restores
			// 3 and reports 3 to the combat manager.
			getHitTalent.applyHealing(m_health, false);
			CombatManager.it().reportHealing(getOwner(), m_target, m_health);
			// Clears the removed-after-death flag and then recreates the health bar for the
			// returned unit.
			m_target.removedAfterDeath = false;
			m_target.createHealthbar();
			if(m_targetAnimation != null)
			{
				m_target.requestAnimation(m_targetAnimation, false, 1.0f);
			}
			else
			{
				m_target.requestAnimation("idle", false, 1.0f);
			}
			//get the owning unit's powerStore, take away the cost of this talent
			if(getOwner().getPowerStore() != null)
			{
				getOwner().getPowerStore().spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), this.getID()));
			}
			
			//for each Witch Hunter in the group that can see the caster,
			//notify them that a resurrection was witnessed
			UnitGroup group = getOwner().getOwner();
			int numUnits = group.getUnitCount();
			for(int i = 0; i < numUnits; i++)
			{
				Unit otherUnit = group.getUnit(i);
				if(otherUnit.getWarriorTypeID() != WQWarriorType.eWQWarriorWitchHunter)
				{
					continue;
				}
				UnitList visibleUnits = new UnitList();
				otherUnit.getListOfVisibleUnits(visibleUnits);
				// Only Witch Hunters whose visible units include the caster are notified, and the
				// visible list is rebuilt for each of them.
				if(!visibleUnits.Contains(getOwner()))
				{
					continue;
				}
				UnitTalentPowerStore store = otherUnit.getPowerStore();
				// The store's type is checked by talent name before the cast, so Witch Hunters
				// with another kind of power store are passed over.
				if(store.getNameIUnitTalent() == UnitTalentFaithStore.getNameStatic())
				{
					UnitTalentFaithStore faithStore = (UnitTalentFaithStore)store;
					faithStore.onResurrectWitnessed();
				}
			}
		}

		private string m_casterAnimation;
		private string m_targetAnimation;
		private Unit m_target;
		private int m_health;
	}

/// <summary>
/// Extends the ranged attack so that one shot can also hit units clustered beside the main target.
/// On the animation event that launches the main projectile, it takes the units the target lists as
/// adjacent friends. It keeps those that are visible from the owner's tile and lie within a cone
/// around the owner-to-target direction. For each one it registers a separate attack through
/// CombatManager and fires a projectile. Its options are not displayed automatically, and its
/// editor fields move the projectile name into the required set and drop the natural-6 damage.
/// </summary>
public class UnitSkillAttackRangedMulti : UnitSkillAttackRanged
{
	public UnitSkillAttackRangedMulti (NSMutableDictionary dict) : base(dict)
	{
		// Options for this skill are not shown automatically. startDisplayingOptions still applies
		// the inherited check on ranged attacks remaining.
		setDisplayAutomatically(false);
	}
	
	// *** REQUIRED for auto-factory add object on UnitTalent ***
	/// Responsible for text entry on Editor Export
	/// 'required' map<stringIndex, [pname: "Range", tool:"ranges 0-5", type:integer, pindex:0]>
	/// 'optional' map<string, [pname: "Variable 1", tool:"tooltip1", type:float]>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	/// <summary>
	/// Five required fields with pindex 0 to 4 and an empty optional map. These line up with SQL
	/// columns p1 to p5 in convertSQLDictionaryToGameDictionary.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary ret = new NSMutableDictionary();
		ret.setObjectforKey(getNameStatic(), "name");
		int index = 0;
		NSMutableDictionary required = new NSMutableDictionary();
		{
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Animation", "name");
				temp.setObjectforKey("eg 'shoot_bow'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Base damage", "name");
				temp.setObjectforKey("dice maths", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Target effect", "name");
				temp.setObjectforKey("eg 'target'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Selected target effect", "name");
				temp.setObjectforKey("eg 'targetbright'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Projectile name", "name");
				temp.setObjectforKey("", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			
			ret.setObjectforKey(required, "required");
		}
		{
			NSMutableDictionary optional = new NSMutableDictionary();

			ret.setObjectforKey(optional, "optional");
		}
		return ret;
	}
	
	/**
	 * Responsible for converting an SQL dictionary into a GameDictionary
	 * 
	 * eg, SQL uses p1.. pN for their generic properties, whereas game uses names for the SPECIFIC properties
	 */ 
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary ret = new NSMutableDictionary ();
		{
			NSObject temp = sql.objectForKey("id");
			if(temp != null)
				ret.setObjectforKey(temp, "id");
		}
		{
			NSObject temp = sql.objectForKey(typeIdentifier);
			if(temp != null)
				ret.setObjectforKey(temp, "type");
		}
		int index = 1;
		{
			
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "animation");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "damage");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "targeteffect");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "selectedtargeteffect");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "projectile");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)NSNumber.numberWithFloat(0.0f);
			}
			ret.setObjectforKey(temp, "strength");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)NSNumber.numberWithFloat(0.0f);
			}
			ret.setObjectforKey(temp, "ignorearmour");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)NSNumber.numberWithFloat(0.0f);
			}
			ret.setObjectforKey(temp, "extrakills");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if((temp == null) ||
			   (temp.GetObject() is string && temp.GetObject().Equals("")))
			{
				temp = (NSObject)NSNumber.numberWithFloat(1.0f);
			}
			ret.setObjectforKey(temp, "damagedicemultiplier");
			index++;
		}

		return ret;
	}
	
	public new static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackRangedMulti (dict);
	}
	
	public new static string getNameStatic()
	{
		return "attack_ranged_multi";
	}
	
	// *** END ***



	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
			return true;
		return base.respondsToIUnitTalent(typeName);
	}

	public override void Dispose (){
		base.Dispose ();
	}

	/// <summary>
	/// Adds nothing, so the inherited check still hides options once ranged attacks run out.
	/// </summary>
	public override void startDisplayingOptions()
	{
		base.startDisplayingOptions();
	}

	/// <summary>
	/// With a combat result pending, the extra attacks are launched before base.onAnimationEvent
	/// fires the main projectile. This order matters because the base call clears the target that
	/// both the direction and the neighbour list come from.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if(m_combatResult != null)
		{
			UnitList units = new UnitList ();
			// Candidates come from the target's getListOfAdjacentFriends.
			getTarget().getListOfAdjacentFriends(units);
			
			// Column 3 of each transform is its position, so dot2 is the unit direction from the
			// owner to the main target.
			UnityEngine.Matrix4x4 dot1 = getOwner().getTransform();
			UnityEngine.Vector4 dot2 = VectorMathHelpers.Vector4Subtract(getTarget().getTransform().GetColumn(3), dot1.GetColumn(3));
			dot2 = VectorMathHelpers.Vector4Normalize(dot2);
			
			// If the owner's stand has no tile, no extra targets are hit and only the main
			// projectile fires.
			DungeonTile tile = ((StandST)getOwner().getStand()).getTile();
			if(tile != null)
			{
				UnitList visible = new UnitList ();
				GlobalMembersLosHelper.getVisibleUnits(tile, visible);
				
				foreach(Unit unit in units)
				{
					if(!visible.Contains(unit))			
						continue;
					
					// Each neighbour gets the same normalised direction, measured from the owner's
					// position.
					UnityEngine.Vector4 pos1 = VectorMathHelpers.Vector4Subtract(unit.getTransform().GetColumn(3), dot1.GetColumn(3));
					pos1 = VectorMathHelpers.Vector4Normalize(pos1);
					
					// Keeps neighbours whose direction from the owner lies within about 63 degrees
					// of the target direction (cosine 0.45). A neighbour off to the side at a
					// wider angle is skipped.
					if(VectorMathHelpers.Vector4DotProduct(dot2, pos1) < 0.45f)
						continue;
					
					UnitTalentGetHit getHit = unit.getGetHitTalent();
					
					if(getHit == null)
						continue;
					
					// Each extra hit gets its own CombatResult from CombatManager. When none is
					// returned, the neighbour is skipped and no projectile is fired at it.
					CombatResult norm = CombatManager.it().registerAttack(this, getHit);
					
					if(norm == null)
						continue;
					
					// The extra projectile uses the main skill's projectile name and launch point,
					// aimed at the neighbour's position.
					ProjectileData pd = new ProjectileData (unit.getPosition(), norm);
					UnityEngine.Vector4 pos = getOwner().getProjectileNodePosition();
					pos.z = 0.0f;
					ProjectileManager.it().triggerProjectile(getProjectileName(), pos, pd);
				}
			}
		}
		else
		{
			// Without a pending result, the mechanic is reported before base.onAnimationEvent pops
			// the state.
			onMechanicPerformed();
		}
		base.onAnimationEvent(eventVar);
	}	

	public override void applyCombatResult(CombatResult combat)
	{
		//
		// Check for poison! This must be before the actual wound is applied! Modifiers... yeah....
		//
		this.applyPoison(combat);
		
		// Quiver
		{
			UnitTalentQuiver quiverTalent = (UnitTalentQuiver)getOwner().getTalent( UnitTalentQuiver.getNameStatic() );
			
			if (quiverTalent != null)
			{
				quiverTalent.applyQuiverEffect(combat);
			}
		}
		
		base.applyCombatResult(combat);
	}
}

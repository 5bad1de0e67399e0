/*
 * Finds three tiles at fixed offsets around the owner's room once the intro state ends. It keeps
 * an effect on each tile while a unit with player type below 2 stands there. At the end of the
 * player's turn, tiles that are no longer held lose their effect and play a disappear effect.
 * checkForVictory refreshes the effects, sets the victory flag once all three are lit and then
 * clears them. The victory and fight-over flags are stored in the dictionary for saves; tiles and
 * effects are rebuilt at runtime.
 */
using System;

// Objective room: shows an effect on each of three target tiles while a player unit stands on it; all three held means victory.


public class UnitTalentQ09ObjectiveRoom : IUnitTalent
{
	public UnitTalentQ09ObjectiveRoom(NSMutableDictionary dict) : base(dict)
	{
		m_playerIsVictorious = dict.objectForKey("victory").boolValue();
		m_fightIsComplete = dict.objectForKey("fightover").boolValue();
		
		// A null slot means the tile has not been found; a null slot 0 is the code's test for
		// whether the tile list has been built.
		for(uint i = 0; i < (uint)EConstants.eTileCount; ++i)
		{
			m_targetTiles[i] = null;
			m_effects[i] = null;
		}
	}

	#region Editor hooks
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(
		getNameStatic(), 
		new IUnitTalentCreationFunction(create), 
		new EditorExportFunction(getEditorExportDictionary),
		new EditorImportFunction(convertSQLDictionaryToGameDictionary)
		);

	
	/// <summary>
	/// Indexed by tile slot: slot i uses s_effectNames[i] while held and s_disappearEffectNames[i]
	/// when released.
	/// </summary>
	public static string[] s_effectNames = new string[(int)EConstants.eTileCount] { "q09_jade", "q09_light", "q09_red" };
	public static string[] s_disappearEffectNames = new string[(int)EConstants.eTileCount] { "q09_jade_out", "q09_light_out", "q09_red_out" };

	/// <summary>
	/// This talent exposes no editor parameters.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary exportDict = new NSMutableDictionary();
		exportDict.setObjectforKey(getNameStatic(), "name");
		
		NSMutableDictionary requiredDictionary = new NSMutableDictionary();
		exportDict.setObjectforKey(requiredDictionary, "required");
		
		return exportDict;
	}
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary gameDict = new NSMutableDictionary();
		object id = sql.objectForKey("id");
		if(id != null)
		{
			gameDict.setObjectforKey(id, "id");
		}
		
		object typeVal = sql.objectForKey(typeIdentifier);
		if(typeVal != null)
		{
			gameDict.setObjectforKey(typeVal, "type");
		}
		
		return gameDict;
	}
	#endregion
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitTalentQ09ObjectiveRoom(dict);
	}

	public static string getNameStatic()
	{
		return "q09_objective_room";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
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
		base.prepareForSave();
		getDictionary().setObjectforKey(m_playerIsVictorious, "victory");
		getDictionary().setObjectforKey(m_fightIsComplete, "fightover");
	}

	
	public override void onDungeonStateChangedFrom(string stateName)
	{
		base.onDungeonStateChangedFrom(stateName);
		
		// Setup runs only when leaving the intro, once the room transform is known.
		if(stateName != DungeonStateIntro.getNameStatic())
		{
			return;
		}

		if(m_targetTiles[0] == null) // need to generate the tile list after we know the transform
		{
			triggerTileEffects();
		}
	}
	
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		
		// Also skipped if the tile list was never built.
		if(stateName != DungeonStatePlayerTurnEnd.getNameStatic() || m_targetTiles[0] == null)
		{
			return;
		}
		
		UnityEngine.Matrix4x4 worldTrans = UnityEngine.Matrix4x4.identity;
		for(uint i = 0; i < (uint)EConstants.eTileCount; ++i)
		{
			if(m_targetTiles[i] == null)
			{
				continue;
			}
			Unit unitOnTile = m_targetTiles[i].getUnit();
			// Empty tiles and tiles held by non-player types lose their effect; the disappear
			// effect plays only if an effect was running.
			if(unitOnTile == null || (int)(unitOnTile.getPlayerType()) >= c_firstNonPlayerColour)
			{
				if(m_effects[i] != null)
				{				
					EffectManager.it().stopEffect(ref m_effects[i]);
					// Column 3 of the identity matrix is the translation, so the effect is placed
					// at the tile.
					worldTrans.SetColumn(3, m_targetTiles[i].getPosition());
					EffectManager.it().triggerEffect(s_disappearEffectNames[i], worldTrans);
				}
			}
		}
	}
	
	/// <summary>
	/// Refreshes the effects first so that units which just moved are counted. An effect is started
	/// only on a found tile, so when all three are lit, all three tiles exist for the tile access
	/// below.
	/// </summary>
	public void checkForVictory()
	{
		triggerTileEffects();
		uint effectCount = 0;
		for(uint i = 0; i < (uint)EConstants.eTileCount; ++i)
		{
			if(m_effects[i] != null)
			{
				++effectCount;
			}
		}
		
		if(effectCount == (uint)EConstants.eTileCount)
		{
			m_playerIsVictorious = true;
			UnityEngine.Matrix4x4 worldTrans = UnityEngine.Matrix4x4.identity;
			for(uint i = 0; i < (uint)EConstants.eTileCount; ++i)
			{
				EffectManager.it().stopEffect(ref m_effects[i]);
				worldTrans.SetColumn(3, m_targetTiles[i].getPosition());
				EffectManager.it().triggerEffect(s_disappearEffectNames[i], worldTrans);
			}
		}
	}
	
	public void setFightComplete()
	{
		m_fightIsComplete = true;
	}
	
	public bool playerIsVictorious()
	{
		return m_playerIsVictorious;
	}
	
	public bool getFightComplete()
	{
		return m_fightIsComplete;
	}
	
	/// <summary>
	/// The offsets are room-local and pass through the room transform. A tile that is not found
	/// leaves its slot null, and a missing room leaves every slot null.
	/// </summary>
	private void generateTargetTileList()
	{
		DungeonRoom ownerRoom = getOwner().getRoom();
		
		if(ownerRoom == null)
		{
			return;
		}
		
		// The Vector4 values convert implicitly to Vector3 in this array.
		UnityEngine.Vector3[] tilePos = new UnityEngine.Vector3[(int)EConstants.eTileCount]
		{                              
			new UnityEngine.Vector4(1.5f, -0.5f, 0),
			new UnityEngine.Vector4(0.5f, 1.5f, 0),
			new UnityEngine.Vector4(-1.5f, 0.5f, 0)
		};
		
		for(uint i = 0; i < (uint)EConstants.eTileCount; ++i)
		{
			UnityEngine.Vector4 worldPos = (UnityEngine.Vector4)VectorMathHelpers.Matrix4x4MultiplyVector3WithTranslation (ownerRoom.getTransform(), tilePos[i]);
			DungeonTile dstTile = ownerRoom.getTileFromWorldPosition(worldPos);
			if(dstTile != null)
			{
				m_targetTiles[i] = dstTile;
			}
		}
	}
	
	// trigger the effects on all tiles held by a player unit
	private void triggerTileEffects() 
	{
		if(m_targetTiles[0] == null) // need to generate the tile list after we know the transform
		{
			generateTargetTileList();
		}
		UnityEngine.Matrix4x4 worldTrans = UnityEngine.Matrix4x4.identity;
		for(uint i = 0; i < (uint)EConstants.eTileCount; ++i)
		{
			if(m_targetTiles[i] == null)
			{
				continue;
			}
			Unit unitOnTile = m_targetTiles[i].getUnit();
			worldTrans.SetColumn(3, m_targetTiles[i].getPosition());
			// Starts an effect only on a tile held by a player type below c_firstNonPlayerColour
			// that has no effect yet; running effects are left as they are.
			if(unitOnTile != null && (int)(unitOnTile.getPlayerType()) < c_firstNonPlayerColour && m_effects[i] == null)
			{
				m_effects[i] = EffectManager.it().triggerEffect(s_effectNames[i],  worldTrans );
			}
		}
	}

	enum EConstants
	{
		eTileCount = 3
	};

	/// <summary>
	/// Player types at or above this value count as not held by the player.
	/// </summary>
	private const int c_firstNonPlayerColour = 2;
	
	private bool m_playerIsVictorious;
	private bool m_fightIsComplete;
	private DungeonTile[] m_targetTiles = new DungeonTile[(int)EConstants.eTileCount];
	private EffectInstance[] m_effects = new EffectInstance[(int)EConstants.eTileCount];
}

/*
 * A unit state that places a non-AI unit on a random empty tile of the dungeon's room 0. It does
 * this on the first update with a nonzero time step. The placement also restores the unit's wounds
 * to their maximum, creates its health bar, gives it a random facing and full movement steps, and
 * then pops the state. All of the work runs inside update, so the state stays on the stack until a
 * real time step arrives, and an AI-owned unit is never placed by this code.
 */
using System;

public class UnitStatePlacementST : IUnitState
{
	public UnitStatePlacementST( NSMutableDictionary dict ) : base( dict ){}
	private static IUnitStateRegistrar s_registrar = new IUnitStateRegistrar( getNameStatic(), new IUnitStateCreationFunction( create ) );

	public static IUnitState create( NSMutableDictionary dict )
	{
		return new UnitStatePlacementST( dict );
	}
	
	public static string getNameStatic()
	{
		return "placement_st";
	}
	

	public override string getNameIUnitState()
	{
		return UnitStatePlacementST.getNameStatic();
	}

	public override bool respondsToIUnitState( string typeName )
	{
		return typeName.Equals( UnitStatePlacementST.getNameStatic() ) || base.respondsToIUnitState( typeName );
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override void update( float timeStep )
	{
		// A zero time step means no real frame has passed, so placement waits for the next update.
		if( 0 == timeStep )
			return;
		
		if( ePlayerType.ePlayerAI == getOwner().getPlayerType() )
			return;
		
		placeInRoom( Dungeon.it().getRoom(0), false );
	}

	public override bool destroyOnPop()
	 { 
		return true; 
	}
	
	private void placeInRoom( DungeonRoom targetRoom, bool canBeAdjacentToOtherRooms )
	{
		Dungeon.it().setJustLoaded(false);
		
		DungeonTile tile = null;
		bool invalid = true;
		// Keeps drawing random empty tiles until one passes the neighbour test. When
		// canBeAdjacentToOtherRooms is true, the first tile drawn is always accepted.
		while( invalid )
		{
			tile = targetRoom.getRandomEmptyTile();
			invalid = false;
			
			// Loop until we find an empty tile whose adjacent tiles are either empty or in the target room
			if( false == canBeAdjacentToOtherRooms )
			{
				for( int iii = 0; iii < 4; ++iii )
				{
					// The loop casts indices 0 to 3 to eDirection, so it checks four neighbours. A
					// missing neighbour at the dungeon edge does not reject the tile.
					DungeonTile neighbour = tile.getNeighbour( (eDirection)iii );
					if( null != neighbour && neighbour.getRoom() != targetRoom )
					{
						invalid = true;
						break;
					}
				}
			}
		}
		{
			StandST stand = (StandST)getOwner().getStand();
			stand.placeOnBoard( tile );
		}
		
		getOwner().getGetHitTalent().setWounds( (int)getOwner().getProperty( eCharacterProperty.eMaxWounds ) );
		getOwner().createHealthbar();

		// The roll is treated as degrees and converted to radians. For example, a roll of 90 gives
		// 90 / 180 * PI = PI/2.
		float angle = Dungeon.it().rollDice( 1, 360 ) / 180.0f * (float)Math.PI;
		getOwner().forceFacing( angle );

		getOwner().setStepsRemaining( (int)getOwner().getProperty( eCharacterProperty.eMovement ) );
		// The state pops itself as the last step, after the unit is fully set up.
		getOwner().popState(this);
	}
}

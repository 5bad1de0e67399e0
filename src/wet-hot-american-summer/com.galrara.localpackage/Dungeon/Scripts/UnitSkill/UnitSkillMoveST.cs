/*
 * Movement skill for a unit on the dungeon board: it finds reachable tiles, builds a path, shows
 * per-tile effects, animates the unit along a spline and rolls to get free of being pinned by
 * adjacent enemies. Two recursive fills share m_possibleDestinations: calculateOptions stores step
 * counts outward from the owner's tile, while generateEnemyPathTowardsTarget stores distances back
 * from a target. The path builders then read those counts. Both path builders put the destination
 * at index 0 and the first step at the last index, and onPush, update and the facing code rely on
 * that order. onPush turns the path into spline control points and moves the stand at once; update
 * then walks the spline each frame until it pops this state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitSkillMoveST : IUnitSkillMove
{
    /// <summary>
    /// Distance along the Catmull-Rom spline. onPush resets it to zero and update advances it by
    /// movement speed times time step.
    /// </summary>
    protected float m_splineProgress;
    /// <summary>
    /// Cached d6 result for the unpin check. Zero or below means no roll is held, so rollForPinning
    /// rolls again. checkForPinning sets it to 6 when no enemy is adjacent, which also makes
    /// canBeTriggered return false.
    /// </summary>
    protected int m_unpinRoll;
    /// <summary>
    /// Set by setActiveMovementOverride and cleared in update when a move reaches the end of its
    /// spline.
    /// </summary>
    protected bool m_activeMovementOverride;
    /// <summary>
    /// Pairs of tile and step count, searched in a linear way. What the count means depends on the
    /// fill that built it: steps from the owner for player options, or distance from the target for
    /// enemy paths.
    /// </summary>
    protected LinkedList<KeyValuePair<DungeonTile, int>> m_possibleDestinations = new LinkedList<KeyValuePair<DungeonTile, int>>();
    /// <summary>
    /// Destination tile at index 0 and the tile next to the owner at the last index. The owner's
    /// own tile is not included, so Count equals the number of steps.
    /// </summary>
    protected DungeonTileList m_pathToDestination = new DungeonTileList();
    /// <summary>
    /// One display effect per highlighted tile. The path code switches an entry between "move" and
    /// "path" to mark the tiles on the current route.
    /// </summary>
    protected Dictionary<DungeonTile, EffectInstance> m_effects = new Dictionary<DungeonTile, EffectInstance>();
    protected Spline m_spline = new Spline();
    protected AnimationHandle m_animation = new AnimationHandle();

    /// <summary>
    /// Starts with no spline progress, no held unpin roll and no override, and turns on automatic
    /// display of options.
    /// </summary>
    public UnitSkillMoveST(NSMutableDictionary dict) : base(dict)
    {
        m_splineProgress = 0.0f;
        m_unpinRoll = 0;
        m_activeMovementOverride = false;
        setDisplayAutomatically(true);
    }

    /// <summary>
    /// Bundles the skill name with its factory, editor export and SQL conversion callbacks in one
    /// static registrar object, created when the class's statics are initialised.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Export entry for the editor: the skill name plus empty "required" and "optional"
    /// dictionaries, because this skill reads no settings.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey(getNameStatic(), "name");
        NSMutableDictionary required = new NSMutableDictionary();
        dictionary.setObjectforKey(required, "required");
        NSMutableDictionary optional = new NSMutableDictionary();
        dictionary.setObjectforKey(optional, "optional");
        return dictionary;
    }

    /// <summary>
    /// Copies the "id" column and the column named by typeIdentifier (stored under "type") from the
    /// SQL row. Missing columns are skipped, not stored as null.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        object rowID = sql.objectForKey("id");
        if (rowID != null)
        {
            dictionary.setObjectforKey(rowID, "id");
        }
        object type = sql.objectForKey(typeIdentifier);
        if (type != null)
        {
            dictionary.setObjectforKey(type, "type");
        }
        return dictionary;
    }

    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillMoveST(dict);
    }

    public static string getNameStatic()
    {
        return "move_st";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Answers true for "move_st" itself and lets the base class decide any other name.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (!typeName.Equals(getNameStatic()))
            return base.respondsToIUnitTalent(typeName);
        return true;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Looks at all 8 neighbours of the stand tile. The first live enemy found either decides the
    /// result through a roll (performRoll) or just marks the owner pinned and returns false.
    /// </summary>
    public override bool checkForPinning(bool performRoll)
    {
        ePlayerType player = getOwner().getPlayerType();

        StandST standST = (StandST)getOwner().getStand();

        DungeonTile standTile = standST.getTile();
        if (standTile == null)
            return false;

        for (int i = 0; i < 8; i++)
        {
            DungeonTile neighbour = standTile.getNeighbour((eDirection)i);
            if (neighbour == null)
                continue;

            Unit unit = neighbour.getUnit();

            // Allies, dead units and empty tiles do not pin; only a living unit whose player is an
            // enemy of the owner's player does.
            if (unit != null && unit.isAlive() && GlobalMembersBoardColourAsset.areEnemies(unit.getPlayerType(), player))
            {
                if (performRoll)
                    return rollForPinning();
                else
                {
                    setPinned(true);
                    return false;
                }
            }
        }

        // With no enemy adjacent, the unit is unpinned. Setting the held roll to 6 keeps
        // canBeTriggered false until onDungeonStateChangedFrom resets it to zero.
        m_unpinRoll = 6;
        setPinned(false);

        return false;
    }

    /// <summary>
    /// Chooses a reachable tile for moving toward targetTile and builds the path with
    /// generatePathToTarget. It expects m_possibleDestinations to already hold steps from the
    /// owner, as calculateOptions leaves them. For player types from ePlayerAI upward, and unless
    /// firstattack is 1, it then cuts the path short at the first tile that touches an enemy.
    /// </summary>
    public override void generatePathTowardsTarget(DungeonTile targetTile)
    {
        DungeonTile bestDest = null;

        Vector4 unitPosition = getOwner().getPosition();

        float distToBestDest = float.MaxValue;

        LinkedListNode<KeyValuePair<DungeonTile, int>> targetTile_iterator = getPossibleDestinationListIterator(targetTile);
        // The target itself is not reachable, often because a unit stands on it. The code
        // therefore tries its reachable neighbours and takes the one nearest the owner's current
        // position.
        if (targetTile_iterator == null)
        {
            for (int i = 0; i < 8; i++)
            {
                DungeonTile checkTile = targetTile.getNeighbour((eDirection)i);
                if (checkTile == null)
                    continue;
                LinkedListNode<KeyValuePair<DungeonTile, int>> checkTile_iterator = getPossibleDestinationListIterator(checkTile);
                if (checkTile_iterator == null)
                    continue;

                float distance = VectorMathHelpers.Vector4Distance(unitPosition, checkTile.getPosition());
                if (distance < distToBestDest)
                {
                    distToBestDest = distance;
                    bestDest = checkTile;
                }
            }
        }
        else
        {
            bestDest = targetTile_iterator.Value.Key;
        }
        StandST standST = (StandST)getOwner().getStand();

        if (bestDest != null)
        {
            generatePathToTarget(bestDest);
        }
        else
        {
            // Fallback when no neighbour of the target is reachable: take the reachable tile
            // nearest the target. It only counts if it is closer than the owner already is, so the
            // unit never moves farther away. If none is closer, the path is left empty.
            DungeonTile closestDest = null;

            float dist = VectorMathHelpers.Vector4Length(VectorMathHelpers.Vector4Subtract(getOwner().getPosition(), targetTile.getPosition()));

            foreach (KeyValuePair<DungeonTile, int> it in m_possibleDestinations)
            {
                DungeonTile checkTile = it.Key;

                float checkDist = VectorMathHelpers.Vector4Length(VectorMathHelpers.Vector4Subtract(checkTile.getPosition(), targetTile.getPosition()));
                if (checkDist < dist)
                {
                    dist = checkDist;
                    closestDest = checkTile;
                }
            }

            m_pathToDestination.clear();

            if (closestDest == null)
                return;

            generatePathToTarget(closestDest);
        }

        UnitTalentWithValue firstattack = (UnitTalentWithValue)getOwner().getTalent("firstattack");
        if (firstattack != null && firstattack.getValue() == 1.0f)
            return;

        ePlayerType whichPlayer = getOwner().getPlayerType();
        if (whichPlayer < ePlayerType.ePlayerAI)
            return;

        // Walks the path from the first step (last index) toward the destination, stopping at the
        // first tile that has a living enemy among its 8 neighbours. If none is found, pathIndex
        // ends at -1 and nothing is removed.
        int pathIndex;
        for (pathIndex = m_pathToDestination.Count - 1; pathIndex >= 0; pathIndex--)
        {
            DungeonTile pathTile = m_pathToDestination[pathIndex];
            int i;
            for (i = 0; i < 8; i++)
            {
                DungeonTile checkTile = pathTile.getNeighbour((eDirection)i);
                if (checkTile == null)
                    continue;
                Unit checkUnit = checkTile.getUnit();
                if (checkUnit == null)
                    continue;
                if (!GlobalMembersBoardColourAsset.areEnemies(whichPlayer, checkUnit.getPlayerType()))
                    continue;
                if (!checkUnit.isAlive())
                    continue;

                break;
            }
            if (i != 8)
                break;
        }
        if (pathIndex >= 0)
        {
            // Removes the tiles beyond the stopping tile. Example: a path of 5 tiles where index 2
            // touches an enemy becomes the 3 tiles that were at indices 2, 3 and 4, so the unit
            // halts beside the enemy.
            m_pathToDestination.RemoveRange(0, pathIndex);
        }

        if (!m_pathToDestination.empty())
        {
            // Last() is the first step. The facing comes from the index of the neighbour direction
            // that leads from the stand tile to it.
            DungeonTile finalTile = m_pathToDestination.Last();
            DungeonTile standTile = standST.getTile();
            int i;
            for (i = 0; i < 8; i++)
            {
                if (standTile.getNeighbour((eDirection)i) == finalTile)
                    break;
            }

            m_initialFacing = GlobalMembersDungeonHelper.getFacingFromDirection((eDirection)i);
        }
    }

    /// <summary>
    /// Builds an AI path toward targetTile, or for a ranged unit toward any tile that can see it.
    /// The code fills m_possibleDestinations with distances flowing back from the target to the
    /// owner, then walks down those distances one step at a time. The result replaces any previous
    /// path, and a pinned unit gets an empty path.
    /// </summary>
    public override void generateEnemyPathTowardsTarget(DungeonTile targetTile, bool isRanged)
    {
        stopDisplayingOptions();

        m_pathToDestination.clear();

        if (isPinned())
            return;

        LinkedListNode<KeyValuePair<DungeonTile, int>> startTile_iterator = null;

        StandST standST = (StandST)getOwner().getStand();
        DungeonTile startTile = standST.getTile();

        // Stage 0 treats friendly units as blockers. Stage 1 repeats the fill and lets friends be
        // passed through, in case the first fill never reached the owner's tile. The loop ends
        // early as soon as the owner's tile has a distance.
        for (int searchStage = 0; searchStage < 2; searchStage++)
        {
            m_possibleDestinations.Clear();
            startTile_iterator = null;

            if (isRanged)
            {
                DungeonTileList visibleTiles = new DungeonTileList();
                GlobalMembersLosHelper.getVisibleTiles(targetTile, visibleTiles);
                foreach (DungeonTile it in visibleTiles)
                {
                    // For a ranged unit, every tile seen from the target is seeded with distance
                    // 0, so the descent heads for the nearest firing spot, not the target itself.
                    expandDestinationsToTargetTile(it, startTile, 0, (searchStage == 0) ? false : true);
                }
            }
            else
            {
                expandDestinationsToTargetTile(targetTile, startTile, 0, (searchStage == 0) ? false : true);
            }

            startTile_iterator = getPossibleDestinationListIterator(startTile);
            if (startTile_iterator != null)
            {
                break;
            }
        }

        if (startTile_iterator == null)
            return;

        UnitTalentWithValue firstattackTalent = (UnitTalentWithValue)getOwner().getTalent("firstattack");
        bool isGreedy = false;
        if (firstattackTalent != null && firstattackTalent.getValue() == 1.0f)
        {
            isGreedy = true;
        }

        DungeonTile previousTile = startTile;
        // The owner's distance from the target, capped by the steps it has left. Example: distance
        // 5 with 3 steps left gives three moves, onto tiles of distance 4, 3 and 2.
        int distanceFromTarget = startTile_iterator.Value.Value;
        int moveDistance = distanceFromTarget;
        if (moveDistance > getStepsRemaining())
            moveDistance = getStepsRemaining();
        for (int distance_outer = 1; distance_outer <= moveDistance; distance_outer++)
        {
            Vector4 previousTilePosition = previousTile.getPosition();

            DungeonTileList destinations = new DungeonTileList();
            getDestinationsWithDistance(distanceFromTarget - distance_outer, destinations);

            DungeonTile movementSelection = null;
            float finalDistance = float.MaxValue;
            foreach (DungeonTile checkTile in destinations)
            {
                if (checkTile.getUnit() != null)
                    continue;

                // Only free tiles one move from the previous tile count. A distance of 1.8 or more
                // is too far. Between 1.1 and 1.8 the move counts as diagonal and must pass
                // isDiagonalMoveValid.
                float checkDistance = VectorMathHelpers.Vector4Distance(checkTile.getPosition(), previousTilePosition);

                if (checkDistance >= 1.8f)
                    continue;

                if (checkDistance > 1.1f)
                {
                    if (!GlobalMembersDungeonHelper.isDiagonalMoveValid(previousTile, checkTile))
                        continue;
                }

                if (checkDistance > finalDistance)
                    continue;

                // The nearest candidate wins. On an exact tie, pseudoFlipCoin, seeded by the start
                // tile's position, decides whether the later tile replaces the earlier one.
                if (checkDistance < finalDistance || GlobalMembersDungeonHelper.pseudoFlipCoin(startTile.getPosition()))
                {
                    finalDistance = checkDistance;
                    movementSelection = checkTile;
                }
            }

            if (movementSelection != null)
            {
                previousTile = movementSelection;
                // Pushing to the front keeps the same order as generatePathToTarget: the
                // destination at index 0 and the first step last.
                m_pathToDestination.push_front(movementSelection);
                // Unless firstattack is 1, the walk stops at the first tile beside an enemy
                // (melee) or with an enemy in view (ranged), even if steps remain.
                if (!isGreedy)
                {
                    if (!isRanged && movementSelection.hasAdjacentEnemiesForPlayer(getOwner().getPlayerType()))
                        break;
                    else if (isRanged && movementSelection.hasVisibleEnemiesForPlayer(getOwner().getPlayerType()))
                        break;
                }
            }
            else
                break;
        }

        if (!m_pathToDestination.empty())
        {
            // The unit turns to face the first step before it moves, using its world position
            // instead of a neighbour direction.
            m_initialFacing = GlobalMembersDungeonHelper.getFacing(getOwner(), m_pathToDestination.Last().getPosition());
        }
    }

    public override bool hasPath()
    {
        return !m_pathToDestination.empty();
    }

    public DungeonTileList getPath()
    {
        return m_pathToDestination;
    }

    public void setActiveMovementOverride()
    {
        m_activeMovementOverride = true;
    }

    /// <summary>
    /// Recomputes the reachable tiles for the player and drops the current path and any shown
    /// effects. It only fills anything while the unit is not pinned and the dungeon is idle or
    /// idling.
    /// </summary>
    public override void calculateOptions()
    {
        stopDisplayingOptions();
        m_pathToDestination.clear();
        m_possibleDestinations.Clear();

        if (isPinned() || (!Dungeon.it().isIdle() && !Dungeon.it().isIdling()))
            return;

        StandST standST = (StandST)getOwner().getStand();

        DungeonTile currentTile = standST.getTile();
        if (currentTile != null)
        {
            // Starts the fill at step 0 with the owner's remaining steps as the budget. The
            // owner's own tile is stored as a destination with 0 steps.
            expandDestinationsFromTile(currentTile, 0, getStepsRemaining());
        }
    }

    /// <summary>
    /// Triggers a "move" effect at every reachable tile except the one the owner stands on. The
    /// effects are keyed by tile so the path code can later switch them. calculateOptions first
    /// stops any effects already shown, so redrawing does not pile them up.
    /// </summary>
    public override void startDisplayingOptions()
    {
        calculateOptions();

        StandST standST = (StandST)getOwner().getStand();

        DungeonTile currentTile = standST.getTile();

        Matrix4x4 transform = Matrix4x4.identity;

        foreach (KeyValuePair<DungeonTile, int> it in m_possibleDestinations)
        {
            DungeonTile tile = it.Key;
            if (tile == currentTile)
                continue;

            transform.SetColumn(3, tile.getPosition());

            EffectInstance effect = EffectManager.it().triggerEffect("move", transform);
            if (effect != null)
            {
                m_effects[tile] = effect;
            }
        }

        base.startDisplayingOptions();
    }

    /// <summary>
    /// Stops and forgets every tile effect before the base class hides its own display.
    /// </summary>
    public override void stopDisplayingOptions()
    {
        foreach (KeyValuePair<DungeonTile, EffectInstance> it in m_effects)
        {
            EffectInstance effect = it.Value;
            EffectManager.it().stopEffect(ref effect);
        }

        m_effects.Clear();

        base.stopDisplayingOptions();
    }

    public override bool isReady()
    {
        return true;
    }

    /// <summary>
    /// Entering the player turn wipes stale destinations and path for any player type other than
    /// ePlayerAI, so the first tap of the turn recomputes them.
    /// </summary>
    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);

        if (getOwner().getPlayerType() == ePlayerType.ePlayerAI)
            return;

        if (stateName != DungeonStatePlayerTurn.getNameStatic())
            return;

        m_possibleDestinations.Clear();
        m_pathToDestination.clear();
    }

    /// <summary>
    /// On leaving the power phase in combat, a standing local unit with some movement clears its
    /// held roll and queues a talent roll. Clearing the roll makes canBeTriggered true again and
    /// forces a fresh d6.
    /// </summary>
    public override void onDungeonStateChangedFrom(string stateName)
    {
        base.onDungeonStateChangedFrom(stateName);

        if (stateName != DungeonStatePowerPhase.getNameStatic())
            return;

        if (!CombatManager.it().getInCombat())
            return;

        if (getOwner().getPlayerType() != ePlayerType.ePlayerLocal)
            return;

        if (!getOwner().isStanding())
            return;

        if (getOwner().getProperty(eCharacterProperty.eMovement) == 0)
            return;

        m_unpinRoll = 0;
        CATalentRoll action = new CATalentRoll(this);
        Choreographer.it().queueChoreographedAction(action);
    }

    /// <summary>
    /// Runs while this skill is the owner's active state. It first waits for the owner to face
    /// m_initialFacing, then requests the looping "move" animation. After that, progress only
    /// advances while that animation is the current one. Once progress passes the end of the
    /// spline, the move is finished.
    /// </summary>
    public override void update(float timeStep)
    {
        base.update(timeStep);

        // A zero step, such as while paused, changes nothing, so the move neither starts nor
        // advances.
        if (timeStep == 0.0)
            return;

        if (m_animation == null || !m_animation.isValid())
        {
            if (getOwner().isFacing(m_initialFacing))
            {
                m_animation = getOwner().requestAnimation("move", true, 1.0f);
            }
            return;
        }

        if (getOwner().getCurrentAnimation() != m_animation)
            return;

        if (getOwner().getPlayerType() == ePlayerType.ePlayerAI)
        {
            if (getOwner().getTarget() != null)
            {
                // AI moves keep the camera framing the mover and its target, or the mover alone
                // when it has no target.
                ELROREL.Camera.getActiveCamera().frameDropgameLocations((Vector2)getOwner().getPosition(), (Vector2)getOwner().getTarget().getPosition(), 0.0f, 3.0f);
            }
            else
            {
                ELROREL.Camera.getActiveCamera().frameDropgameLocations((Vector2)getOwner().getPosition(), (Vector2)getOwner().getPosition(), 1.0f, 3.0f);
            }
        }

        m_splineProgress += getOwner().getMovementSpeed() * timeStep;
        if (m_splineProgress >= m_spline.getMaxTCatmullrom())
        {
            // End of the move. Room reveals and tile events fire only for player types below
            // ePlayerAI; rooms are revealed only outside combat. The position snaps to the stand
            // tile that onPush already moved. Steps remaining drop by the path length, and
            // popState ends the move.
            DungeonRoom adjacentRoom = getOwner().getAdjacentRoom();
            if (adjacentRoom != null && !adjacentRoom.getRevealed() && !CombatManager.it().getInCombat() && getOwner().getPlayerType() < ePlayerType.ePlayerAI)
            {
                Dungeon.it().revealRoom(adjacentRoom);
            }

            StandST standST = (StandST)getOwner().getStand();

            getOwner().setPosition(standST.getTile().getPosition());
            if (standST.getTile().getEventID() != 0 && getOwner().getPlayerType() < ePlayerType.ePlayerAI)
            {
                standST.getTile().triggerEvent();
            }

            m_activeMovementOverride = false;

            getOwner().requestAnimation("idle", true, 1.0f);

            getOwner().setStepsRemaining(getOwner().getStepsRemaining() - m_pathToDestination.size());

            getOwner().popState(this);

            return;
        }

        Vector4 previousPosition = getOwner().getPosition();
        Vector4 newPosition = new Vector4(0, 0, 0, 1.0f);
        Vector2 tempVec;
        m_spline.getCatmullrom(m_splineProgress, out tempVec);
        newPosition.x = tempVec.x;
        newPosition.y = tempVec.y;

        // The orientation is rebuilt only when the unit has moved more than a tiny amount.
        // Normalising a near-zero vector would give an unstable facing, so such frames change only
        // the translation column.
        if (VectorMathHelpers.Vector4Distance(previousPosition, newPosition) > 0.001f)
        {
            // The forward column points from the new position back to the previous one, flattened
            // to the ground plane. The right column is its cross product with the up axis.
            Vector4 forward = VectorMathHelpers.Vector4Subtract(previousPosition, newPosition);
            forward.z = 0.0f;
            forward = VectorMathHelpers.Vector4Normalize(forward);

            Vector4 up = new Vector4(0.0f, 0.0f, 1.0f, 0.0f);
            Vector4 right = VectorMathHelpers.Vector4CrossProduct(forward, up);

            Matrix4x4 transform = VectorMathHelpers.Matrix4x4MakeWithColumns(right, forward, up, newPosition);

            getOwner().setTransform(transform);
        }
        else
        {
            Matrix4x4 transform = getOwner().getTransform();
            transform.SetColumn(3, newPosition);
            getOwner().setTransform(transform);
        }
    }

    /// <summary>
    /// The prompt under the cursor: none for tiles that are empty, owned by the owner or
    /// unreachable; "face" for a reachable tile that is not yet the planned destination; "move"
    /// once it is the destination. This matches the two-tap flow in onTap.
    /// </summary>
    public override string getActionForTile(Vector4 worldPos)
    {
        DungeonTile tile = Dungeon.it().getTileFromWorldPosition(worldPos);
        if (tile == null || tile.getUnit() == getOwner())
            return null;

        if (getPossibleDestinationListIterator(tile) == null)
            return null;

        if (m_pathToDestination.empty() || m_pathToDestination[0] != tile)
            return "LOC_ACTION_FACE";

        return "LOC_ACTION_MOVE";
    }

    /// <summary>
    /// The first tap on a reachable tile plans a path and turns the unit toward it. A second tap on
    /// the same tile, which is then path index 0, requests the actual move. Taps on invalid tiles
    /// clear the path, unless this skill is already running as the top state.
    /// </summary>
    public override bool onTap(Vector4 worldPos)
    {
        DungeonTile tile = Dungeon.it().getTileFromWorldPosition(worldPos);
        if (tile == null || tile.getUnit() == getOwner())
        {
            if (!getOwner().isTopState(this))
                clearPath();
            return false;
        }

        // AI-driven taps skip the reachability check, because generateEnemyPathTowardsTarget
        // computes its own destinations.
        if (getOwner().getPlayerType() != ePlayerType.ePlayerAI)
        {
            LinkedListNode<KeyValuePair<DungeonTile, int>> tile_iterator = getPossibleDestinationListIterator(tile);
            if (tile_iterator == null)
            {
                if (!getOwner().isTopState(this))
                    clearPath();
                return false;
            }
        }

        if (m_pathToDestination.empty() || m_pathToDestination[0] != tile)
        {
            getOwner().cacheAnimation("move");
            if (getOwner().getPlayerType() == ePlayerType.ePlayerAI)
            {
                generateEnemyPathTowardsTarget(tile, false);
            }
            else
            {
                generatePathToTarget(tile);
                if (!getOwner().isFacing(m_initialFacing) && !getOwner().isTargetFacing(m_initialFacing))
                {
                    CAUnitFacing facingAction = new CAUnitFacing(getOwner(), m_initialFacing);
                    Choreographer.it().requestChoreographedAction(facingAction);
                }
            }
        }
        else
        {
            CAUnitAction moveAction = new CAUnitAction(this, worldPos, m_initialFacing);
            Choreographer.it().requestChoreographedAction(moveAction);
        }

        return true;
    }

    /// <summary>
    /// Starts a move. It builds spline control points from the path, cuts the path at the first
    /// tile with an event (for player types below ePlayerAI) and moves the stand onto the
    /// destination right away. update then animates toward it. An empty path pops the state at
    /// once.
    /// </summary>
    public override void onPush()
    {
        base.onPush();
        m_animation = null;

        getOwner().setTargetFacing(m_initialFacing);

        m_possibleDestinations.Clear();

        // Both positions start at the owner, so the first half-step offset is zero. The leading
        // control point therefore equals the start, which gives Catmull-Rom a point before the
        // first segment.
        Vector2 previousPosition = getOwner().getPosition();

        m_spline.reset();

        Vector2 currentPosition = getOwner().getPosition();

        Vector2 cameraPositionAvg = VectorMathHelpers.Vector2Subtract(currentPosition, previousPosition);
        cameraPositionAvg = VectorMathHelpers.Vector2DivideScalar(cameraPositionAvg, 2.0f);

        m_spline.addControlPoint(VectorMathHelpers.Vector2Subtract(previousPosition, cameraPositionAvg));

        // Iterates from the first step toward the destination. Each tile adds the previous
        // position and the midpoint to the new tile. Example: start S and steps A, B give points
        // S, S, mid(S,A), A, mid(A,B), then B and a point half a step past B after the loop.
        for (int i = m_pathToDestination.Count - 1; i >= 0; --i)
        {
            DungeonTile targetTile = m_pathToDestination[i];
            bool revert = true;
            // An event tile becomes the new destination. Every tile beyond it (lower indices) is
            // removed, so it ends at index 0, and the loop breaks after adding its points.
            if (targetTile.getEventID() != 0 && getOwner().getPlayerType() < ePlayerType.ePlayerAI)
            {
                i--;
                for (; i >= 0; i--)
                {
                    m_pathToDestination.RemoveAt(i);
                }
                revert = false;
            }

            m_spline.addControlPoint(currentPosition);
            previousPosition = currentPosition;
            currentPosition = targetTile.getPosition();

            cameraPositionAvg = VectorMathHelpers.Vector2Subtract(currentPosition, previousPosition);
            cameraPositionAvg = VectorMathHelpers.Vector2DivideScalar(cameraPositionAvg, 2.0f);
            m_spline.addControlPoint((Vector2)VectorMathHelpers.Vector2Add(previousPosition, cameraPositionAvg));

            if (!revert)
            {
                break;
            }
        }

        if (m_pathToDestination.size() == 0)
        {
            getOwner().setIsIdling(true);
            getOwner().popState(this);
            return;
        }

        m_spline.addControlPoint(currentPosition);
        // Trailing control point half a step past the destination in the last direction, so the
        // spline ends at the final tile.
        m_spline.addControlPoint((Vector2)VectorMathHelpers.Vector2Add(currentPosition, cameraPositionAvg));

        m_splineProgress = 0.0f;

        Vector4 unitPosition = getOwner().getPosition();

        // True when the owner is friendly to the local player and the destination's room already
        // holds a unit of the owner's player type. This check runs before the stand moves.
        bool didActOutOfSight = GlobalMembersBoardColourAsset.areFriends(getOwner().getPlayerType(), ePlayerType.ePlayerLocal) && m_pathToDestination.front().getRoom().getFirstUnitForPlayerType(getOwner().getPlayerType()) != null;

        StandST standST = (StandST)getOwner().getStand();
        DungeonTile previousTile = standST.getTile();
        standST.removeFromBoard();
        // The board occupancy changes now, before the animation plays. Other systems therefore see
        // the unit on its destination during the move.
        standST.placeOnBoard(m_pathToDestination[0]);

        if (getOwner().getPlayerType() != ePlayerType.ePlayerAI)
        {
            if (standST.getTile().getEventID() == 0)
            {
                DungeonRoom adjacentRoom = getOwner().getAdjacentRoom();
                if (adjacentRoom == null || adjacentRoom.getRevealed() || CombatManager.it().getInCombat())
                {
                    getOwner().setIsIdling(true);
                }
            }

            // When the owner's former room has no unit of its player type left after the stand
            // moved, and the destination room had none either, a journal page is unlocked and
            // announced.
            if (!didActOutOfSight && previousTile.getRoom().getFirstUnitForPlayerType(getOwner().getPlayerType()) == null)
            {
                Journal.it().unlockWithPageID(4, true, false, false);
                Journal.it().showUnlockNotification();
            }
        }

        // Restores the position saved before the stand moved, so the visible unit starts from its
        // old spot while the spline plays.
        getOwner().setPosition(unitPosition);
    }

    /// <summary>
    /// Allowed only with no held unpin roll and while the owner is standing.
    /// </summary>
    public override bool canBeTriggered()
    {
        return m_unpinRoll <= 0 && getOwner().isStanding();
    }

    public override bool rollForMechanic()
    {
        return checkForPinning(true);
    }

    /// <summary>
    /// Flips the pinned flag. A true result from rollForMechanic means the roll went against the
    /// current state.
    /// </summary>
    public override void performMechanic()
    {
        setPinned(!getOwner().isPinned());

        base.performMechanic();
    }

    protected LinkedListNode<KeyValuePair<DungeonTile, int>> getPossibleDestinationListIterator(DungeonTile targetTile)
    {
        for (LinkedListNode<KeyValuePair<DungeonTile, int>> it = m_possibleDestinations.First; it != null; it = it.Next)
        {
            if (it.Value.Key == targetTile)
                return it;
        }
        return null;
    }

    /// <summary>
    /// Depth-first fill that records the fewest steps to each reachable tile. A tile is revisited
    /// when a shorter route reaches it. Example with 2 steps remaining: start gets 0, neighbours
    /// get 1, their neighbours get 2, and the next level would have -1 steps remaining, so it
    /// stops.
    /// </summary>
    protected void expandDestinationsFromTile(DungeonTile startTile, int stepsTaken, int stepsRemaining)
    {
        LinkedListNode<KeyValuePair<DungeonTile, int>> curTile_iterator = getPossibleDestinationListIterator(startTile);
        if (curTile_iterator != null)
        {
            // A route that is equal to or longer than the known one is cut off here. This keeps
            // the recursion finite, because each tile can only be lowered a bounded number of
            // times.
            if (curTile_iterator.Value.Value <= stepsTaken)
                return;
        }
        if (curTile_iterator != null)
        {
            curTile_iterator.Value = new KeyValuePair<DungeonTile, int>(curTile_iterator.Value.Key, stepsTaken);
        }
        else
        {
            m_possibleDestinations.AddLast(new KeyValuePair<DungeonTile, int>(startTile, stepsTaken));
        }

        stepsTaken += 1;
        stepsRemaining -= 1;

        if (stepsRemaining < 0)
            return;

        DungeonTile[] availableMoves = new DungeonTile[8];
        getAvailableMovesForTile(startTile, availableMoves, false, false, false);

        int available_index = 0;
        for (int index = 0; index < 8; index++)
        {
            DungeonTile availableMove = availableMoves[available_index];
            if (availableMove != null)
            {
                expandDestinationsFromTile(availableMove, stepsTaken, stepsRemaining);
            }
            available_index += 1;
        }
    }

    /// <summary>
    /// Same fill as expandDestinationsFromTile but without a step budget. It grows from start until
    /// it reaches end, and enemy tiles count as passable. Reaching end records its distance but
    /// does not expand from it; other branches keep filling.
    /// </summary>
    protected void expandDestinationsToTargetTile(DungeonTile start, DungeonTile end, int stepsTaken, bool ignoreBlockages)
    {
        LinkedListNode<KeyValuePair<DungeonTile, int>> curTile_iterator = getPossibleDestinationListIterator(start);
        if (curTile_iterator != null)
        {
            if (curTile_iterator.Value.Value <= stepsTaken)
                return;
        }
        if (curTile_iterator != null)
        {
            curTile_iterator.Value = new KeyValuePair<DungeonTile, int>(curTile_iterator.Value.Key, stepsTaken);
        }
        else
        {
            m_possibleDestinations.AddLast(new KeyValuePair<DungeonTile, int>(start, stepsTaken));
        }

        stepsTaken += 1;

        if (start == end)
            return;

        DungeonTile[] availableMoves = new DungeonTile[8];

        getAvailableMovesForTile(start, availableMoves, true, ignoreBlockages, false);

        int available_index = 0;
        for (int index = 0; index < 8; index++)
        {
            DungeonTile availableMove = availableMoves[available_index];
            if (availableMove != null)
            {
                expandDestinationsToTargetTile(availableMove, end, stepsTaken, ignoreBlockages);
            }
            available_index += 1;
        }
    }

    /// <summary>
    /// Collects every destination whose stored count equals distance. On an empty list, or when no
    /// count matches, destinations stays unchanged.
    /// </summary>
    protected void getDestinationsWithDistance(int distance, DungeonTileList destinations)
    {
        foreach (KeyValuePair<DungeonTile, int> it in m_possibleDestinations)
        {
            if (it.Value != distance)
                continue;

            destinations.push_front(it.Key);
        }
    }

    /// <summary>
    /// Writes into slot i the neighbour in direction i when it can be entered. Unentered slots are
    /// left untouched, so callers pass a fresh array. Tiles in unrevealed or collapsed rooms are
    /// skipped. Neutral units and units that are neither friend nor enemy always block; enemies and
    /// friends block unless the matching ignore flag is set.
    /// </summary>
    protected void getAvailableMovesForTile(DungeonTile tile, DungeonTile[] availableMoves, bool ignoreEnemies, bool ignoreFriends, bool ignoreWalls)
    {
        if (availableMoves == null)
            return;
        ePlayerType curPlayer = getOwner().getPlayerType();
        for (int i = 0; i < 8; i++)
        {
            DungeonTile checkMove = tile.getNeighbour((eDirection)i);
            if (checkMove == null)
                continue;

            if (!checkMove.getRoom().getRevealed() || checkMove.getRoom().getCollapsed())
                continue;

            Unit unit = checkMove.getUnit();
            if (unit != null && (unit != getOwner()))
            {
                if (unit.getPlayerType() == ePlayerType.ePlayerNeutral) continue;

                if (GlobalMembersBoardColourAsset.areEnemies(curPlayer, unit.getPlayerType()))
                {
                    if (!ignoreEnemies)
                        continue;
                }
                else if (GlobalMembersBoardColourAsset.areFriends(curPlayer, unit.getPlayerType()))
                {
                    if (!ignoreFriends)
                        continue;
                }
                else
                {
                    continue;
                }
            }

            if (i < 4 || ignoreWalls)
            {
                availableMoves[i] = checkMove;
            }
            else
            {
                // Indices 4 to 7 also require two neighbours of the source tile to exist, unless
                // walls are ignored. Example: i=4 checks directions 0 and 1, and i=7 checks 3 and
                // 0.
                DungeonTile support1 = tile.getNeighbour((eDirection)((i + 4) % 4));
                DungeonTile support2 = tile.getNeighbour((eDirection)((i + 5) % 4));
                if (support1 != null && support2 != null)
                {
                    availableMoves[i] = checkMove;
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored count for a tile, or 1000000 when the tile is absent, so unknown tiles
    /// never win a fewer-steps comparison.
    /// </summary>
    protected int getMovementDestinationSteps(DungeonTile targetTile)
    {
        foreach (KeyValuePair<DungeonTile, int> it in m_possibleDestinations)
        {
            if (it.Key == targetTile)
            {
                return it.Value;
            }
        }
        return 1000000;
    }

    /// <summary>
    /// Builds the path backward from targetTile by moving, each time, to the neighbour with the
    /// lowest stored step count. It stops once a tile with 0 steps (the owner's tile) is chosen.
    /// Example: a target at 3 steps yields [target, 2-step tile, 1-step tile]. The owner's tile is
    /// never added.
    /// </summary>
    protected void generatePathToTarget(DungeonTile targetTile)
    {
        clearPath();

        int remainingSteps = getMovementDestinationSteps(targetTile);

        StandST standST = (StandST)getOwner().getStand();
        Vector4 start = getOwner().getPosition();
        DungeonTile startTile = standST.getTile();

        DungeonTile moveTile;
        for (DungeonTile currentTile = targetTile; currentTile != startTile; currentTile = moveTile)
        {
            m_pathToDestination.Add(currentTile);

            DungeonTile[] availableMoves = new DungeonTile[8];
            getAvailableMovesForTile(currentTile, availableMoves, false, false, false);

            moveTile = null;
            int tempSteps = remainingSteps;
            float distance = float.MaxValue;
            for (int i = 0; i < 8; i++)
            {
                if (availableMoves[i] == null) continue;

                int availableMovesRemainingSteps = getMovementDestinationSteps(availableMoves[i]);

                // A candidate must be strictly below the best count found so far. The first
                // neighbour in direction order with the lowest count is kept, and later neighbours
                // with the same count are skipped.
                if (availableMovesRemainingSteps >= tempSteps)
                    continue;

                float tempDistance = VectorMathHelpers.Vector4Length(VectorMathHelpers.Vector4Subtract(availableMoves[i].getPosition(), start));

                if (availableMovesRemainingSteps < tempSteps || tempDistance < distance)
                {
                    moveTile = availableMoves[i];
                    tempSteps = availableMovesRemainingSteps;
                    distance = tempDistance;
                }
            }

            if (tempSteps == 0)
                break;
        }

        // Tiles on the new path show the "path" effect. clearPath at the start has already
        // switched the old path's tiles back to "move".
        if (m_effects.Count > 0)
        {
            foreach (DungeonTile it in m_pathToDestination)
            {
                if (m_effects.ContainsKey(it))
                {
                    EffectManager.it().switchEffect(m_effects[it], "path");
                }
            }
        }

        if (!m_pathToDestination.empty())
        {
            DungeonTile finalTile = m_pathToDestination.Last();
            int i;
            for (i = 0; i < 8; i++)
            {
                if (startTile.getNeighbour((eDirection)i) == finalTile)
                    break;
            }
            m_initialFacing = GlobalMembersDungeonHelper.getFacingFromDirection((eDirection)i);
        }
    }

    /// <summary>
    /// Switches the current path's tiles back to the plain "move" effect before emptying the path,
    /// so the highlights stay consistent with the path.
    /// </summary>
    protected void clearPath()
    {
        if (m_effects.Count > 0)
        {
            foreach (DungeonTile it in m_pathToDestination)
            {
                if (m_effects.ContainsKey(it))
                {
                    EffectManager.it().switchEffect(m_effects[it], "move");
                }
            }
        }

        m_pathToDestination.clear();
    }

    /// <summary>
    /// Rolls a d6 against the unpin property, reusing a held roll if there is one. A negative
    /// property unpins at once and returns false. The result is true when the roll's success
    /// matches the current pinned state: a pinned unit that succeeds, or a free unit that fails.
    /// performMechanic then flips the flag in either case.
    /// </summary>
    protected bool rollForPinning()
    {
        int countNeeded = getOwner().getProperty(eCharacterProperty.eUnpin);

        if (countNeeded < 0)
        {
            setPinned(false);
            return false;
        }

        if (m_unpinRoll <= 0)
            m_unpinRoll = Dungeon.it().rollD6();

        bool wasSuccessful = m_unpinRoll >= countNeeded;
        // With a needed count of 0, a roll of 1 still fails and a 6 succeeds. The other rolls
        // already pass the comparison against 0.
        if (countNeeded == 0)
        {
            switch (m_unpinRoll)
            {
                case 1:
                    wasSuccessful = false;
                    break;
                case 6:
                    wasSuccessful = true;
                    break;
                default:
                    break;
            }
        }

        return wasSuccessful == getOwner().isPinned();
    }
}

/// <summary>
/// Finds which units or tiles can be seen from a tile by scanning eight wedge-shaped octants, two
/// per quadrant, one world unit per step. Horizontal scans move row by row and use the slope dx/dy,
/// while vertical scans move column by column and use dy/dx. A position where the dungeon returns
/// no tile blocks sight, and the scan recurses into the next row or column with a narrowed slope
/// range for each open stretch. Results are appended to the caller's list, skipping entries already
/// in it, and the list is never cleared. The unit and tile variants are line-for-line the same
/// except for what they add.
/// </summary>
public static class GlobalMembersLosHelper
{
    /// <summary>
    /// Trace of the first pair from a tile at (x,y). The horizontal call scans rows y+1, y+2 and so
    /// on, with slopes from 1 down to 0, sampling (x+1,y+1) and (x,y+1) in the first row. The
    /// vertical call scans columns x+1 and onward, sampling (x+1,y+1) and (x+1,y). Neighbouring
    /// octants share their diagonal and axis tiles, so those are visited twice. No scan starts at
    /// offset zero, so the viewer's own tile is never sampled.
    /// </summary>
    public static void getVisibleUnits(DungeonTile viewingTile, UnitList visibleUnitList)
    {
        //looking taxicab style, left then up
        getVisibleUnitsHorizontal(viewingTile, visibleUnitList, 1.0f, 0.0f, 1.0f, -1.0f, 1.0f);
        getVisibleUnitsVertical(viewingTile, visibleUnitList, 1.0f, 0.0f, 1.0f, 1.0f, -1.0f);
        //up then right
        getVisibleUnitsVertical(viewingTile, visibleUnitList, -1.0f, 0.0f, 1.0f, 1.0f, 1.0f);
        getVisibleUnitsHorizontal(viewingTile, visibleUnitList, -1.0f, 0.0f, -1.0f, -1.0f, -1.0f);
        //right then down
        getVisibleUnitsHorizontal(viewingTile, visibleUnitList, 1.0f, 0.0f, -1.0f, 1.0f, -1.0f);
        getVisibleUnitsVertical(viewingTile, visibleUnitList, 1.0f, 0.0f, -1.0f, -1.0f, 1.0f);
        //down then left
        getVisibleUnitsVertical(viewingTile, visibleUnitList, -1.0f, 0.0f, -1.0f, -1.0f, -1.0f);
        getVisibleUnitsHorizontal(viewingTile, visibleUnitList, -1.0f, 0.0f, 1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Same octant order as getVisibleUnits, but every tile within view is collected, whether or
    /// not it holds a unit.
    /// </summary>
    public static void getVisibleTiles(DungeonTile viewingTile, DungeonTileList tileList)
    {
        //looking taxicab style, left then up
        getVisibleTilesHorizontal(viewingTile, tileList, 1.0f, 0.0f, 1.0f, -1.0f, 1.0f);
        getVisibleTilesVertical(viewingTile, tileList, 1.0f, 0.0f, 1.0f, 1.0f, -1.0f);
        //up then right
        getVisibleTilesVertical(viewingTile, tileList, -1.0f, 0.0f, 1.0f, 1.0f, 1.0f);
        getVisibleTilesHorizontal(viewingTile, tileList, -1.0f, 0.0f, -1.0f, -1.0f, -1.0f);
        //right then down
        getVisibleTilesHorizontal(viewingTile, tileList, 1.0f, 0.0f, -1.0f, 1.0f, -1.0f);
        getVisibleTilesVertical(viewingTile, tileList, 1.0f, 0.0f, -1.0f, -1.0f, 1.0f);
        //down then left
        getVisibleTilesVertical(viewingTile, tileList, -1.0f, 0.0f, -1.0f, -1.0f, -1.0f);
        getVisibleTilesHorizontal(viewingTile, tileList, -1.0f, 0.0f, 1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// startSlope and endSlope bound the wedge as x-offset per y-offset, initialVerticalOffset is
    /// the first row relative to the viewer, and the direction values are the step signs along each
    /// axis. The method returns once the last row reached has a blocked part or runs out of tiles.
    /// </summary>
    public static void getVisibleUnitsHorizontal(DungeonTile viewingTile, UnitList visibleUnits, float startSlope, float endSlope, float initialVerticalOffset, float directionX, float directionY)
    {
        float viewingX = viewingTile.getPosition().x;
        float viewingY = viewingTile.getPosition().y;

        float currentVertical = viewingY + initialVerticalOffset;

        bool done = false;

        do
        {
            // Row extent at distance d = currentVertical - viewingY. For startSlope 1, endSlope 0,
            // d = 2 and directionX -1, this gives startX = x+2 and endX ≈ x-0.4975, which samples
            // x+2, x+1 and x.
            float startX = viewingX + startSlope * (currentVertical - viewingY);
            float endX = viewingX + endSlope * (currentVertical - viewingY) + directionX / 2.01f;

            // Records where the open stretch of this row begins. If it differs from startSlope
            // after the row, the remaining wedge is continued by recursion.
            float lastSlope = startSlope;

            // setLast stays true until an in-range tile is seen, and first is true while the
            // previous sample was blocked. Together they sort gaps into leading gaps and gaps that
            // follow visible tiles.
            bool setLast = true;

            bool first = false;

            for (float currentX = startX; (directionX > 0.0f && currentX <= endX) ||
                    (directionX < 0.0f && currentX >= endX); currentX += directionX)
            {
                DungeonTile nextTile = Dungeon.it().getTileFromWorldPosition(new UnityEngine.Vector4(currentX, currentVertical, 0.0f, 1.0f));
                if (nextTile != null)
                {
                    UnityEngine.Vector4 nextPosition = nextTile.getPosition();
                    // Snapping to the found tile's centre keeps each step landing on the next
                    // tile's centre, so float error does not build up along the row.
                    currentX = nextPosition.x;

                    float diffX = nextPosition.x - viewingX;
                    float diffY = nextPosition.y - viewingY;
                    float nextSlope = diffX / diffY;

                    // Tiles whose centre slope lies between the bounds in either order, or within
                    // float epsilon of either bound, count as visible. This allows for wedges
                    // where startSlope is greater than endSlope.
                    if ((nextSlope >= startSlope && nextSlope <= endSlope) || (nextSlope <= startSlope && nextSlope >= endSlope) || UnityEngine.Mathf.Abs(nextSlope - startSlope) < float.Epsilon || UnityEngine.Mathf.Abs(nextSlope - endSlope) < float.Epsilon)
                    {
                        Unit currentUnit = nextTile.getUnit();
                        if (currentUnit != null && !visibleUnits.Contains(currentUnit))
                        {
                            visibleUnits.Add(currentUnit);
                        }

                        setLast = false;
                        if (first)
                        {
                            // When visible tiles resume after a gap, the new start slope is taken
                            // through this tile's far corner on the gap side.
                            float oldNextX = currentX - directionX / 2.0f - viewingX;
                            float oldNextY = currentVertical + directionY / 2.0f - viewingY;
                            lastSlope = oldNextX / oldNextY;
                        }
                    }
                    first = false;
                }
                else if (first || setLast)
                {
                    // A gap before any visible tile, or one that directly follows another gap,
                    // only extends the blocked run. Setting done stops the outer loop, so later
                    // rows are reached only through recursion.
                    first = true;
                    done = true;
                    setLast = false;
                    continue;
                }
                else
                {
                    // The first gap after visible tiles closes an open stretch. The next row is
                    // scanned recursively from lastSlope to the slope through the gap's near
                    // corner. startSlope is then set to lastSlope so the check after the loop can
                    // spot a further open stretch.
                    float nextX = currentX - directionX / 2.0f - viewingX;
                    float nextY = currentVertical - directionY / 2.0f - viewingY;
                    getVisibleUnitsHorizontal(viewingTile, visibleUnits, lastSlope, nextX / nextY, currentVertical + directionY - viewingY, directionX, directionY);
                    startSlope = lastSlope;
                    first = true;
                    done = true;
                }
            }
            // A start slope that moved means this row began blocked or reopened after a gap, so
            // the rest of the wedge continues in the next row through recursion and this loop
            // ends.
            if (lastSlope != startSlope)
            {
                getVisibleUnitsHorizontal(viewingTile, visibleUnits, lastSlope, endSlope, currentVertical + directionY - viewingY, directionX, directionY);
                break;
            }
            // Reached only when the row gave no reason to stop, so the same slope bounds carry on
            // to the next row.
            currentVertical += directionY;
        } while (!done);
    }

    /// <summary>
    /// Mirror of the horizontal scan with axes swapped. It steps along columns from
    /// initialHorizontalOffset, samples along y within each column, and compares dy/dx slopes.
    /// </summary>
    public static void getVisibleUnitsVertical(DungeonTile viewingTile, UnitList visibleUnits, float startSlope, float endSlope, float initialHorizontalOffset, float directionX, float directionY)
    {
        float viewingX = viewingTile.getPosition().x;
        float viewingY = viewingTile.getPosition().y;

        float currentHorizontal = viewingX + initialHorizontalOffset;

        bool done = false;

        do
        {
            float startY = viewingY + startSlope * (currentHorizontal - viewingX);
            // The end is padded by exactly half a step here, while the horizontal scan uses 2.01.
            // For startSlope 1, endSlope 0, column distance 1 and directionY -1, this samples y+1
            // and y.
            float endY = viewingY + endSlope * (currentHorizontal - viewingX) + directionY / 2.0f;

            float lastSlope = startSlope;

            bool setLast = true;

            bool first = false;

            for (float currentY = startY; (directionY > 0.0f && currentY <= endY) ||
                    (directionY < 0.0f && currentY >= endY); currentY += directionY)
            {
                DungeonTile nextTile = Dungeon.it().getTileFromWorldPosition(new UnityEngine.Vector4(currentHorizontal, currentY, 0.0f, 1.0f));
                if (nextTile != null)
                {
                    UnityEngine.Vector4 nextPosition = nextTile.getPosition();
                    currentY = nextPosition.y;

                    float diffX = nextPosition.x - viewingX;
                    float diffY = nextPosition.y - viewingY;
                    // diffX is never zero here, since columns start at least one step from the
                    // viewer.
                    float nextSlope = diffY / diffX;

                    if ((nextSlope >= startSlope && nextSlope <= endSlope) || (nextSlope <= startSlope && nextSlope >= endSlope) || UnityEngine.Mathf.Abs(nextSlope - startSlope) < float.Epsilon || UnityEngine.Mathf.Abs(nextSlope - endSlope) < float.Epsilon)
                    {
                        Unit currentUnit = nextTile.getUnit();
                        if (currentUnit != null && !visibleUnits.Contains(currentUnit))
                        {
                            visibleUnits.Add(currentUnit);
                        }

                        setLast = false;
                        if (first)
                        {
                            // Corner through which visibility resumes, taken on the far side of
                            // the column and the gap side of the tile.
                            float oldNextX = currentHorizontal + directionX / 2.0f - viewingX;
                            float oldNextY = currentY - directionY / 2.0f - viewingY;
                            lastSlope = oldNextY / oldNextX;
                        }
                    }
                    first = false;
                }
                else if (first || setLast)
                {
                    first = true;
                    done = true;
                    setLast = false;
                    continue;
                }
                else
                {
                    float nextX = currentHorizontal - directionX / 2.0f - viewingX;
                    float nextY = currentY - directionY / 2.0f - viewingY;
                    // The open stretch ends at the gap's near corner, and the next column is
                    // scanned from lastSlope to that slope.
                    getVisibleUnitsVertical(viewingTile, visibleUnits, lastSlope, nextY / nextX, currentHorizontal + directionX - viewingX, directionX, directionY);
                    startSlope = lastSlope;
                    first = true;
                    done = true;
                }
            }
            if (lastSlope != startSlope)
            {
                getVisibleUnitsVertical(viewingTile, visibleUnits, lastSlope, endSlope, currentHorizontal + directionX - viewingX, directionX, directionY);
                break;
            }
            currentHorizontal += directionX;
        } while (!done);
    }

    /// <summary>
    /// Tile version of the horizontal scan: each in-range tile is added instead of its unit, so
    /// empty tiles count too.
    /// </summary>
    public static void getVisibleTilesHorizontal(DungeonTile viewingTile, DungeonTileList visibleTiles, float startSlope, float endSlope, float initialVerticalOffset, float directionX, float directionY)
    {
        float viewingX = viewingTile.getPosition().x;
        float viewingY = viewingTile.getPosition().y;

        float currentVertical = viewingY + initialVerticalOffset;

        bool done = false;

        do
        {
            float startX = viewingX + startSlope * (currentVertical - viewingY);
            float endX = viewingX + endSlope * (currentVertical - viewingY) + directionX / 2.01f;

            float lastSlope = startSlope;

            bool setLast = true;

            bool first = false;

            for (float currentX = startX; (directionX > 0.0f && currentX <= endX) ||
                    (directionX < 0.0f && currentX >= endX); currentX += directionX)
            {
                DungeonTile nextTile = Dungeon.it().getTileFromWorldPosition(new UnityEngine.Vector4(currentX, currentVertical, 0.0f, 1.0f));
                if (nextTile != null)
                {
                    UnityEngine.Vector4 nextPosition = nextTile.getPosition();
                    currentX = nextPosition.x;

                    float diffX = nextPosition.x - viewingX;
                    float diffY = nextPosition.y - viewingY;
                    float nextSlope = diffX / diffY;

                    if ((nextSlope >= startSlope && nextSlope <= endSlope) || (nextSlope <= startSlope && nextSlope >= endSlope) || UnityEngine.Mathf.Abs(nextSlope - startSlope) < float.Epsilon || UnityEngine.Mathf.Abs(nextSlope - endSlope) < float.Epsilon)
                    {
                        // The Contains check keeps shared diagonal and axis tiles from being added
                        // twice.
                        if (!visibleTiles.Contains(nextTile))
                        {
                            visibleTiles.Add(nextTile);
                        }

                        setLast = false;
                        if (first)
                        {
                            float oldNextX = currentX - directionX / 2.0f - viewingX;
                            float oldNextY = currentVertical + directionY / 2.0f - viewingY;
                            lastSlope = oldNextX / oldNextY;
                        }
                    }
                    first = false;
                }
                else if (first || setLast)
                {
                    first = true;
                    done = true;
                    setLast = false;
                    continue;
                }
                else
                {
                    float nextX = currentX - directionX / 2.0f - viewingX;
                    float nextY = currentVertical - directionY / 2.0f - viewingY;
                    // Recursion passes the same list and viewer, so tiles from every open stretch
                    // end up in one list.
                    getVisibleTilesHorizontal(viewingTile, visibleTiles, lastSlope, nextX / nextY, currentVertical + directionY - viewingY, directionX, directionY);
                    startSlope = lastSlope;
                    first = true;
                    done = true;
                }
            }
            if (lastSlope != startSlope)
            {
                getVisibleTilesHorizontal(viewingTile, visibleTiles, lastSlope, endSlope, currentVertical + directionY - viewingY, directionX, directionY);
                break;
            }
            currentVertical += directionY;
        } while (!done);
    }

    /// <summary>
    /// Tile version of the vertical scan, using the same column stepping and dy/dx slopes.
    /// </summary>
    public static void getVisibleTilesVertical(DungeonTile viewingTile, DungeonTileList visibleTiles, float startSlope, float endSlope, float initialHorizontalOffset, float directionX, float directionY)
    {
        float viewingX = viewingTile.getPosition().x;
        float viewingY = viewingTile.getPosition().y;

        float currentHorizontal = viewingX + initialHorizontalOffset;

        bool done = false;

        do
        {
            float startY = viewingY + startSlope * (currentHorizontal - viewingX);
            float endY = viewingY + endSlope * (currentHorizontal - viewingX) + directionY / 2.0f;

            float lastSlope = startSlope;

            bool setLast = true;

            bool first = false;

            for (float currentY = startY; (directionY > 0.0f && currentY <= endY) ||
                    (directionY < 0.0f && currentY >= endY); currentY += directionY)
            {
                DungeonTile nextTile = Dungeon.it().getTileFromWorldPosition(new UnityEngine.Vector4(currentHorizontal, currentY, 0.0f, 1.0f));
                if (nextTile != null)
                {
                    UnityEngine.Vector4 nextPosition = nextTile.getPosition();
                    currentY = nextPosition.y;

                    float diffX = nextPosition.x - viewingX;
                    float diffY = nextPosition.y - viewingY;
                    float nextSlope = diffY / diffX;

                    if ((nextSlope >= startSlope && nextSlope <= endSlope) || (nextSlope <= startSlope && nextSlope >= endSlope) || UnityEngine.Mathf.Abs(nextSlope - startSlope) < float.Epsilon || UnityEngine.Mathf.Abs(nextSlope - endSlope) < float.Epsilon)
                    {
                        // Each visible tile is added once, whichever of the two octants meeting at
                        // an axis or diagonal reaches it first.
                        if (!visibleTiles.Contains(nextTile))
                        {
                            visibleTiles.Add(nextTile);
                        }

                        setLast = false;
                        if (first)
                        {
                            float oldNextX = currentHorizontal + directionX / 2.0f - viewingX;
                            float oldNextY = currentY - directionY / 2.0f - viewingY;
                            lastSlope = oldNextY / oldNextX;
                        }
                    }
                    first = false;
                }
                else if (first || setLast)
                {
                    first = true;
                    done = true;
                    setLast = false;
                    continue;
                }
                else
                {
                    float nextX = currentHorizontal - directionX / 2.0f - viewingX;
                    float nextY = currentY - directionY / 2.0f - viewingY;
                    // The next column covers only the stretch between the reopening corner and the
                    // gap's near corner.
                    getVisibleTilesVertical(viewingTile, visibleTiles, lastSlope, nextY / nextX, currentHorizontal + directionX - viewingX, directionX, directionY);
                    startSlope = lastSlope;
                    first = true;
                    done = true;
                }
            }
            // The rest of the wedge past the last gap continues one column further out, and the
            // loop stops here.
            if (lastSlope != startSlope)
            {
                getVisibleTilesVertical(viewingTile, visibleTiles, lastSlope, endSlope, currentHorizontal + directionX - viewingX, directionX, directionY);
                break;
            }
            currentHorizontal += directionX;
        } while (!done);
    }
};

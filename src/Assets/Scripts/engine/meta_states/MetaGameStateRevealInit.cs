/**
Description
This state initializes the fog of war map

*/


using System;
using System.Collections.Generic;

/// <summary>
/// Repaints the fog-of-war reveal for every location whose status is not invisible, all within one
/// update, then pops itself. It loads the whole MapLocation table once and walks the location
/// status map. For each location it looks up the row's reveal texture, size and position, then
/// paints a textured renderable into the reveal renderer and renders the reveal. Locations with a
/// null or empty reveal texture are skipped.
/// </summary>
public class MetaGameStateRevealInit : IMetaGameState
{
	
	public MetaGameStateRevealInit(NSMutableDictionary dict)
	{
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateRevealInit(dict);
	}

	public static string getNameStatic()
	{
		return "reveal_init";
	}

	public override string getNameIMetaGameState()
	{
		return getNameStatic();
	}

	public override bool respondsToIMetaGameState(string typeName)
	{
	    if (!typeName.Equals(getNameStatic()))
	    {
	        return base.respondsToIMetaGameState(typeName);
	    }
	    return true;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
	}

	public override void onPop()
	{
		base.onPop();
	}

	public override void onSuspend()
	{
		base.onSuspend();
	}

	public override void onResume()
	{
		base.onResume();
	}

	public override void update(float timeStep)
	{
	    base.update(timeStep);

	    // The full table is read once per update, and each location's row is then found by its ID
	    // with getRowIndexFromID.
	    SQLResult locationQuery = new SQLResult(
	        Database.it().queryDatabase("SELECT * FROM MapLocation"));

	    MapStatus mapStatus = Adventure.it().getMapStatus();
	    MapLocationStatusMap locationStatusMap = mapStatus.getLocationStatusMap();

	    foreach (KeyValuePair<int, MapLocationStatus> kvp in locationStatusMap)
	    {
	        int locationID = kvp.Key;
	        MapLocationStatus locationStatus = kvp.Value;
	        if (locationStatus == MapLocationStatus.eMapLocationInvisible)
	        {
	            continue;
	        }

	        int index = locationQuery.getRowIndexFromID(locationID);
	        string revealTexture = locationQuery.stringForColumn(index, "reveal_texture");
	        if (revealTexture == null)
	        {
	            continue;
	        }
	        if (revealTexture.Equals(string.Empty))
	        {
	            continue;
	        }

	        // Only reveal_size_x is read, so x and y are scaled evenly. The float divisor keeps
	        // fractional scales: a size of 64 gives 0.5, where integer division would give 0, and
	        // 256 gives 2.
	        int revealSize = locationQuery.intForColumn(index, "reveal_size_x");
	        float posX = locationQuery.floatForColumn(index, "x");
	        float posY = locationQuery.floatForColumn(index, "y");

	        AssetInit init = new AssetInit(eAssetType.eAssetTypeTexture);
	        init.setFilename(revealTexture);
	        init.setExtension("pvr.zip");

	        RenderableInstance renderableInstance = new RenderableInstance(MaterialType.eMaterialMapPaint);
	        renderableInstance.setTexture(AssetManager.it().getAsset(init), 0);
	        renderableInstance.setTransform(VectorMathHelpers.Matrix4x4Multiply(
	                MathsUtils.Matrix4x4MakeTranslation(posX, posY, 0.0f),
	                VectorMathHelpers.Matrix4x4MakeScale(revealSize / 128f,
												    revealSize / 128f,
												    1.0f)));

	        // Each location is painted and rendered in turn inside the loop, with 0.0 as the final
	        // paint argument where the single-region reveal passes its m_seconds value.
	        RevealRenderer.it().paint(renderableInstance, null, 0.0f);
	        RevealRenderer.it().renderReveal();
	    }

	    // Popping at the end of the first update means the repaint runs once per push.
	    MapScreen.it().popState(this);
	}
}

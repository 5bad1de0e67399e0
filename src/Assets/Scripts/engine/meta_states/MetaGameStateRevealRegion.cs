/**
Description
This state reveals a discovered map location

*/


using System;

/// <summary>
/// Reveals one map location through the fog of war over a set time, then pops itself. The
/// constructor reads location_id and an optional seconds value, which defaults to 1.5. onPush reads
/// that location's MapLocation row, paints its reveal texture with the seconds value and plays the
/// discovery sound. update counts the same seconds down and pops at or below zero. onPush instead
/// pops at once when no row exists or the reveal texture is null or empty.
/// </summary>
public class MetaGameStateRevealRegion : IMetaGameState
{
	private int m_locationID;
	private float m_seconds;
	public MetaGameStateRevealRegion(NSMutableDictionary dict)
	{
	    m_locationID = -1;
	    m_seconds = 1.5f;

	    DictionaryValueItem locationIDFolder = dict.objectForKey("location_id");
	    DictionaryValueItem secondsFolder = dict.objectForKey("seconds");
	    m_locationID = locationIDFolder.intValue();
	    if (secondsFolder != null)
	    {
	        m_seconds = secondsFolder.floatValue();
	    }
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateRevealRegion(dict);
	}

	public static string getNameStatic()
	{
		return "reveal_region";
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

		// Filtering by id narrows the result to this location, so every column below is read from
		// row 0.
		string query = NSString.stringWithFormat("SELECT * FROM MapLocation WHERE id=%i", m_locationID);
		SQLResult data = new SQLResult(Database.it().queryDatabase(query));
		if (data.getRowCount() < 1)
		{
		    MapScreen.it().popState(this);
		    return;
		}

		string revealTexture = data.stringForColumn(0, "reveal_texture");
		if (revealTexture == null)
		{
		    MapScreen.it().popState(this);
		    return;
		}
		if (revealTexture.Equals(string.Empty))
		{
		    MapScreen.it().popState(this);
		    return;
		}

		int revealSize = data.intForColumn(0, "reveal_size_x");
		float posX = data.floatForColumn(0, "x");
		float posY = data.floatForColumn(0, "y");

		RenderableInstance renderableInstance = new RenderableInstance(MaterialType.eMaterialMapPaint);
		AssetInit init = new AssetInit(eAssetType.eAssetTypeTexture);
	    init.setFilename(revealTexture);
	    init.setExtension("pvr.zip");

		renderableInstance.setTexture(AssetManager.it().getAsset(init), 0);
	    // Placed as in the full reveal: translated to the row's x and y and scaled by
	    // reveal_size_x / 128 on both axes, so a size of 192 gives 1.5.
	    renderableInstance.setTransform(VectorMathHelpers.Matrix4x4Multiply(
				MathsUtils.Matrix4x4MakeTranslation(posX, posY, 0.0f),
				VectorMathHelpers.Matrix4x4MakeScale(revealSize / 128f,
												    revealSize / 128f,
												    1.0f)));

	    RevealRenderer.it().paint(renderableInstance, null, m_seconds);

	    AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_location_discovered,
		      eAudioChannel.eAudioChannelUI, false);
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
		base.update (timeStep);

		// The value handed to paint is counted down here, so the state stays on the stack for that
		// span; with the default 1.5 and 0.5 s steps it goes 1.0, 0.5, 0.0 and pops on the third
		// update.
		m_seconds -= timeStep;
		if(m_seconds <= 0.0f)
		{
			MapScreen.it().popState(this);
		}
	}
}

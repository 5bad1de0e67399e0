/*
 * Base asset: keeps a private copy of its init; Dispose does nothing.
 */
using System;

public class Asset : IDisposable
{
	protected AssetInit m_init;

	public Asset(AssetInit init)
	{
		m_init = new AssetInit(init);
	}

	public virtual void Dispose()
	{
	}

	public AssetInit getAssetInit()
	{
		return m_init;
	}
}

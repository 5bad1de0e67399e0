/// <summary>
/// Handle typed for animations; Dereference gives null when empty or holding another asset kind.
/// </summary>
public class AnimationHandle : AssetHandle
{
	public AnimationHandle()
	{
	}

	public AnimationHandle(AssetHandleData data)
		: base(data)
	{
	}

	public AnimationHandle(AnimationHandle other)
		: base(other)
	{
	}

	public new AnimationAsset Dereference()
	{
		return base.Dereference() as AnimationAsset;
	}
}

/// <summary>
/// Base class for settlement-screen states. It gives empty defaults for the lifecycle hooks so a
/// subclass overrides only what it uses. Both the IState name and the save name come from the
/// subclass's getNameISettlementState, and respondsToISettlementState compares a type name against
/// that name. By default destroyOnPop returns true, and respondsToIState and onTap return false.
/// </summary>
public abstract class ISettlementState : IState
{
	public abstract string getNameISettlementState();

	public string getNameIState()
	{
		return this.getNameISettlementState();
	}

	public string getSaveName()
	{
		return this.getNameISettlementState();
	}

	public virtual void Dispose()
	{
	}

	public virtual bool respondsToIState(string typeName)
	{
		return false;
	}

	public virtual bool onTap(UnityEngine.Vector4 worldPos)
	{
		return false;
	}

	public virtual bool respondsToISettlementState(string typeName)
	{
		return typeName == this.getNameIState();
	}

	public virtual bool destroyOnPop()
	{
		return true;
	}

	public virtual void onAppEnteredForeground()
	{
	}

	public virtual void onAppEnteredBackground()
	{
	}

	public virtual void onPush()
	{
	}

	public virtual void onPop()
	{
	}

	public virtual void onSuspend()
	{
	}

	public virtual void onResume()
	{
	}

	public virtual void update(float timeStep)
	{
	}

	public void draw()
	{
	}
}

// a place in a settlement, made by class name (controller_class); its view is the prefab named after the class
public abstract class SettlementLocationController : UIViewController
{
	public SettlementLocationController()
	{
	}

	public virtual object initSettlementLocation()
	{
		base.initWithNibNamebundle(null, null);
		return this;
	}

	public abstract WQSettlementLocation getSettlementLocationID();

	public virtual void onPush()
	{
	}

	public virtual void onPop()
	{
	}

	public virtual void gameUpdate(float timeDelta)
	{
	}
}

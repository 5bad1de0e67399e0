// the settlement's frame: its view holds the settlement screens, the brickwork border is faded in over it
public class SettlementBaseController : UIViewController
{
	public UIView m_brickwork;

	public SettlementBaseController()
	{
	}

	public virtual object initBaseController()
	{
		base.initWithNibNamebundle(null, null);
		return this;
	}
}

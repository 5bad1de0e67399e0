// the market: the vendors' shop of the settlement
public class SettlementMarketController : UIViewController
{
	private UIView m_shopView;

	private WQShopController m_shopController;

	public SettlementMarketController()
	{
	}

	public virtual object initMarketController()
	{
		base.initWithNibNamebundle(null, null);

		// The shop is created, placed in its container view, shown and then refreshed, all before
		// the controller is returned.
		m_shopController = new WQShopController().initShop();
		m_shopView.addSubview(m_shopController.view);
		m_shopController.onShow();
		m_shopController.refresh();

		return this;
	}

	public virtual void update(float timeStep)
	{
		// Passes each frame step on so the shop keeps updating.
		m_shopController.update(timeStep);
	}
}

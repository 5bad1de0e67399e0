/// <summary>
/// Store row for one product: title, price, icon, owned state and selection highlight.
/// </summary>
public class IAPCell : UITableViewCell
{
	private WQImageView m_iconImage;
	private ELROREL.UILabel m_name;
	private ELROREL.UILabel m_price;
	private ELROREL.UILabel m_newLabel;
	private ELROREL.UILabel m_ownedLabel;
	private UIImageView m_highlightView;

	public virtual void setupForProduct(SKProduct product)
	{
		// Set up the text for each of our things
		m_name.text = product.localizedTitle;
		m_price.text = convertToCurrencywithLocale(product.price, product.priceLocale);

		SQLResult data = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT image_id FROM ExpansionPacks WHERE id=%i", Store.defaultStore().getExpansionIDFromIdentifier(product.productIdentifier))));

		// Set up our image
		m_iconImage.setImageID(data.intForColumnIndex(0, 0));

		// If we have another text item
		uint gameVersion = Store.defaultStore().getGameVersionForProduct(product.productIdentifier);
		int secondsAgo = GameSettings.it().getSecondsSinceVersionInstalled(gameVersion);

		// Now hide any labels that are needed hidden
		m_newLabel.setAlpha(0);
		// Only purchased non-consumables are marked owned and dimmed; consumables always look
		// buyable.
		if(!Store.defaultStore().isProductConsumableFromIdentifier(product.productIdentifier) && Store.defaultStore().isProductPurchasedFromIdentifier(product.productIdentifier))
		{
			m_ownedLabel.setAlpha(1);
			m_price.setAlpha(0.25f);

			// This is true if we are actually in an adventure and gameplay is actually occuring
			if(Adventure.isActive() && Adventure.it().getIsLoaded() && Store.defaultStore().getExpansionPackType(Store.defaultStore().getExpansionIDFromIdentifier(product.productIdentifier)) == WQExpansionPackTypes.eWQExpansionPackTypeItem)
			{
				m_iconImage.setAlpha(1);
				// "iconFrame" is a sibling under the icon's parent, and its alpha follows the
				// icon's in every branch.
				m_iconImage.unityWidget.transform.parent.FindChild("iconFrame").GetComponent<UIWidget>().alpha = 1;
				m_name.setAlpha(1);
			}
			else
			{
				m_name.setAlpha(0.25f);
				m_iconImage.setAlpha(0.25f);
				m_iconImage.unityWidget.transform.parent.FindChild("iconFrame").GetComponent<UIWidget>().alpha = 0.25f;
			}
		}
		else
		{
			m_ownedLabel.setAlpha(0);
			m_price.setAlpha(1);
			m_iconImage.setAlpha(1);
			m_iconImage.unityWidget.transform.parent.FindChild("iconFrame").GetComponent<UIWidget>().alpha = 1f;
		}

		// Bit of a hack until apple get's rid of my damn "Default [GoldPack] Title"
		if(product.productIdentifier.Equals("example.studio.wq.goldpacka"))
		{
			m_name.text = GlobalMembersStore.s_goldAmounts[0].ToString() + " " + m_name.text;
		}

		if(product.productIdentifier.Equals("example.studio.wq.goldpackb"))
		{
			m_name.text = GlobalMembersStore.s_goldAmounts[1].ToString() + " " + m_name.text;
		}

		if(product.productIdentifier.Equals("example.studio.wq.goldpackc"))
		{
			m_name.text = GlobalMembersStore.s_goldAmounts[2].ToString() + " " + m_name.text;
		}
	}

	void dealloc()
	{
		m_iconImage.release();
		m_name.release();
		m_price.release();
		m_highlightView.release();
		base.dealloc();
	}

	protected override object initWithStylereuseIdentifier(UITableViewCellStyle style, string reuseIdentifier)
	{
		base.initWithStylereuseIdentifier(style, reuseIdentifier);
		if(this != null)
		{
		}

		return this;
	}

	public override void setSelectedanimated(int selected, int animated)
	{
		base.setSelectedanimated(selected, animated);
		// The highlight shows only while selected (non-zero).
		m_highlightView.alpha = (selected != 0 ? 1.0f : 0.0f);
	}

	/// <summary>
	/// Returns the price unchanged; the locale is ignored.
	/// </summary>
	string convertToCurrencywithLocale(string price, string locale)
	{
		// No need to convert the string - we have only one define language!
		return price;
	}
}

/// <summary>
/// Fills one shop row from an ItemInstance: its name, its localised equip type looked up in the
/// cached equip-type table, the item view, and a gold label. The label shows the template's sell
/// value when isToSell is set or the template is a vendor item, and its buy value otherwise. A null
/// item leaves the row unchanged.
/// </summary>
public class WQShopCell : UITableViewCell
{
	private WQItemView m_itemView;
	private ELROREL.UILabel m_itemGold;
	private ELROREL.UILabel m_itemName;
	private ELROREL.UILabel m_itemEquipType;
	private ELROREL.UILabel m_itemNameSelected;
	private ELROREL.UILabel m_itemEquipTypeSelected;

	public bool isToSell = false;

	public virtual void setupForItemInstance(ItemInstance item)
	{
		if (item == null)
		{
			return;
		}

		ItemTemplate template = item.getItemTemplate();

		this.m_itemName.text = template.getDisplayName();
		this.m_itemEquipType.text = Localisation.GetLocalisedString((string)Database.it().getItem(WQCachedTables.eWQTableEquipType, (int)item.getEquipType()));

		this.m_itemView.setForItemInstance(item);

		// With isToSell false, a vendor-item template still shows its sell value; only a
		// non-vendor item in a buy list shows getGoldValue.
		if (this.isToSell || template.isVendorItem())
		{
			this.m_itemGold.text = ExtensionMethods.Extensions.stringValue(template.getGoldSellValue());
		}
		else
		{
			this.m_itemGold.text = ExtensionMethods.Extensions.stringValue(template.getGoldValue());
		}
	}

	private void dealloc()
	{
		this.m_itemView.release();
		this.m_itemGold.release();
		this.m_itemEquipType.release();
		this.m_itemName.release();
		this.m_itemEquipTypeSelected.release();
		this.m_itemNameSelected.release();
		base.dealloc();
	}

	/// <summary>
	/// Resets isToSell whenever a cell is created through this initializer.
	/// </summary>
	protected override object initWithStylereuseIdentifier(UITableViewCellStyle style, string reuseIdentifier)
	{
		base.initWithStylereuseIdentifier(style, reuseIdentifier);
		if (this != null)
		{
			this.isToSell = false;
		}
		return this;
	}

	public override void setSelectedanimated(int selected, int animated)
	{
		base.setSelectedanimated(selected, animated);
	}
}

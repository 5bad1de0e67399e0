/*
 * Sets a shop table header's text: a null vendor shows the localised buy-back title, and any other
 * vendor shows its localised name. The init and selection overrides only pass through to the base
 * class.
 */
using System;


public class WQShopHeaderCell : UITableViewCell
{
	private ELROREL.UILabel  m_headerLabel;
	private UIImageView m_image;
	
	public WQShopHeaderCell()
	{
	}

	public virtual void setupForVendor(Vendor vendor)
	{
		if (vendor == null)
		{
			m_headerLabel.text = Localisation.GetLocalisedString("BUY_BACK");
		}
		else 
		{
			m_headerLabel.text = Localisation.GetLocalisedString(vendor.getVendorName());
		}
	}
		
	private void dealloc()
	{
		m_headerLabel.release();
		m_image.release();
		
		base.dealloc();
	}
	
	protected override System.Object initWithStylereuseIdentifier(UITableViewCellStyle style, string reuseIdentifier)
	{
		base.initWithStylereuseIdentifier(style, reuseIdentifier);
		
		if (this != null)
		{
			
		}
		
		return this;
	}
	
	public override void setSelectedanimated(int selected, int animated)
	{
		base.setSelectedanimated(selected, animated);
	}
	
	/// <summary>
	/// Clears the image and shows the given text as it is, without localising it.
	/// </summary>
	private void setupWithString(string str)
	{
		m_image.image = null;
		m_headerLabel.text = str;
	}
}

/// <summary>
/// Table cell that only shows a header text label; selection is passed to the base with no
/// highlight of its own, and dealloc releases the label.
/// </summary>
public class IAPHeaderCell : UITableViewCell
{
	private ELROREL.UILabel m_header;

	public virtual void setHeader(string header)
	{
		m_header.text = header;
	}

	void dealloc()
	{
		m_header.release();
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
	}
}

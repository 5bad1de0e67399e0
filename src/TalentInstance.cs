/// <summary>
/// Wraps an ItemInstance and converts implicitly from one, with null staying null; setting the
/// remaining uses is passed straight through to the item.
/// </summary>
public class TalentInstance
{
	private ItemInstance m_item;

	private TalentInstance(ItemInstance item)
	{
		m_item = item;
	}

	public static implicit operator TalentInstance(ItemInstance item)
	{
		if (item == null)
		{
			return null;
		}
		return new TalentInstance(item);
	}

	public void setNumUsesRemaining(int numUses)
	{
		m_item.setNumUsesRemaining(numUses);
	}
}

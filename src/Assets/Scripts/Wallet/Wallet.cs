/// <summary>
/// Holds an amount of gold and an amount of magic, plus the total gold ever added. Setters and
/// subtractors floor both amounts at 0 and then call a listener. The gold listener updates the
/// header overlay; the magic listener does nothing. The static canAfford checks read the party's
/// wallet through Adventure, not the instance they are called on. State is saved and loaded under
/// fixed keys, and a missing magic value loads as 3.
/// </summary>
public class Wallet 
{
	private int m_gold;
	/// <summary>
	/// Only addGold changes this, so spending never lowers it.
	/// </summary>
	private int m_goldEarned;
	private int m_magic;

	public Wallet(int gold)
	{
		m_gold = gold;
		m_goldEarned = 0;
		m_magic = 0;
	}

	public Wallet(int gold, int magic)
	{
		m_gold = gold;
		m_goldEarned = 0;
		m_magic = magic;
	}
	
	public Wallet(NSMutableDictionary dictionary)
	{
		bool isSaving = false;
		if(dictionary != null)
		{
			if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_gold), "m_gold"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_gold", 0), ref m_gold); }
			if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_goldEarned), "m_goldEarned"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_goldEarned", 0), ref m_goldEarned); }
			// Load branch only. A missing magic key defaults to 3, while gold values default to 0.
			if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_magic), "m_magic"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_magic", 3), ref m_magic); }
		}
	}

	public virtual void Dispose()
	{
	}

	public virtual void _saveDictionary(NSMutableDictionary dictionary)
	{
		bool isSaving = true;
		if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_gold), "m_gold"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_gold", 0), ref m_gold); }
		if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_goldEarned), "m_goldEarned"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_goldEarned", 0), ref m_goldEarned); }
		if(isSaving) { dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_magic), "m_magic"); } else { GlobalMembersNSNumberHelper.NSNumberToValue(GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_magic", 3), ref m_magic); }
	}
	
	//
	//Gold management
	//
	
	public void addGold(int gold)
	{
		// No floor here: a negative amount lowers both gold and goldEarned, and gold can go below
		// 0.
		m_gold += gold;
		m_goldEarned += gold;
		onGoldValueChanged();
	}
	
	public void subtractGold(int gold)
	{
		m_gold -= gold;
		// Example: 10 gold minus 15 gives -5, which is clamped to 0.
		if(m_gold < 0)
		{
			m_gold = 0;
		}
		onGoldValueChanged();
	}
	
	public void setGold(int gold)
	{
		m_gold = gold;
		if(m_gold < 0)
		{
			m_gold = 0;
		}
		onGoldValueChanged();
	}
	
	public int getGold()
	{
		return m_gold;
	}

	public int getGoldEarned()
	{
		return m_goldEarned;
	}

	public static bool canAfford(int goldAmount)
	{
		// Checks the party's wallet, whatever instance the caller holds.
		return Adventure.it().getParty().getWallet().getGold() >= goldAmount;
	}
	
	//
	//Magic Management
	//

	public void addMagic(int magic)
	{
		m_magic += magic;
		onMagicValueChanged();
	}
	
	public void subtractMagic(int magic)
	{
		m_magic -= magic;
		if(m_magic < 0)
		{
			m_magic = 0;
		}
		onMagicValueChanged();
	}
	
	public void setMagic(int magic)
	{
		m_magic = magic;
		if(m_magic < 0)
		{
			m_magic = 0;
		}
		onMagicValueChanged();
	}
	
	public int getMagic()
	{
		return m_magic;
	}

	public static bool canAffordMagic(int magicAmount)
	{
		return Adventure.it().getParty().getWallet().getMagic() >= magicAmount;
	}

	//
	//Listeners
	//
	
	private void onGoldValueChanged()
	{
		// The header is updated only when that overlay component exists and is an
		// OverlayHeaderTab.
		OverlayHeaderTab wqOverlayHeader = OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab) as OverlayHeaderTab;
		if(wqOverlayHeader != null)
		{
			wqOverlayHeader.onGoldValueChanged(m_gold);
		}
	}
	
	private void onMagicValueChanged()
	{
	}
	
}

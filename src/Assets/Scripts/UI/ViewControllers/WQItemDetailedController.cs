
/// <summary>
/// A row controller for a single item, loaded from a nib named after its runtime type, with a black
/// background. setForItemInstance fills or blanks the name, equip type, gold value and icon. It
/// colours the name from s_itemQuality, indexed by the raw quality value with no offset.
/// setIsSelected switches the background between red and black. A button press reports view.tag to
/// delegateVar, so the owner must tag each row to tell rows apart and must set delegateVar before
/// any press.
/// </summary>
public class WQItemDetailedController : UIViewController
{
    public virtual WQItemDetailedController initItemDetailed()
    {
        var nibName = GetType().Name;
        var viewFile = AssetManager.getFilePath( NSString.stringWithFormat("%s", nibName), "nib" );
        var fileName = System.IO.Path.GetFileNameWithoutExtension(viewFile);
        initWithNibNamebundle(fileName, null);
       
        if(this != null)
        {
            view.backgroundColor = UIColor.blackColor;
        }

        return this;
    }
    
    public virtual void setForItemInstance(ItemInstance itemInstance)
    {
        if (itemInstance == null)
        {
            m_itemName.text = string.Empty;
            m_itemEquipType.text = string.Empty;
            m_goldAmount.text = string.Empty;
            m_itemView.setForItemInstance(null);
            return;
        }
        ItemTemplate itemTemplate = itemInstance.getItemTemplate();
        m_itemName.text = itemTemplate.getDisplayName();
        m_itemName.textColor = GlobalMembersMetaGameEnums.s_itemQuality[(int)itemTemplate.getItemQuality()];
        m_itemEquipType.text = (string)(Database.it().getItem(WQCachedTables.eWQTableEquipType, (int)itemTemplate.getEquipType()));
        m_goldAmount.text = NSString.stringWithFormat("%i", itemInstance.getGoldValue());
        m_itemView.setForItemInstance(itemInstance);
    }
    
    public virtual void setIsSelected(bool selected)
    {
        if (selected)
        {
            view.backgroundColor = UIColor.redColor;
        }
        else
        {
            view.backgroundColor = UIColor.blackColor;
        }
    }
    
    public virtual void onButtonPressed(object sender)
    {
        delegateVar.onItemSelected(view.tag);
    }

    private void dealloc()
    {
        m_itemName.release();
        m_itemEquipType.release();
        m_itemView.release();
        m_goldAmount.release();
        m_button.release();

        base.dealloc();
    }

    private ELROREL.UILabel m_itemName;//AutoContainer(StringName)
    private ELROREL.UILabel m_itemEquipType;//AutoContainer(StringName)
    private ELROREL.UILabel m_goldAmount;//AutoContainer(StringName)
    private WQItemView m_itemView;
    private ELROREL.UIButton m_button;//AutoContainer(IBAction:onButtonPressed)

    public WQItemDetailedDelegate delegateVar;
}

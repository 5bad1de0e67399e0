/// <summary>
/// Table cell that shows an item's view and display name, with a backing image that is highlighted
/// while the cell is selected.
/// </summary>
public class WeaponCell : UITableViewCell
{
    private UIImageView m_backing;//IBOutlet
    private WQItemView m_itemView;//IBOutlet
    private ELROREL.UILabel m_weaponName;//IBOutlet


    /// <summary>
    /// The item view is always given the instance, even a null one; the name label changes only for
    /// a non-null instance and otherwise keeps its previous text.
    /// </summary>
    public virtual void setupWithItemInstance(ItemInstance itemInstance)
    {
        m_itemView.setForItemInstance(itemInstance);

        if (itemInstance != null)
        {
            m_weaponName.text = itemInstance.getDisplayName();
        }
    }
    private void dealloc()
    {
        m_backing.release();
        m_itemView.release();
        m_weaponName.release();


        base.dealloc();
    }

    protected override object initWithStylereuseIdentifier(UITableViewCellStyle style, string reuseIdentifier) //INTERNAL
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

        m_backing.highlighted = !(selected == 0);
    }
}

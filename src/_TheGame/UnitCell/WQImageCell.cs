/// <summary>
/// Table cell that shows one image by ID, with an overlay that becomes faintly visible while the
/// cell is selected.
/// </summary>
public class WQImageCell : UITableViewCell
{
    private WQImageView m_runeImage;//IBOutlet
    private UIView m_highlight;//IBOutlet


    /// <summary>
    /// Setting a new image also hides the overlay, so a reused cell starts unhighlighted.
    /// </summary>
    public virtual void setupWithImageID(int imageID)
    {
        m_runeImage.setImageID(imageID);
        m_highlight.alpha = 0.0f;
    }
    private void dealloc()
    {
        m_highlight.release();
        m_runeImage.release();

        base.dealloc();
    }

    protected override object initWithStylereuseIdentifier(UITableViewCellStyle style, string reuseIdentifier) //INTERNAL
    {
        base.initWithStylereuseIdentifier(style, reuseIdentifier);
        if (this != null)
        {
            m_highlight.alpha = 0.0f;
        }
        return this;
    }


    public override void setSelectedanimated(int selected, int animated)
    {
        base.setSelectedanimated(selected, animated);

        // The overlay is at 0.2 opacity while selected and fully hidden otherwise.
        m_highlight.alpha = selected != 0 ? 0.2f : 0.0f;
    }
}

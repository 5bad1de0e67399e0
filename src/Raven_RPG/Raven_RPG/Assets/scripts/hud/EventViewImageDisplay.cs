/// <summary>
/// Shows an image chosen by ID. When Continue is pressed, it sends a null event to the event
/// delegate unless none is set or its action is already committed.
/// </summary>
public class EventViewImageDisplay : EventView
{
    private WQImageView m_imageView;

    public virtual void setupForImageID(int imageID)
    {
        m_imageView.setImageID(imageID);
    }
    
    public virtual void onContinuePressed() 
    {
        if ((m_eventDelegate == null) || m_eventDelegate.isActionCommitted()) 
        {
            return;
        }

        m_eventDelegate.onViewEvent(null);
    }    

    public override void dealloc()
    {
        this.m_imageView.release();
    
    	base.dealloc();
    }
}

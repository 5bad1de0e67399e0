/*
 * Shows a small non-modal popup that slides in from the right edge to announce newly unlocked
 * journal entries, showing either one entry's page name or a count of several. Callers set the
 * content with setJournalEntry for one entry or setNotificationCount for several, and then show
 * the popup; show sets a five-second timer that gameUpdate counts down, asking the overlay manager
 * to keep the popup shown each frame until it runs out. Tapping the popup opens the matching page
 * in the journal overlay.
 */
using System;
using UnityEngine;

public class OverlayJournalNotification : OverlayComponent
{
    private enum eJounalNotificationViewType
    {
        eJournalNotificationViewSingle,
        eJournalNotificationViewMulti,
        eJournalNotificationViewLast
    }

    /// <summary>
    /// Sorted by tag on setup so index 0 is the single-entry view and index 1 the multi-entry view,
    /// matching eJounalNotificationViewType.
    /// </summary>
    NSArray<UIView> m_notificationViewArray;
    ELROREL.UILabel m_notificationCountLabel;
    ELROREL.UILabel m_journalEntryNameLabel;

    JournalEntry m_entry;
    float m_visibilityTimer;
    int m_notificationCount;

    public OverlayJournalNotification()
    {
    }

    public override bool IsModal()
    {
        return false;
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            name = "OverlayJournal";
            showAnimation = OverlayAnimation.eOverlayAnimationSlideFromRight;
            hideAnimation = OverlayAnimation.eOverlayAnimationSlideFromRight;
            showAnimationDuration = 0.5f;
            hideAnimationDuration = 0.5f;

            // Start position only; show recomputes it on each showing from whether a dungeon is
            // active.
            targetTransform = new Vector2((m_coreView.bounds.size.width + UIViewController.getFullscreenExtraHalfWidth()) - this.view.bounds.size.width, m_coreView.bounds.size.height - (1.6f * this.view.bounds.size.height));
            isPortrait = false;
            m_entry = null;
            m_visibilityTimer = 0.0f;
            m_notificationCount = 0;

            if (m_notificationViewArray != null)
            {
                m_notificationViewArray.Sort(UIView.compareTag);
            }
        }
        return this;
    }

    /// <summary>
    /// Switches to the multi-entry view; the count decides which page a tap opens.
    /// </summary>
    public virtual void setNotificationCount(int newCount)
    {
        m_notificationCount = newCount;
        m_notificationCountLabel.setText(NSString.stringWithFormat("%i",new object[]{newCount}));
        m_notificationViewArray.objectAtIndex((int)eJounalNotificationViewType.eJournalNotificationViewSingle).setAlpha(0.0f);
        m_notificationViewArray.objectAtIndex((int)eJounalNotificationViewType.eJournalNotificationViewMulti).setAlpha(1.0f);
    }
    
    /// <summary>
    /// Resets the count to one and shows the single-entry view; show later puts this entry's page
    /// name in the label.
    /// </summary>
    public virtual void setJournalEntry(JournalEntry entry)
    {
        m_entry = entry;
        m_notificationCount = 1;
        if (m_notificationViewArray != null)
        {
            m_notificationViewArray.objectAtIndex((int)eJounalNotificationViewType.eJournalNotificationViewSingle).setAlpha(1.0f);
            m_notificationViewArray.objectAtIndex((int)eJounalNotificationViewType.eJournalNotificationViewMulti).setAlpha(0.0f);
        }
    }
    
    /// <summary>
    /// Zeroing the timer stops gameUpdate from showing the popup again. With several entries a
    /// fixed page ID is opened; with one, its own page opens and the entry is marked read.
    /// </summary>
    public virtual void onNotificationTapped()
    {
        m_visibilityTimer = 0.0f;
        if (m_notificationCount > 1)
        {
            OverlayJournal overlay = (OverlayJournal)OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
            overlay.showJournalPageWithPageID(192);
        }else{
            OverlayJournal overlay = ((OverlayJournal)OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal));
            overlay.showJournalPageWithPageID(m_entry.getPageID());
            m_entry.setRead();
        }
    }
    
    public override void dealloc()
    {
        m_notificationViewArray.release();
        m_notificationCountLabel.release();
        m_journalEntryNameLabel.release();
        base.dealloc();
    }

    /// <summary>
    /// In a dungeon the popup sits low on the screen, 1.6 view heights above the bottom; elsewhere
    /// it is centred vertically. In both cases it starts just beyond the right edge, widened by the
    /// fullscreen extra half width, and slides in by its own width.
    /// </summary>
    public override void show()
    {
        base.show();
        float extraEdge = UIViewController.getFullscreenExtraHalfWidth();
        if (Dungeon.isActive())
        {
            initialTransform = new Vector2((m_coreView.bounds.size.width + extraEdge), (m_coreView.bounds.size.height - (1.6f * view.bounds.size.height)));
            targetTransform = new Vector2((m_coreView.bounds.size.width + extraEdge) - view.bounds.size.width, m_coreView.bounds.size.height - (1.6f * view.bounds.size.height));
        }else{
            initialTransform = new Vector2((m_coreView.bounds.size.width + extraEdge), (m_coreView.bounds.size.height - view.bounds.size.height) / 2);
            targetTransform = new Vector2((m_coreView.bounds.size.width + extraEdge) - view.bounds.size.width, (m_coreView.bounds.size.height - view.bounds.size.height) / 2);
        }
        
        m_visibilityTimer = 5.0f;
        if (m_notificationCount == 1)
        {
            m_journalEntryNameLabel.setText(m_entry.getPageName());
        }
    }

    /// <summary>
    /// A zero timer means nothing to show; when the timer reaches zero it is clamped to zero and
    /// the popup is no longer shown again.
    /// </summary>
    public override void gameUpdate(float timeStep)
    {
        if (m_visibilityTimer == 0.0f)
        {
            return;
        }
        m_visibilityTimer -= timeStep;
        if (m_visibilityTimer <= 0.0f)
        {
            m_visibilityTimer = 0.0f;
            return;
        }
        // While a dungeon is active and not idle, the remaining time is capped at two seconds, so
        // the popup leaves sooner during action.
        if (Dungeon.isActive() && !Dungeon.it().isIdle() && m_visibilityTimer > 2.0f)
        {
            m_visibilityTimer = 2.0f;
        }
        OverlayManager.it().showComponent(OverlayComponentType.eOverlayJournalNotification);
    }
}

/*
 * Builds and maintains a tree of journal entries loaded from the JournalContents table, where each
 * entry records whether it is hidden, read, auto-awarded and progress-tracked, plus counts of its
 * children. The constructor recurses through parent_id links, so creating one entry loads its
 * whole subtree. State moves along the tree in fixed directions: unlock and setUnread climb
 * through the parents, unlockRecursive descends, and setRead climbs only while every child of the
 * current entry is read. updateProgress keeps each parent's unlocked child count in step after a
 * visibility change.
 */
using ExtensionMethods;
public class JournalEntry
{
    JournalEntry m_parent;
    JournalEntryList m_children = new JournalEntryList();
    NSDictionary m_dictionary;
    string m_name;
    /// <summary>
    /// m_childCount counts every child, m_unlockableChildCount only children with track_progress
    /// set, and m_unlockedChildCount those of them that are also visible.
    /// </summary>
    int m_id, m_pageID, m_depth, m_childCount, m_unlockableChildCount, m_unlockedChildCount;
    /// <summary>
    /// Packs the four boolean properties declared at the end of the class, one bit each.
    /// </summary>
    public int m_flags;

    /// <summary>
    /// Depth is the caller's depth plus one for each level, so entries directly under the one built
    /// first get depth+1.
    /// </summary>
    public JournalEntry(JournalEntry parent, int entryID, int depth)
    {
        m_parent = parent;
        m_dictionary = null;
        m_name = null;
        m_id = entryID;
        m_pageID = 0;
        m_depth = depth;
        m_childCount = 0;
        m_unlockableChildCount = 0;
        m_unlockedChildCount = 0;
        m_flags = 0;
        m_showProgress = false;
        // Entries start hidden and read; a later step makes one visible if it is auto-awarded or
        // if any child is visible.
        m_hidden = true;
        m_read = true;
        m_autoAward = false;

        // Assumes a JournalContents row exists for entryID, since row 0 of the result is read
        // without a count check.
        SQLResult contentsResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM JournalContents WHERE id=%i",entryID)));
        m_dictionary = contentsResult.getSQLRow(0);
        m_name = Localisation.GetLocalisedString(((string)m_dictionary.objectForKey("display_name")));
        
        // Auto-awarded entries are visible as soon as they are built, with no unlock call and no
        // achievement event.
        if(m_dictionary.objectForKey("auto_award").intValue() != 0)
        {
            m_autoAward = true;
            m_hidden = false;
        }

        if (m_dictionary.objectForKey("track_progress").intValue() != 0)
        {
            m_showProgress = true;
        }
        
        m_pageID = m_dictionary.objectForKey("page_id").intValue();

        // subpage_order fixes the order of m_children, which is also the order rows appear in the
        // journal table.
        SQLResult childrenResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT id FROM JournalContents WHERE parent_id=%i ORDER BY subpage_order",entryID)));
        int childRowCount = childrenResult.getRowCount();
        for(int i=0;i<childRowCount;i++)
        {
            // The child's constructor runs its own child query, so the whole subtree is built
            // depth-first before this loop continues.
            JournalEntry childEntry = new JournalEntry(this, childrenResult.intForColumnIndex(i, 0), depth+1);
            m_children.Add(childEntry);
            m_childCount++;
            // Only progress-tracked children enter the unlockable and unlocked counts; a visible
            // child without track_progress is left out of both.
            if(childEntry.getShowProgress())
            {
                m_unlockableChildCount++;
                if(!childEntry.getHidden())
                {
                    m_unlockedChildCount++;
                }
            }

            // A single visible child is enough to make this entry visible, so a visible leaf
            // reveals every ancestor built above it.
            if(!childEntry.getHidden())
            {
                m_hidden = false;
            }
        }
    }

    /// <summary>
    /// Releases this entry's row dictionary and then disposes every non-null child, freeing the
    /// subtree from the top down.
    /// </summary>
    public virtual void Dispose()
    {
        m_dictionary.release();
        foreach (JournalEntry child in m_children)
        {
            if (child != null)
            {
                child.Dispose();
            }
        }
    }

    public string getName()
    {
        return m_name;
    }

    /// <summary>
    /// Character sheet pages take their title from the sheet's localised display name; every other
    /// page type falls back to the entry's own localised name.
    /// </summary>
    public string getPageName()
    {
        SQLResult query = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT page_type,character_sheet_id FROM JournalPages WHERE id=%i", m_pageID)));
        WQJournalPage pageType = (WQJournalPage)query.intForColumnIndex(0, 0);
        int pageContentID = query.intForColumnIndex(0, 1);
        switch (pageType)
        {
            case WQJournalPage.eWQJournalPageCharacterSheet:
                SQLResult sheetQuery = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT display_name FROM CharacterSheets WHERE id=%i", pageContentID)));
                return Localisation.GetLocalisedString(sheetQuery.stringForColumnIndex(0, 0));
            default:
                break;
        }
        return getName();
    }

    public int getID()
    {
        return m_id;
    }

    public int getChildCount()
    {
        return m_childCount;    
    }

    public int getUnlockedChildCount()
    {
        return m_unlockedChildCount;
    }

    public int getUnlockableChildCount()
    {
        return m_unlockableChildCount;
    }

    public int getDepth()
    {
        return m_depth;
    }

    public int getPageID()
    {
        return m_pageID;
    }

    public bool getHidden()
    {
        return m_hidden;
    }

    public bool getShowProgress()
    {
        return m_showProgress;
    }

    public bool getAutoAward()
    {
        return (m_autoAward);
    }

    /// <summary>
    /// Returns at once for an entry that is already visible, so repeat calls fire no second
    /// achievement event.
    /// </summary>
    public void unlock()
    {
        if (m_hidden == false)
        {
            return;
        }
        m_hidden = false;
        // Recounts this entry's progress and then each ancestor's, so the parent counts see the
        // change before the ancestor unlocks below.
        updateProgress();

        if (m_parent != null)
        {
            // Each hidden ancestor is unlocked in turn through the same method, so ancestors fire
            // their events before this entry fires its own.
            if (m_parent.getHidden())
            {
                m_parent.unlock();
            }
        }

        AchievementManager.it().eventTriggered(eAchievementEvent.eJournalUnlock, getID());
    }
    
    /// <summary>
    /// Unhides the whole subtree without firing events; children are unhidden before this entry
    /// recounts, so the count sees them all.
    /// </summary>
    public void unlockRecursive()
    {
        m_hidden = false;
        
        foreach (JournalEntry child in m_children)
        {
            child.unlockRecursive();
        }
        
        // Passing false stops the recount at this entry; ancestors above keep their old counts and
        // their hidden flag.
        updateProgress(false);
    }

    /// <summary>
    /// Marks this entry and every ancestor up to the root unread.
    /// </summary>
    public void setUnread()
    {
        m_read = false;
        if (m_parent != null)
        {
            m_parent.setUnread();
        }

    }

    /// <summary>
    /// An entry counts as read only when all its children are; if one child is still unread, the
    /// walk stops here. For example, a parent with unread children A and B stays unread after
    /// A.setRead, and only becomes read after B.setRead.
    /// </summary>
    public void setRead()
    {
        m_read = true;
        foreach (JournalEntry child in m_children)
        {
            if (child.getRead() == false)
            {
                m_read = false;
                return;
            }
        }
        if (m_parent != null)
        {
            m_parent.setRead();
        }
    }

    public bool getRead()
    {
        return m_read;
    }

    public JournalEntry getParent()
    {
        return m_parent;
    }

    public void generateListOfUnlockedChildren(JournalEntryList list)
    {
        foreach (JournalEntry child in m_children)
        {
            if (child.getHidden() == true)
            {
                continue;
            }
            list.Add(child);
        }
    }

    public JournalEntryList getChildren()
    {
        return m_children;
    }

    /// <summary>
    /// With updateParent true the recount runs up to the root; unlockRecursive passes false to keep
    /// it local.
    /// </summary>
    private void updateProgress(bool updateParent = true)
    {
        // Hidden entries and leaves keep their counts but still pass the update upward.
        if (m_hidden || m_children.empty())
        {
            if (m_parent != null && updateParent)
            {
                m_parent.updateProgress();
            }
            return;
        }

        // Only m_unlockedChildCount is recomputed; m_unlockableChildCount keeps the value set by
        // the constructor.
        m_unlockedChildCount = 0;
        foreach (JournalEntry child in m_children)
        {
            if (!child.getShowProgress() || child.getHidden())
            {
                continue;
            }
            m_unlockedChildCount++;
        }
        if (m_parent != null && updateParent)
        {
            m_parent.updateProgress();
        }
    }

    /// <summary>
    /// Bit 0 of m_flags; m_hidden, m_read and m_autoAward below use bits 1, 2 and 3.
    /// </summary>
    public bool m_showProgress
    {
        get { return (m_flags & (1 << 0)) != 0; }
        // Clears the bit and then ORs the new value in, so the other bits are kept; with m_flags
        // 0b0101, setting m_hidden true gives 0b0111.
        set { m_flags &= ~(1 << 0); m_flags |= (value ? 1 : 0) << 0; }
    }
    
    public bool m_hidden
    {
        get { return (m_flags & (1 << 1)) != 0; }
        set { m_flags &= ~(1 << 1); m_flags |= (value ? 1 : 0) << 1; }
    }

    public bool m_read
    {
        get { return (m_flags & (1 << 2)) != 0; }
        set { m_flags &= ~(1 << 2); m_flags |= (value ? 1 : 0) << 2; }
    }

    public bool m_autoAward
    {
        get { return (m_flags & (1 << 3)) != 0; }
        set { m_flags &= ~(1 << 3); m_flags |= (value ? 1 : 0) << 3; }
    }
}

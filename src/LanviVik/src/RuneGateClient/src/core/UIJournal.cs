using System;
using ExtensionMethods;

public class Journal
{
    #region Singleton
    private static Journal s_singleton = null;
    public static int s_refCount;

    public static Journal initialise()
    {
        if (s_singleton == null)
        {
            s_singleton = new Journal();
        }
        s_singleton.addReference();
        return s_singleton;
    }

    public static void destroy(int forced = 0)
    {
        s_singleton.removeReference(1);
        if ((s_singleton.getReferenceCount() == 0) || (forced != 0))
        {
            if (s_singleton != null)
            {
                ((Journal)s_singleton).Dispose();
            }
            s_singleton = null;
        }
    }

    public static Journal it()
    {
        return s_singleton;
    }

    public static bool isActive()
    {
        return s_singleton != null;
    }
    #endregion
    private NSMutableArray m_unlockArray;	//The list of page IDs the player have unlocked so far.
    private JournalEntry m_toc;		//Table of contents - the root of the journal entry tree
    private JournalEntry[] m_allEntriesArray;	//All journal content, indexed by content ID.
    private int m_pendingNotificationCount; //Number of journal updates to show (the player can unlock multiple pages with a single action)
    private int m_entryCount;	//Total number of entries that we have (possibly) loaded and assigned to the system 
    private int m_unlockableEntryCount;	//(Static) number of leaf entries with progress shown, still hidden at load (the divisor in the 'X/Y' progress label)
    private int m_unlockedEntryCount;	//(Dynamic) number of those entries the player have unlocked so far (the dividend in the 'X/Y' progress label)
    private bool m_silentMode;	//When on, unlocks don't notify the player
    public Journal()
    {
        m_unlockArray = null;
        m_toc = null;
        m_pendingNotificationCount = 0;
        m_entryCount = 0;
        m_unlockableEntryCount = 0;
        m_unlockedEntryCount = 0;
        m_silentMode = false;
        //Build JournalEntry objects from the database
        m_toc = new JournalEntry(null, 0, 0);

        //Create a journal SQL contents entry for each possible row
        SQLResult idsResult = new SQLResult(Database.it().queryDatabase("SELECT id FROM JournalContents WHERE id>0"));
        // The array has one slot more than the id in the last row, so entries can be read by id.
        // For example, a last id of 57 gives 58 slots, 1 to 57. Slot 0 belongs to the root and is
        // never filled.
        m_entryCount = idsResult.intForColumnIndex(idsResult.getRowCount() - 1, 0) + 1;	//n+1 (possibly unused) as we do array[id] access for convenience
        m_allEntriesArray = new JournalEntry[m_entryCount];

        int loadedEntriesCount = addEntryAndChildrenToVector(m_toc, m_allEntriesArray);
        //Iterate and count number of unlockable entries
        for (int i = 1; i < m_entryCount; ++i)
        {
            JournalEntry entry = m_allEntriesArray[i];
            if (entry == null || (entry.getChildCount() != 0))
            {
                continue;
            }
            if (!entry.getShowProgress() || !entry.getHidden())
            {
                continue;
            }

            ++m_unlockableEntryCount;
        }
    }

    protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    public void addReference()
    {
        s_refCount++;
    }

    public int getReferenceCount()
    {
        return s_refCount;
    }

    public virtual void Dispose()
    {
        m_allEntriesArray = null;

        if (m_unlockArray != null)
        {
            m_unlockArray.release();
        }
        if (m_toc != null)
        {
            m_toc.Dispose(); //Recurses tree
        }
    }

    /// <summary>
    /// This must run before unlockWithPageID, which appends to m_unlockArray. A null argument is
    /// replaced by an empty array.
    /// </summary>
    public void loadUnlockArray(NSMutableArray unlockArray)
    {
        if (unlockArray == null)
        {
            unlockArray = new NSMutableArray();
        }

        m_unlockArray = unlockArray;

        //Iterate our unlocked entries and unlock them
        foreach (ValueType item in unlockArray)
        {
            // Saved pages are unlocked without notifications or unread marks, and they are not
            // appended to the array again.
            unlockInternal(item.intValue());
        }

        OverlayJournal journalOverlay = (OverlayJournal)OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
        if (journalOverlay != null)
        {
            journalOverlay.loadHeaders();
        }
    }

    public NSArray getUnlockArray()
    {
        return m_unlockArray;
    }

    //	Calls `JournalEntry::unlock` on the corresponding entries for the passed in page ID.
    public void unlockWithPageID(int pageID, bool notifyPlayer = true, bool forceUnlock = false, bool requireUnlockedParent = false)
    {
        NSMutableDictionary dungeonMap = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
        DictionaryValueItem isTutorialDungeon = dungeonMap.objectForKey("is_tutorial_dungeon");
        // Unlocks are ignored in the tutorial dungeon unless forceUnlock is set.
        if (!forceUnlock && isTutorialDungeon.boolValue())
        {
            return;
        }

        notifyPlayer = notifyPlayer && !m_silentMode;
        //Query the database so we can locate the entry to unlock and iterated through
        SQLResult result = new SQLResult(Database.it().queryDatabase(
            NSString.stringWithFormat("SELECT * FROM JournalContents WHERE page_id=%i", pageID)));
        if (result.getRowCount() == 0)
        {
            return;
        }

        // Several content rows can share one page id, and each is handled separately.
        int count = result.getRowCount();
        for (int i = 0; i < count; ++i)
        {
            int journalContentID = result.intForColumnIndex(i, 0);

            JournalEntry entry = m_allEntriesArray[journalContentID];
            if (entry == null)
            {
                continue;
            }
            if (requireUnlockedParent && entry.getParent() != null && (entry.getParent().getHidden()))
            {
                continue;
            }
            if (!entry.getHidden() && !forceUnlock) //If the entry isn't hidden, we dont send notifications - also IMPORTANT m_unlockArray won't be modified!
            {
                continue;
            }

            OverlayJournal journalOverlay = (OverlayJournal)OverlayManager.it().getComponent(OverlayComponentType.eOverlayJournal);
            if (journalOverlay != null)
            {
                journalOverlay.onEntryUnlocked();
            }

            if (notifyPlayer)
            {
                //Dont show the notification yet, prepare (and later show) in the `showUnlockNotification` method
                ++m_pendingNotificationCount;

                //If we have a single entry we can show it in the default way
                OverlayJournalNotification journalNotification = (OverlayJournalNotification)OverlayManager.it().getComponent(
                    OverlayComponentType.eOverlayJournalNotification);
                // The first pending unlock shows that entry. Later unlocks switch the notification
                // to a count, which is shown by showUnlockNotification.
                if (m_pendingNotificationCount == 1)
                {
                    journalNotification.setJournalEntry(entry);
                }
                else
                {
                    journalNotification.setNotificationCount(m_pendingNotificationCount);
                }
            }

            //Mark this entry as unlocked
            if (entry.getHidden())
            {
                entry.setUnread();	//Mark as unread
                if (entry.getChildCount() == 0 && entry.getShowProgress()) //Update the progress counter if its a leaf with unlockable progress
                {
                    ++m_unlockedEntryCount;
                }
            }
            entry.unlock();
            // The page id is appended once per matching entry, so a page with several entries, or
            // a forced repeat, adds it more than once.
            m_unlockArray.addObject(pageID);
        }
    }

    //Show a notification with everything pending from unlockWithPageID.
    public void showUnlockNotification()
    {
        if (m_pendingNotificationCount == 0)
        {
            return;
        }
        // The count is reset before showing, so the next unlock starts a single-entry notification
        // again.
        m_pendingNotificationCount = 0;
        OverlayManager.it().showComponent(OverlayComponentType.eOverlayJournalNotification);
    }

    public void setSilentMode(bool on)
    {
        m_silentMode = on;
    }

    public JournalEntry getTableOfContents()
    {
        return m_toc;
    }

    //
    //	Query's the database and returns the loaded entry for the passed in page ID, if exactly one matches.
    //
    public JournalEntry getJournalEntryWithPageID(int pageID)
    {
        //Query the database so we can locate the entry
        SQLResult result = new SQLResult(Database.it().queryDatabase(
            NSString.stringWithFormat("SELECT id FROM JournalContents WHERE page_id=%i", pageID)));

        // Returns null when no entry, or more than one entry, uses the page.
        if (result.getRowCount() != 1)
        {
            return null;
        }

        int journalContentID = result.intForColumnIndex(0, 0);

        return m_allEntriesArray[journalContentID];
    }

    // Number of entries that have been unlocked
    public int getUnlockedEntryCount()
    {
        return m_unlockedEntryCount;
    }

    // Total number of unlockable entries
    public int getUnlockableEntryCount()
    {
        return m_unlockableEntryCount;
    }

    // Get the unit progress for this entry; number unlocked / number totals 
    public float getUnitProgressForJournalContentID(int contentID)
    {
        // A missing array or an out-of-range id reports 1.0.
        if (m_allEntriesArray == null || contentID < 0 || contentID >= m_entryCount)
        {
            return 1.0f;
        }

        float fUnlockables = m_allEntriesArray[contentID].getUnlockableChildCount();
        float fUnlocked = m_allEntriesArray[contentID].getUnlockedChildCount();

        // For example, 3 unlocked out of 4 gives 0.75. With no unlockable children, the float
        // division gives NaN (0/0) rather than throwing.
        return fUnlocked / fUnlockables;
    }

    //
    //	Debug: sets every entry as unlocked
    //
    public void DEBUG_unlockAllPages()
    {
        for (int i = 1; i < m_entryCount; ++i)
        {
            if (m_allEntriesArray[i] == null || (m_allEntriesArray[i].getPageID() == 0))
            {
                continue;
            }
            // This goes through unlockInternal, so the unlock array is not updated.
            unlockInternal(m_allEntriesArray[i].getPageID());
        }
    }

    //
    //	Stores an entry and its children by ID, returns the number of entries stored
    //
    private int addEntryAndChildrenToVector(JournalEntry entry, JournalEntry[] entriesArray)
    {
        int id = entry.getID();
        // The root has id 0 and is neither stored nor counted, but its children are visited depth
        // first.
        int count = (id != 0) ? 1 : 0;

        if (id != 0)
        {
            entriesArray[id] = entry;
        }
        JournalEntryList children = entry.getChildren();
        foreach (JournalEntry child in children)
        {
            count += addEntryAndChildrenToVector(child, entriesArray);
        }

        return count;
    }

    //Subcall that does everything but put the Page ID on the unlock list, this is used from loadUnlockArray and DEBUG_unlockAllPages
    private void unlockInternal(int pageID)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(
            NSString.stringWithFormat("SELECT * FROM JournalContents WHERE page_id=%i", pageID)));
        if (result.getRowCount() == 0)
        {
            return;
        }

        int count = result.getRowCount();
        for (int i = 0; i < count; ++i)
        {
            int journalContentID = result.intForColumnIndex(i, 0);

            JournalEntry entry = m_allEntriesArray[journalContentID];
            // Entries that are already visible are skipped, so the progress counter is not raised
            // twice.
            if (entry != null && entry.getHidden())
            {
                entry.unlock();	//but do not mark as unread
                if (entry.getChildCount() == 0 && entry.getShowProgress()) //Update the progress counter if its a leaf with unlockable progress
                {
                    ++m_unlockedEntryCount;
                }
            }
        }
    }
}

public class JournalContentsCell : UITableViewCell
{
    private UIView m_seperatorView;
    private UIView m_backingView;
    public UIView m_highlightView;
    private ELROREL.UILabel m_nameLabel;
    private ELROREL.UILabel m_unreadLabel;
    private ELROREL.UILabel m_progressLabel;
    private JournalEntry m_journalEntry; //Treated as only a weak reference
    private float originalWidth;	//0 is used as the flag for unset
    private float originalOrigin;

    public virtual void initialiseWithJournalEntry(JournalEntry entry)
    {
        m_nameLabel.setText(entry.getName());
        {
            CGRect propRect = m_nameLabel.frame;

            if (originalWidth == 0.0f)
            {
                originalWidth = propRect.size.width;
                originalOrigin = propRect.origin.x;
            }

            propRect.origin.x = 15 * entry.getDepth();
            // The indent is 15 points per depth level, and the width shrinks to keep the right
            // edge fixed. For example, a width of 200, an origin of 10 and a depth of 2 give x=30
            // and width 180, so the right edge stays at 210.
            propRect.size.width = originalWidth - ((15 * entry.getDepth()) - originalOrigin);
            m_nameLabel.setFrame(propRect);
        }

        // The "X/Y" label is only shown while some unlockable children are still hidden.
        if (entry.getShowProgress() && entry.getUnlockedChildCount() < entry.getUnlockableChildCount())
        {
            m_progressLabel.alpha = 1.0f;
            m_progressLabel.setText(NSString.stringWithFormat("%i/%i", entry.getUnlockedChildCount(), entry.getUnlockableChildCount()));
        }
        else
        {
            m_progressLabel.alpha = 0.0f;
        }

        m_unreadLabel.setAlpha(entry.getRead() ? 0.0f : 1.0f);

        // The normal title colour is taken from the progress label and the highlight colour from
        // the unread label, so both come from the nib.
        m_nameLabel.setTextColor(m_progressLabel.textColor);
        m_nameLabel.setAlpha(1.0f);

        m_journalEntry = entry;
    }

    public virtual void setUnreadMarkerVisible(bool on)
    {
        m_unreadLabel.setAlpha(on ? 1.0f : 0.0f);
    }

    public virtual void setSeperatorEnabled(bool on)
    {
        m_seperatorView.setAlpha(on ? 1.0f : 0.0f);
    }

    public virtual void setBackingEnabled(bool on)
    {
        m_backingView.setAlpha(on ? 1.0f : 0.0f);
    }

    public virtual void setTitleHighlighted(bool highlighted)
    {
        if (highlighted)
        {
            m_nameLabel.setTextColor(m_unreadLabel.textColor);
        }
        else
        {
            m_nameLabel.setTextColor(m_progressLabel.textColor);
        }
        m_nameLabel.setAlpha(1.0f);
    }

    public virtual JournalEntry getJournalEntry()
    {
        return m_journalEntry;
    }

    public JournalContentsCell init()
    {
        NSArray objects = NSBundle.mainBundle().loadNibNamedowneroptions(AssetManager.getDeviceFilename(
            "JournalContentsCell", "nib"), this, null);
        JournalContentsCell cell = (JournalContentsCell)objects.objectAtIndex(0);

        if (cell != null)
        {
            // When the nib supplies a cell, this object is released and the nib's cell is returned
            // instead. Otherwise this object is returned.
            release();

            //Selection is disabled
            cell.selectionStyle = UITableViewCellSelectionStyle.None;

            //Update display text
            cell.m_unreadLabel.setText("!");

            return cell;
        }

        return this;
    }

    private void dealloc()
    {
        m_seperatorView.release();
        m_backingView.release();
        m_nameLabel.release();
        m_unreadLabel.release();
        m_progressLabel.release();
        base.dealloc();
    }
}

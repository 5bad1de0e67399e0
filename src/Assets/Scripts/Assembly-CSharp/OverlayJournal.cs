/*
 * Shows the journal's table of contents as a collapsible table and opens pages in a
 * JournalPageTalentView. The table rows are a flat list, m_entries, built from the tree of journal
 * entries: each visible entry is followed directly by its visible children when it appears in
 * m_expandedEntries, so expanding inserts rows after the entry and collapsing removes them.
 * loadHeaders rebuilds that list from the table of contents, expanding unread branches and the
 * branch of the page being viewed, and the table callbacks read and change it. A bit set in
 * m_displayFlags tracks whether the contents or a page is showing; while any bit is set,
 * gameUpdate keeps the game paused and the overlay shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GlobalMembersOverlayJournal
{
    /// <summary>
    /// Zero until the first overlay is set up; after that every table uses the height of the cell
    /// loaded then.
    /// </summary>
    internal static float s_rowHeight;
    /// <summary>
    /// Appends each visible child in order, each expanded child directly followed by its own rows,
    /// matching the row order the table shows. For example, with root children A and B and only A
    /// expanded, the list becomes A, A's children, B.
    /// </summary>
    internal static void addChildEntries(List<JournalEntry> entries, IList<JournalEntry> expanded, JournalEntry entry)
    {
        JournalEntryList childListToAdd = new JournalEntryList();
        entry.generateListOfUnlockedChildren(childListToAdd);
        foreach (var childEntry in childListToAdd)
        {
            entries.Add(childEntry);
            if (expanded.Contains(childEntry))
            {
                addChildEntries(entries, expanded, childEntry);
            }
        }
    }
}

public class OverlayJournal : OverlayComponent, UITableViewDataSource, UITableViewDelegate
{
    /// <summary>
    /// Bit flags combined in m_displayFlags; eJournalHidden is zero, meaning no bit set.
    /// </summary>
    private enum eJournalFlags
    {
        eJournalHidden = 0 << 0,
        eJournalShowingToC = 1 << 0,
        eJournalShowingPage = 1 << 1,
        eJournalShowingPopup = 1 << 2
    }
    
    ELROREL.UILabel m_completionLabel;
    UITableView m_tableView;
    UIView m_tocView;
    public JournalPageTalentView m_talentView;
    float m_popupTimer;
    int m_displayFlags;
    /// <summary>
    /// Set by onEntryUnlocked and cleared when the journal is next shown.
    /// </summary>
    bool m_dirty;

    JournalEntryList m_entries = new JournalEntryList();
    JournalEntryList m_expandedEntries = new JournalEntryList();
    /// <summary>
    /// Set only while a selection reloads the table under controller input, so that reload moves
    /// focus to the selected row.
    /// </summary>
    JournalEntry entryToHighlight;
    UIView m_highlightView;

    public OverlayJournal()
    {
    }

    public void tableViewRememberLastSelected(GameObject go)
    {
        m_talentView.m_mechanicDescriptionLabelDragger.unityWidget.GetComponent<KeyNavColourChange>().onLeft = go;
    }
    
    public Type getTableCellAttachmentType()
    {
        return typeof(UIJournalCellAttachment);
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        // The row height is read from the first object in the cell nib only while it is zero, so
        // the nib is loaded at most once unless it holds no objects.
        if (GlobalMembersOverlayJournal.s_rowHeight == 0)
        {
            string nibName = AssetManager.getDeviceFilename("JournalContentsCell", "nib");
            NSArray nibObjects = NSBundle.mainBundle().loadNibNamedowneroptions(nibName, null, null);
            if (nibObjects.Count > 0)
            {
                UIView someView = (UIView)nibObjects.objectAtIndex(0);
                CGRect frame = someView.bounds;
                GlobalMembersOverlayJournal.s_rowHeight = (float)frame.size.height;
            }
        }

        if (base.initWithViewofType(view, theType) != null)
        {
            name = "OverlayJournal";
            showAnimation = OverlayAnimation.eOverlayAnimationFade;
            hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            showAnimationDuration = 0.5f;
            hideAnimationDuration = 0.5f;

            // Centres the overlay within the core view.
            targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2,(m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);
            isPortrait = false;

            if (m_tableView != null)
            {
                m_tableView.dataSource = this;
                m_tableView.delegateVar = this;
                m_tableView.rowHeight = GlobalMembersOverlayJournal.s_rowHeight;
            }
            
            m_dirty = false;
            if(m_tocView != null){
                m_tocView.alpha = 0.0f;
            }
            
            // Starts with no display bits set, so gameUpdate does not pause the game or show the
            // overlay until showJournal runs.
            m_displayFlags = (int)eJournalFlags.eJournalHidden;
            m_talentView.m_mechanicDescriptionLabelDragger.unityWidget.GetComponent<KeyNavColourChange>().changeableObject = m_highlightView.unityWidget.gameObject;
            m_talentView.m_mechanicDescriptionLabelDragger.unityWidget.GetComponent<KeyNavColourChange>().colour = new Color(1f, 0.5f, 0f, 0.5f);
            
            if(AssetManager.shouldUsePhoneUI()){
                m_completionLabel.unityWidget.GetComponent<UILabel>().fontSize = 18;
            }
        }
        return this;
    }

    /// <summary>
    /// Starts from a fully collapsed list and then expands unread branches, so any earlier
    /// expansion the player made is lost.
    /// </summary>
    public virtual void loadHeaders()
    {
        m_entries.clear();
        JournalEntry tableOfContentsEntry = Journal.it().getTableOfContents();
        m_expandedEntries.clear();
        GlobalMembersOverlayJournal.addChildEntries(m_entries, m_expandedEntries, tableOfContentsEntry);
        
        // After an expansion, i is set back to the entry's index so the loop walks into the rows
        // just inserted and can expand unread children in turn.
        for (int i = 0; i < m_entries.Count; i++)
        {
            JournalEntry thisEntry = m_entries[i];
            if (thisEntry.getRead() || thisEntry.getChildCount() == 0)
            {
                continue;
            }
            JournalEntryList unlockedChildren = new JournalEntryList();
            thisEntry.generateListOfUnlockedChildren(unlockedChildren);
            if (unlockedChildren.empty())
            {
                continue;
            }

            if (!m_expandedEntries.Contains(thisEntry))
            {
                expandJournalEntry(thisEntry);
            }
            i = m_entries.IndexOf(thisEntry);
        }

        // Reopens the path to the page on show, so the entry of the current page is visible in the
        // list.
        int pageID = 0;
        if (m_talentView != null)
        {
            pageID = m_talentView.getPageID();
        }
        JournalEntry viewingEntry = null;
        if (pageID != 0)
        {
            viewingEntry = Journal.it().getJournalEntryWithPageID(pageID);
            if (viewingEntry != null)
            {
                // Collects the viewed entry and its ancestors, nearest first; the chain is assumed
                // to be at most six entries long, root included.
                JournalEntry[] entries = new JournalEntry[6];
                int entryCount = 0;
                for (JournalEntry parentEntry = viewingEntry; parentEntry != null; parentEntry = parentEntry.getParent())
                {
                    entries[entryCount] = parentEntry;
                    entryCount++;
                }
                // Walks from the root down, so each ancestor is expanded and its children are in
                // m_entries before the next level is checked with Contains.
                for (int i = entryCount - 1; i >= 0; i--)
                {
                    JournalEntry thisEntry = entries[i];
                    if (thisEntry.getChildCount() == 0)
                    {
                        continue;
                    }

                    if (!m_expandedEntries.Contains(thisEntry) && m_entries.Contains(thisEntry))
                    {
                        expandJournalEntry(thisEntry);
                    }
                }
            }
        }
        
        
        if (m_tableView != null)
        {
            if (viewingEntry != null)
            {
                m_tableView.scrollToRowAtIndexPathatScrollPositionanimated(NSIndexPath.indexPathWithIndex(viewingEntry.getID()), UITableViewScrollPosition.Middle, false);
            }
            m_tableView.reloadData();
        }
    }

    /// <summary>
    /// Once any display bit is set this runs every frame, pausing the game and re-showing the
    /// overlay until Escape or joystick button 1 clears the bits.
    /// </summary>
    public override void gameUpdate(float timeStep)
    {
        if (!m_entries.empty())
        {
            // A journal that is no longer active empties the list, so the table shows no rows and
            // this update does nothing more.
            if (!Journal.isActive())
            {
                m_entries.clear();
                m_tableView.reloadData();
            }
            else if (m_displayFlags != (int)eJournalFlags.eJournalHidden)
            {
                if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1)){
                    onBackTapped();
                }else{
                    GameControl.it().pauseGame();
                    OverlayManager.it().showComponent(OverlayComponentType.eOverlayJournal);
                }
            }
        }
    }
    
    /// <summary>
    /// Rebuilds the list, then replaces all display bits with ToC alone, which drops the page bit.
    /// </summary>
    public virtual void showJournal()
    {
        loadHeaders();
        if (m_dirty)
        {
            m_dirty = false;
        }
        m_displayFlags = (int)eJournalFlags.eJournalShowingToC;
        m_tocView.alpha = 1.0f;

        // The count line is hidden once every unlockable entry is unlocked, otherwise it shows
        // unlocked and unlockable counts with a localised word.
        if(Journal.it().getUnlockedEntryCount() == Journal.it().getUnlockableEntryCount()){
            m_completionLabel.setAlpha(0.0f);
        }else{
            m_completionLabel.setText(NSString.stringWithFormat("%i / %i %",new object[]{Journal.it().getUnlockedEntryCount(), Journal.it().getUnlockableEntryCount(), Localisation.GetLocalisedString("LOC_COLLECTED")}));
            m_completionLabel.setAlpha(1.0f);
        }
        CGPoint point = new CGPoint();
        point.x = 0;
        point.y = 0;
        m_tableView.SetScrollOffset(new Vector2((float)point.x, (float)point.y));
    }
    
    /// <summary>
    /// The page is set up before showJournal, so loadHeaders reads the new page ID and expands the
    /// path to its entry.
    /// </summary>
    public virtual void showJournalPageWithPageID(int pageID)
    {
        m_talentView.setupForPage(pageID);
        if (m_displayFlags == (int)eJournalFlags.eJournalHidden)
        {
            showJournal();
        }
        // ORed in, so the ToC bit set by showJournal stays on under the page.
        m_displayFlags |= (int)eJournalFlags.eJournalShowingPage;
    }

    public virtual void onPageDismissed()
    {
        // Clears only the page bit; the contents stay open.
        m_displayFlags &= ~(int)eJournalFlags.eJournalShowingPage;
    }

    public virtual void onEntryUnlocked()
    {
        m_dirty = true;
    }
    
    /// <summary>
    /// Unlocks every page through the journal's debug call, then rebuilds the rows to show them.
    /// </summary>
    public virtual void onUnlockAllEntriesTapped()
    {
        Journal.it().DEBUG_unlockAllPages();
        loadHeaders();
    }

    public virtual int tableViewnumberOfRowsInSection(UITableView tableView, int section)
    {
        return m_entries.size();
    }

    public virtual UITableViewCell tableViewcellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
    {
        JournalContentsCell cell = (JournalContentsCell)tableView.dequeueReusableCellWithIdentifier(GlobalMembersBoardColourAsset.s_journalContentsReuseIdentifier);
        if (cell == null)
        {
            cell = new JournalContentsCell().init();
        }
        cell.setBackgroundColor(UIColor.clearColor);

        // Index position 1 holds the row, after the section at position 0.
        int row = indexPath.indexAtPosition(1);
        // A row past the end of the list gets an empty cell, for example when the list was cleared
        // while the table still asks for rows.
        if (row >= m_entries.size())
        {
            return cell;
        }
        JournalEntry entry = m_entries.at(row);
        if (entry != null)
        {
            cell.initialiseWithJournalEntry(entry);
        }
        // The backing is turned on for odd rows, giving alternating row shading.
        cell.setBackingEnabled(!((row % 2) == 0));        
        if(entry.getRead() == false){
            // An unread entry shows its marker only while collapsed; once expanded, its unread
            // children show their own markers.
            if(!m_expandedEntries.Contains(entry)){
                cell.setUnreadMarkerVisible(true);
            }else{
                cell.setUnreadMarkerVisible(false);
            }
        }else{
            cell.setUnreadMarkerVisible(false);
        }
        // getChildCount includes hidden children, so an entry whose children are all hidden still
        // gets the separator while collapsed.
        if(entry.getChildCount() != 0 && !m_expandedEntries.Contains(entry)){
            cell.setSeperatorEnabled(true);
        }else{
            cell.setSeperatorEnabled(false);
        }
        int viewingPageID = m_talentView.getPageID();
        if (viewingPageID != 0 && viewingPageID == entry.getPageID())
        {
            cell.setTitleHighlighted(true);
        }

        cell.m_highlightView.unityWidget.gameObject.SetActive(entry == entryToHighlight);
        if(entry == entryToHighlight && UICamera.currentScheme == UICamera.ControlScheme.Controller){
            UICamera.selectedObject = cell.unityWidget.gameObject;
        }

        return cell;
    }
    
    public int numberOfSectionsInTableView(UITableView tableView)
    {
        return 1;
    }

    /// <summary>
    /// Entries with visible children toggle open or closed; an entry without them opens its page,
    /// if it has one, and is marked read.
    /// </summary>
    public virtual void tableViewdidSelectRowAtIndexPath(UITableView tableView,NSIndexPath indexPath)
    {
        int row = indexPath.indexAtPosition(1);
        JournalEntry entry = m_entries[row];
        JournalEntryList childrenList = new JournalEntryList();
        entry.generateListOfUnlockedChildren(childrenList);
        if (!childrenList.empty())
        {
            if (!m_expandedEntries.Contains(entry))
            {
                expandJournalEntry(entry);
                m_tableView.flashScrollIndicators();
            }else{
                // The entry leaves the expanded list before closeEntry runs, and closeEntry
                // handles its expanded descendants.
                m_expandedEntries.Remove(entry);
                closeEntry(entry);
            }
        }else{
            if(entry.getPageID() != 0){
                entry.setRead();
                showJournalPageWithPageID(entry.getPageID());
            }
        }
        // The scroll offset is saved before the reload and restored after, so toggling a branch
        // does not move the list.
        Vector2 scrollPos = m_tableView.GetScrollOffset();

        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
        {
            entryToHighlight = entry;
        }
        m_tableView.reloadData();

        m_tableView.SetScrollOffset(scrollPos);
        // Cleared after the reload so later reloads do not move focus again.
        entryToHighlight = null;
    }

    void dealloc()
    {
        m_tableView.release();
        m_tocView.release();
        m_completionLabel.release();
        base.dealloc();
    }

    public override void onAnimationOutFinished()
    {
        base.onAnimationOutFinished();
        m_tocView.alpha = 0.0f;
    }

    /// <summary>
    /// Collapses expanded children first, which removes their rows, so only this entry's direct
    /// children follow it. For example, an entry at index 3 with two visible children, one expanded
    /// with three rows: the recursive call removes the three rows, then two rows from index 4 are
    /// removed.
    /// </summary>
    private void closeEntry(JournalEntry entry)
    {
        JournalEntryList childList = new JournalEntryList();
        entry.generateListOfUnlockedChildren(childList);
        foreach (JournalEntry child in childList)
        {
            if (m_expandedEntries.Contains(child))
            {
                m_expandedEntries.Remove(child);
                closeEntry(child);
            }
        }
        int startIndex = m_entries.IndexOf(entry) + 1;
        if (startIndex < m_entries.count())
        {
            m_entries.RemoveRange(startIndex, childList.Count);
        }
    }

    /// <summary>
    /// Adds the entry as expanded and inserts its visible children straight after it; the entry
    /// must already be in m_entries for the rows to land under it.
    /// </summary>
    private void expandJournalEntry(JournalEntry entry)
    {
        m_expandedEntries.Add(entry);
        JournalEntryList childList = new JournalEntryList();
        entry.generateListOfUnlockedChildren(childList);
        m_entries.InsertRange(m_entries.IndexOf(entry) + 1, childList);
    }

    /// <summary>
    /// Clearing all display bits stops gameUpdate from pausing the game and re-showing the overlay.
    /// </summary>
    void onBackTapped()
    {
        m_displayFlags = (int)eJournalFlags.eJournalHidden;
    }
    
    public UIView tableViewviewForHeaderInSection(UITableView tableView, int section)
    {
        return null;
    }
}

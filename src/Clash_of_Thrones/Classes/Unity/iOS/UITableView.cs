/*
 * Builds a vertically scrolling list on an NGUI table from a data source. reloadData asks the
 * source for the section count, then for each section an optional header, the row count and each
 * cell. Each view is turned into a drag-scrollable widget, given a click and select component, and
 * parented under the table. Widgets are added disabled, and UITableViewAttachment enables them
 * again in its next LateUpdate. Selection and scroll requests find cells in cellsInSections by
 * section and row. While a reposition is still pending, the move is deferred into the table's
 * onReposition callback.
 */
using System;
using UnityEngine;

public class UITableView : UIView
{
    public UITableViewDelegate delegateVar;
    public UITableViewDataSource dataSource;
    
    public UITableViewCellStyle style;
    public string rid;

    public float rowHeight = 1f;
    public UIColor separatorColor;
    
    UITable unityTable;

    /// <summary>
    /// Header view for each section, null where the data source returned none; rebuilt by every
    /// reloadData.
    /// </summary>
    UIView[] headerCells;
    /// <summary>
    /// Cells indexed as [section][row]; an index outside the last reload's counts throws when
    /// selecting or scrolling.
    /// </summary>
    UITableViewCell[][] cellsInSections;

    /// <summary>
    /// Flat list of every cell in creation order, used by setSelected and by
    /// dequeueReusableCellWithIdentifier.
    /// </summary>
    ListHelper<UITableViewCell> cells = new ListHelper<UITableViewCell>();

    /// <summary>
    /// Set by reloadData and cleared when an onReposition callback runs; while it is true, scroll
    /// requests wait for the callback.
    /// </summary>
    bool repositionPending = false;

    /// <summary>
    /// One column makes the NGUI table stack every header and cell in a single vertical run.
    /// </summary>
    public UITableView(UITable table) : base(table.GetComponent<UIPanel>())
    {
        unityTable = table;
        unityTable.columns = 1;
    }

    /// <summary>
    /// Compares references, so only the matching cell is marked selected and all others are
    /// cleared; passing null clears them all.
    /// </summary>
    public void setSelected(UITableViewCell selectedCell)
    {
        foreach (UITableViewCell cell in cells)
        {
            cell.setSelectedanimated(cell == selectedCell ? 1 : 0, 0);
        }
    }

    /// <summary>
    /// Views loaded with their own UIPanel get it replaced by a UIWidget pivoted top-left. Every
    /// view then gets a BoxCollider and a UIDragScrollView tied to the table's scroll view, so
    /// dragging on a row scrolls the list.
    /// </summary>
    void setupForScrolling(UIView cellData)
    {
        // UIPanel must be destroyed before UIDragScrollView
        // Or UIPanel destruction will result in NULL pointer exception
        if (cellData.unityPanel != null)
        {
            // The frame is captured before the panel goes so it can be reapplied to the new widget
            // below.
            CGRect f = cellData.frame;
            GameObject o = cellData.unityPanel.gameObject;
            UnityEngine.Object.Destroy(o.GetComponent<UIPanel>());
            cellData.unityPanel = null;
            cellData.unityWidget = o.AddComponent<UIWidget>();
            cellData.unityWidget.autoResizeBoxCollider = true;
            cellData.unityWidget.pivot = UIWidget.Pivot.TopLeft;
            cellData.frame = f;
        }

        cellData.unityWidget.gameObject.AddComponent<BoxCollider>();
        cellData.unityWidget.gameObject.AddComponent<UIDragScrollView>().scrollView = unityTable.GetComponent<UIScrollView>();
        cellData.unityWidget.ResizeCollider();
    }

    public void reloadData()
    {
        // Remove all current subviews from table
        foreach (UIView cell in subviews)
        {
            if (cell.unityPanel != null)
            {
                cell.unityPanel.gameObject.SetActive(false);
                GameObject.Destroy(cell.unityPanel.gameObject);
            }
            else if (cell.unityWidget != null)
            {
                cell.unityWidget.gameObject.SetActive(false);
                GameObject.Destroy(cell.unityWidget.gameObject);
            }
        }
        subviews.Clear();

        cells.Clear();

        if (unityTable.GetComponent<UIScrollView>() != null)
            unityTable.GetComponent<UIScrollView>().ResetPosition();

        // With zero sections both arrays are empty and no rows are added, so maxOffset stays at
        // MinValue until it is reset below.
        int numSections = dataSource.numberOfSectionsInTableView(this);
        float maxOffset = float.MinValue;

        headerCells = new UITableViewCell[numSections];
        cellsInSections = new UITableViewCell[numSections][];
        for (int section = 0; section < numSections; section++)
        {
            // Add header
            UIView header = dataSource.tableViewviewForHeaderInSection(this, section);
            if (header != null)
            {
                setupForScrolling(header);
                addSubview(header);
                // Headers stay disabled until UITableViewAttachment enables them and resizes their
                // colliders.
                header.unityWidget.enabled = false;
            }
            headerCells[section] = header;

            // Removing UIKeyNavigation takes headers out of key navigation, leaving only cells as
            // targets.
            if (header != null && header.unityWidget != null && header.unityWidget.GetComponent<UIKeyNavigation>() != null)
                GameObject.Destroy(header.unityWidget.GetComponent<UIKeyNavigation>());

            // Add all cells in section
            int numRows = dataSource.tableViewnumberOfRowsInSection(this, section);
            cellsInSections[section] = new UITableViewCell[numRows];
            for (int row = 0; row < numRows; row++)
            {
                var cell = dataSource.tableViewcellForRowAtIndexPath(this, NSIndexPath.indexPathForRowinSection(row, section));
                cells.Add(cell);
                cellsInSections[section][row] = cell;

                setupForScrolling(cell);

                cell.setSelectedanimated(0, 0);

				// The type comes from the data source and must derive from UITableCellAttachment,
				// or the cast throws; it stores section and row so clicks report their index path.
				UITableCellAttachment a = (UITableCellAttachment) cell.unityWidget.gameObject.AddComponent(dataSource.getTableCellAttachmentType());
                a.delegateVar = delegateVar;
                a.tableView = this;
                a.section = section;
                a.row = row;
                a.cell = cell;

                addSubview(cell);
                cell.unityWidget.enabled = false;

                // Update max offset
                maxOffset = Mathf.Max(maxOffset, (cell.unityWidget.height - NGUIMath.CalculateRelativeWidgetBounds(cell.unityWidget.transform, true).size.y));
            }
        }

        // maxOffset is the largest gap between a cell's declared height and the measured height of
        // its content. For example, a cell 100 high whose children span 80 gives 20, which becomes
        // the table's vertical padding.
        if (maxOffset == float.MinValue)
            maxOffset = 0f; // No elements added

        unityTable.padding = new Vector2(0f, maxOffset);
        // repositionNow asks the table to lay out again, and repositionPending makes selection and
        // scroll calls wait for that layout.
        unityTable.repositionNow = true;
        repositionPending = true;

        // Reinstalling the default handler discards any deferred scroll left from an earlier
        // request.
        unityTable.onReposition = DefaultRepositionCallback;

        // The attachment is added once and reused across reloads; setting its flag makes it enable
        // the new subviews once.
        if (unityTable.GetComponent<UITableViewAttachment>() == null)
            unityTable.gameObject.AddComponent<UITableViewAttachment>();
        unityTable.GetComponent<UITableViewAttachment>().view = this;
        unityTable.GetComponent<UITableViewAttachment>().flagEnableSubviews = true;

        // The scroll view is reset both before the rebuild and again here, now with the new
        // children in place.
        if (unityTable.GetComponent<UIScrollView>() != null)
            unityTable.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Returns the first cell built so far whose rid equals id, or null. cells is cleared at the
    /// start of reloadData, so during a reload only cells from that pass can match.
    /// </summary>
    public UITableViewCell dequeueReusableCellWithIdentifier(string id)
    {
        int count = cells.size();
        for (int i = 0; i < count; i++)
        {
            if (cells[i].rid.Equals(id))
                return cells[i];
        }
        return null;
    }

    protected virtual object initWithStylereuseIdentifier(UITableViewCellStyle s, string reuseIdentifier)
    {
        style = s;
        rid = reuseIdentifier;
        return this;
    }

    /// <summary>
    /// Answers by forwarding to delegateVar for the given section.
    /// </summary>
    public int numberOfRowsInSection(int section)
    {
        return delegateVar.tableViewnumberOfRowsInSection(this, section);
    }

    public void scrollToRowAtIndexPathatScrollPositionanimated(NSIndexPath row, UITableViewScrollPosition position, bool animated)
    {
    }

    public void deselectRowAtIndexPathanimated(NSIndexPath row, bool animated)
    {
    }

    /// <summary>
    /// Starts from the cell's local position and, for Bottom, adds panel height minus cell height;
    /// Middle adds half of that, and any other position adds nothing. For example, with a panel of
    /// 400 and a cell of 100, Bottom adds 300 and Middle adds 150. The result goes to
    /// SetScrollOffset, and RestrictWithinBounds(true) then clamps it to the content at once.
    /// </summary>
    void MoveToCell(UITableViewCell cell, UITableViewScrollPosition position)
    {
        if (cell != null && cell.unityWidget != null && unityTable != null)
        {
            Vector2 offset = new Vector2(cell.unityWidget.transform.localPosition.x, cell.unityWidget.transform.localPosition.y);
            UIScrollView scrollView = unityTable.GetComponent<UIScrollView>();
            // Nothing moves when the scroll view does not scroll vertically.
            if (scrollView.shouldMoveVertically)
            {
                switch (position)
                {
                    case UITableViewScrollPosition.Bottom:
                        offset.y += unityTable.GetComponent<UIPanel>().height -
                                    cell.unityWidget.GetComponent<UIWidget>().height;
                        break;
                    case UITableViewScrollPosition.Middle:
                        offset.y += (unityTable.GetComponent<UIPanel>().height -
                                    cell.unityWidget.GetComponent<UIWidget>().height) * 0.5f;
                        break;
                }

                SetScrollOffset(offset);
                scrollView.RestrictWithinBounds(true);

                unityTable.onReposition = DefaultRepositionCallback;
            }
        }
    }

    /// <summary>
    /// Runs after each table layout. If the clip offset has gone past the padding, for example
    /// clipOffset.y -30 with padding 20, the view is shifted by the padding, here (0, 20).
    /// </summary>
    void DefaultRepositionCallback()
    {
        repositionPending = false;

        // Ensure that table is correctly offset relative to how it should for a scrolling table
        if (unityTable.GetComponent<UIPanel>().clipOffset.y < -unityTable.padding.y)
            unityTable.GetComponent<UIScrollView>().MoveRelative(new Vector2(0f, unityTable.padding.y));
    }

    /// <summary>
    /// Marks the cell and notifies the delegate immediately, then scrolls now or after the pending
    /// reposition.
    /// </summary>
    public void selectRowAtIndexPathanimatedscrollPosition(NSIndexPath indexPath, bool animated, UITableViewScrollPosition position)
    {
        UITableViewCell cell = cellsInSections[indexPath.section][indexPath.row];

        // Select the cell
        setSelected(cell);
        delegateVar.tableViewdidSelectRowAtIndexPath(this, indexPath);
        
        if (repositionPending)
        {
            // Replaces the whole onReposition handler, so if this is called twice before layout,
            // only the latest request is carried out.
            unityTable.onReposition = delegate()
            {
                repositionPending = false;
                unityTable.onReposition = DefaultRepositionCallback;
                MoveToCell(cell, position);
            };
            return;
        }
        else
            MoveToCell(cell, position);
    }
    
    /// <summary>
    /// Same deferral as selection, but without marking the cell or notifying the delegate.
    /// </summary>
    public void scrollToCellAtPosition(NSIndexPath indexPath, UITableViewScrollPosition position)
    {
        UITableViewCell cell = cellsInSections[indexPath.section][indexPath.row];
        
        if (repositionPending)
        {
            unityTable.onReposition = delegate()
            {
                repositionPending = false;
                unityTable.onReposition = DefaultRepositionCallback;
                MoveToCell(cell, position);
            };
            return;
        }
        else
            MoveToCell(cell, position);
    }

    /// <summary>
    /// Returns the raw NGUI clip offset, with no axis flip.
    /// </summary>
    public Vector2 GetScrollOffset()
    {
        return unityTable.GetComponent<UIPanel>().clipOffset;
    }

    /// <summary>
    /// MoveRelative shifts the panel and subtracts the delta from clipOffset, so passing current
    /// minus target leaves clipOffset at offset. For example, a current value of (0,-50) and a
    /// target of (0,-200) give a delta of (0,150).
    /// </summary>
    public void SetScrollOffset(Vector2 offset)
    {
        unityTable.GetComponent<UIScrollView>().MoveRelative(unityTable.GetComponent<UIPanel>().clipOffset - offset);
    }

    public void flashScrollIndicators()
    {
        Debug.Log("TODO: Implement flashScrollIndicators");
    }
}

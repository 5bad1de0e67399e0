/*
 * Under the controller scheme, selecting a journal cell shows its highlight. Deselecting hides the
 * highlight and has the delegate remember this cell. Either way the table scrolls that row to the
 * middle; other schemes do nothing.
 */
using UnityEngine;

public class UIJournalCellAttachment : UITableCellAttachment {

    public override void OnSelect(bool selected) {
        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
        {
            if (selected)
                ((JournalContentsCell)cell).m_highlightView.unityWidget.gameObject.SetActive(true);
            else
            {
                delegateVar.tableViewRememberLastSelected(gameObject);
                ((JournalContentsCell)cell).m_highlightView.unityWidget.gameObject.SetActive(false);
            }

            tableView.scrollToCellAtPosition(NSIndexPath.indexPathForRowinSection(row, section), UITableViewScrollPosition.Middle);
        }
    }
}

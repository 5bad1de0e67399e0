/*
 * Supplies a table view's section count, the row count of each section, the cell for each index
 * path, section header views, and the type attached to its cells.
 */
using System;

public interface UITableViewDataSource
{
	int numberOfSectionsInTableView(UITableView tableView);
	int tableViewnumberOfRowsInSection(UITableView tableView, int section);
	UITableViewCell tableViewcellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath);
	UIView tableViewviewForHeaderInSection(UITableView tableView, int section);
	Type getTableCellAttachmentType();
}

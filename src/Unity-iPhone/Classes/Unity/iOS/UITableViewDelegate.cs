/*
 * Gives row counts, hears row selections, and is handed the last selected GameObject.
 */
using UnityEngine;

public interface UITableViewDelegate
{
	int tableViewnumberOfRowsInSection(UITableView tableView, int section);
	void tableViewdidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath);
	void tableViewRememberLastSelected(GameObject go);
}

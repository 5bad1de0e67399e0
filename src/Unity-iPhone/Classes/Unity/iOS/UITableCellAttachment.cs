/*
 * Component added to each cell by UITableView.reloadData, which fills in the table, delegate,
 * cell, section and row. A click selects the cell and notifies the delegate. Under a controller,
 * gaining focus goes through the table's select-and-scroll path, and losing it reports this object
 * to the delegate and clears the cell's highlight.
 */
using UnityEngine;

public class UITableCellAttachment : MonoBehaviour
{
	public UITableViewDelegate delegateVar;
	public UITableView tableView;
	public UITableViewCell cell;
	public int section;
	public int row;

	// Called when clicked on with mouse
	public virtual void OnClick()
	{
		tableView.setSelected(cell);
		delegateVar.tableViewdidSelectRowAtIndexPath(tableView, NSIndexPath.indexPathForRowinSection(row, section));
	}

	// Selection changes are only handled when using a controller
	public virtual void OnSelect(bool selected)
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			// Uses Middle, so a cell that gains controller focus is centred vertically in the
			// panel.
			if (selected)
				tableView.selectRowAtIndexPathanimatedscrollPosition(NSIndexPath.indexPathForRowinSection(row, section), false, UITableViewScrollPosition.Middle);
			else
			{
				delegateVar.tableViewRememberLastSelected(this.gameObject);
				cell.setSelectedanimated(0, 0);
			}
		}
	}
}

/*
 * Table cell with a style, a selection style and a reuse id, which defaults to empty and is what
 * dequeueReusableCellWithIdentifier compares. Selection sets the alpha of a child named
 * selectedBackgroundView to 1 or 0. A cell without that child shows no change, and any non-zero
 * selected counts as selected.
 */
using UnityEngine;

public class UITableViewCell : UIView
{
    public ELROREL.UILabel textLabel;
    public UITableViewCellStyle style;
    public UITableViewCellSelectionStyle selectionStyle;
    public string rid = string.Empty;

	protected virtual object initWithStylereuseIdentifier(UITableViewCellStyle s, string reuseIdentifier)
	{
        style = s;
        rid = reuseIdentifier;
		return this;
	}

    public virtual void setSelectedanimated(int selected, int animated)
    {
        Transform selectedBG = unityWidget.transform.FindChild("selectedBackgroundView");
        if (selectedBG != null)
        {
            selectedBG.GetComponent<UIWidget>().alpha = selected != 0 ? 1f : 0f;
        }
    }

	public override bool RequiresPanelOnLoad () {
		return false;
	}
}

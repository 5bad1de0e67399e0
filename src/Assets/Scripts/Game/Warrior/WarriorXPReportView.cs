/*
 * Callback contract signalling that the report animation has finished; it carries no data.
 */
using UnityEngine;

public interface WarriorXPReportViewDelegate
{
	void onReportAnimationFinished();
}

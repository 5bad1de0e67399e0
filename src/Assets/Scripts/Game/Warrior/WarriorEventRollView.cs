/*
 * Callback contract signalling, with no arguments, that an animation has finished.
 */
using UnityEngine;

public interface WarriorEventRollViewDelegate
{
	void onAnimationFinished();
}

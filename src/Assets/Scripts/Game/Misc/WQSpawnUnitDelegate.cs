/*
 * Callback contract with a single parameterless notification, onContinueTapped.
 */
using UnityEngine;

public interface WQSpawnUnitDelegate
{
	void onContinueTapped();
}

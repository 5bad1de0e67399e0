using UnityEngine;

// steps the effect manager's instances each frame
public class EffectManagerUpdater : MonoBehaviour
{
	private void Update()
	{
		if (EffectManager.isActive())
		{
			EffectManager.it().update(Time.deltaTime);
		}
	}
}

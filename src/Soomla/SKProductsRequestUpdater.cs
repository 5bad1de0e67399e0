/*
 * Forwards Unity's per-frame Update to the attached request's update method.
 */
using UnityEngine;

public class SKProductsRequestUpdater : MonoBehaviour
{
	public SKProductsRequest request;
	void Update()
	{
		request.update();
	}
}

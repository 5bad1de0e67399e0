/*
 * Keeps the alert overlay shown on each game update while displaying.
 */
using UnityEngine;

public class OverlayUIAlertView : OverlayMessageBox
{
	public override void gameUpdate (float timeStep) {
		if(m_displaying){
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayUIAlertView);
		}
	}
}

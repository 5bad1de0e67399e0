/*
 * Thin wrapper over the shared overlay alert component: init passes the message and title to it
 * with a null delegate, and show displays it with one localised OK button. Only the title and
 * message reach the overlay.
 */
using UnityEngine;

public class UIAlertView {
	public UIAlertView () {
	}
	
	public UIAlertView initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles (string title, string message, object delegateVar, string cancelButtonTitle, string[] otherButtonTitles) {
		OverlayUIAlertView overlayUIAlertViewView = (OverlayUIAlertView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);

		overlayUIAlertViewView.prepareToDisplayMessagewithTitledelegate(message, title, null);
		
		return this;
	}
	
	public void show () {
		OverlayUIAlertView overlayUIAlertViewView = (OverlayUIAlertView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);
		overlayUIAlertViewView.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));
	}
}

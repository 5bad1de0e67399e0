/*
 * Relays the OnClick message its GameObject receives to scrollView.onClick.
 */
using UnityEngine;

public class UIScrollContainerAttachment : MonoBehaviour
{
	public ELROREL.UIScrollView scrollView;
	
	private void OnClick()
	{
		scrollView.onClick();
	}
}

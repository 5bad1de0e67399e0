/*
 * In the first LateUpdate after reloadData sets flagEnableSubviews, enables every subview widget
 * of the table and resizes its collider, then clears the flag so this runs once per reload.
 */
using UnityEngine;

// Unity components cannot receive script parameters
public class UITableViewAttachment : MonoBehaviour
{
    public UITableView view;
    public bool flagEnableSubviews;
    
    void LateUpdate()
    {
        if (flagEnableSubviews)
        {
            flagEnableSubviews = false;

            foreach (var subview in view.subviews)
            {
                if (subview.unityWidget != null)
                {
                    subview.unityWidget.enabled = true;
                    subview.unityWidget.ResizeCollider();
                }
            }
        }
    }
}

/*
 * Converts a stored screen position into a view's local coordinates, using the camera that renders
 * the view's layer, then negates y. The view must have a widget, since its layer and transform are
 * read directly.
 */
using UnityEngine;

public class UITouch
{
    public Vector3 screenPos;

    public Vector2 locationInView(UIView view)
    {
        Camera current = NGUITools.FindCameraForLayer(view.unityWidget.gameObject.layer);
        Vector3 worldCoords = current.ScreenToWorldPoint(screenPos);
        Vector3 coords = view.unityWidget.transform.InverseTransformPoint(worldCoords);

        // Flip y since NGUI is y-down
        coords.y = -coords.y;

        return coords;
    }
}

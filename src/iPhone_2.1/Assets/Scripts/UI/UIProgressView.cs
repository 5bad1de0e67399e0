/*
 * A UIView that only holds a progress value; nothing here draws it.
 */
using UnityEngine;

public class UIProgressView : UIView
{
    public float progress;

    public UIProgressView()
    {

    }
}

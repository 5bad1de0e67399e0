/*
 * Tints a widget on a backing object with a highlight colour while this navigation item is
 * selected under the controller scheme, and restores a stored colour otherwise. Start finds the
 * backing object when none is assigned and records its starting widget colour. OnSelect swaps
 * between the two colours, and OnDisable clears the tint before the object goes inactive.
 */
using UnityEngine;

public class KeyNavColourChange : UIKeyNavigation
{
    public GameObject changeableObject;
    /// <summary>
    /// Names are tried under the parent first, then under this transform; both loops run, so a
    /// match from the child list replaces one from the parent list.
    /// </summary>
    private string [] BACKING_PARENT_IDEAS = new string[] { "m_backingImageView", "image" };
    private string [] BACKING_CHILD_IDEAS = new string[] { "m_backing", "UIImageView" };

    public Color colour = new Color( 1f, 0.5f, 0.0f );
    private Color originalColour = Color.white;

    /// <summary>
    /// Sets the stored colour back to white, but only when the backing object carries a UIWidget.
    /// </summary>
    public void resetOriginalColour()
    {
        UIWidget image = changeableObject.GetComponent<UIWidget>();
        if ( image != null )
        {
            originalColour = Color.white;
        }
    }

    protected virtual void Start()
    {
        if ( changeableObject == null )
        {
            Transform image = null;

            foreach ( string idea in BACKING_PARENT_IDEAS )
            {
                image = transform.parent.FindChild( idea );

                if ( image != null )
                {
                    changeableObject = image.gameObject;
                    break;
                }
            }

            foreach ( string idea in BACKING_CHILD_IDEAS )
            {
                image = transform.FindChild( idea );

                if ( image != null )
                {
                    changeableObject = image.gameObject;
                    break;
                }
            }
        }

        if ( changeableObject == null )
        {
            Debug.Log( "Could not find appropriate object for " + name );
        }
		else
		{
			UIWidget image = changeableObject.GetComponent<UIWidget>();
	        if ( image != null )
	        {
	            originalColour = image.color;
	        }
		}
    }

    protected void OnSelect( bool isSelected )
    {
        // Any scheme other than controller counts as deselection, so mouse or touch input never
        // leaves the highlight on.
        if ( UICamera.currentScheme != UICamera.ControlScheme.Controller )
        {
            isSelected = false;
        }

        if ( changeableObject != null )
        {
            UIWidget image = changeableObject.GetComponent<UIWidget>();
            if ( image != null )
            {
                if ( isSelected )
                {
                    image.color = colour;
                }
                else
                {
                    image.color = originalColour;
                }
            }
        }
    }

    protected override void OnDisable()
    {
        // Restores the original colour first so a disabled item is not left tinted.
        OnSelect( false );
        base.OnDisable();
    }
}

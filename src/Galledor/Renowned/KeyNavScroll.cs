/*
 * Makes a scroll view reachable by controller navigation and scrolls it by one average item size
 * per arrow key along its movement axis, passing keys for the other axis to the base navigation.
 * Start finds the scroll view among the children, sets up neighbours and the highlight target
 * according to whether it scrolls vertically, and measures the step. OnSelect tints the slider
 * background orange only under the controller scheme.
 */
using UnityEngine;

public class KeyNavScroll : UIKeyNavigation
{
    private GameObject changeableObject;
    private UIScrollView scroll_view;
    private float scroll_move = 0f;
    private bool movement_vertical = true;

    void Start()
    {
        scroll_view = GetComponentInChildren<UIScrollView>();
        movement_vertical = scroll_view.movement == UIScrollView.Movement.Vertical;

        if ( movement_vertical )
        {
            SetupInventoryScrollNavs();
        }
        else
        {
            SetupSettlementScrollNavs();
        }

        if ( changeableObject == null )
        {
            Debug.Log( "Could not find appropriate object for " + name );
        }

        scroll_move = 0f;
        int count = 0;
        // The step is the mean height, or width, of the scroll view's direct children that have a
        // UIWidget; heights 100, 100 and 130 give 110. With no such children the step stays 0 and
        // the keys do not scroll.
        foreach ( Transform child in scroll_view.transform )
        {
            UIWidget widget = child.GetComponent<UIWidget>();
            if ( widget != null )
            {
                scroll_move += ( movement_vertical ? widget.height : widget.width );
                ++count;
            }
        }

        if ( count > 0 )
        {
            scroll_move /= count;
        }
    }

    void OnSelect( bool isSelected )
    {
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
                    // The colours here are fixed: orange on select and white otherwise, not a
                    // stored original.
                    image.color = image.color = new Color( 1f, 0.5f, 0.0f );
                }
                else
                {
                    image.color = Color.white;
                }
            }
        }
    }

    void OnPress( bool pressed )
    {
        if ( UICamera.currentScheme != UICamera.ControlScheme.Controller )
        {
            OnSelect( false );
        }
    }

    /// <summary>
    /// Left empty so clicking this navigation item does nothing.
    /// </summary>
    protected override void OnClick()
    {
    }

    private void SetupInventoryScrollNavs()
    {
        // The mode buttons, back button and slider background are looked up under this object's
        // grandparent.
        Transform panel = transform.parent.parent;

        GameObject[] buttons = new GameObject[ 4 ];

        // Each mode button is found through its background child, and the button is that child's
        // parent.
        buttons[ 0 ] = panel.FindChild( "m_modeButtons/Background 'Portrait_Button_01_unhighlighted'" ).parent.gameObject;
        buttons[ 1 ] = panel.FindChild( "m_modeButtons/Background 'Portrait_Button_02_unhighlighted'" ).parent.gameObject;
        buttons[ 2 ] = panel.FindChild( "m_modeButtons/Background 'Portrait_Button_03_unhighlighted'" ).parent.gameObject;
        buttons[ 3 ] = panel.FindChild( "m_backButton" ).gameObject;
        for ( int i = 0; i < 4; ++i )
        {
            // A button gets a UIKeyNavigation if it lacks one, and right from any of them leads
            // here; left from here goes to the third mode button, which links down to the back
            // button and back up again.
            UIKeyNavigation nav = NGUITools.AddMissingComponent<UIKeyNavigation>( buttons[ i ] );
            nav.onRight = gameObject;
        }
        onLeft = buttons[ 2 ];

        buttons[ 2 ].GetComponent<UIKeyNavigation>().onDown = buttons[ 3 ];
        buttons[ 3 ].GetComponent<UIKeyNavigation>().onUp = buttons[ 2 ];

        changeableObject = panel.FindChild( "sliderBackgroundPanel/image" ).gameObject;
    }

    private void SetupSettlementScrollNavs()
    {
        Transform panel = transform.parent.parent;
        changeableObject = panel.FindChild( "sliderBackgroundPanel/image" ).gameObject;
    }

    protected override void OnKey( KeyCode key )
    {
        if ( movement_vertical )
        {
            switch ( key )
            {
                case KeyCode.LeftArrow:
                case KeyCode.RightArrow:
                {
                    base.OnKey( key );
                }
                    break;
                case KeyCode.UpArrow:
                    // Up moves the content by a negative step and down by a positive one; the
                    // horizontal case below uses +x for left and -x for right.
                    scroll_view.MoveRelative( new Vector3( 0f, -scroll_move, 0f ) );
                    // Delivers a release to every component on this object that has an OnPress
                    // method.
                    SendMessage( "OnPress", false );
                    break;
                case KeyCode.DownArrow:
                    scroll_view.MoveRelative( new Vector3( 0f, scroll_move, 0f ) );
                    SendMessage( "OnPress", false );
                    break;
            }
        }
        else
        {
            switch ( key )
            {
                case KeyCode.LeftArrow:
                    scroll_view.MoveRelative( new Vector3( scroll_move, 0f, 0f ) );
                    SendMessage( "OnPress", false );
                    break;
                case KeyCode.RightArrow:
                    scroll_view.MoveRelative( new Vector3( -scroll_move, 0f, 0f ) );
                    SendMessage( "OnPress", false );
                    break;
                case KeyCode.UpArrow:
                case KeyCode.DownArrow:
                    base.OnKey( key );
                    break;
            }
        }

        // Re-applies the highlight after every key, including keys passed to base navigation.
        OnSelect( true );
    }
}

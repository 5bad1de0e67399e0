/*
 * Lets a controller drag inventory items between slots by steering a simulated press and drag on a
 * shared gesture area. A controller press records this item's screen position and presses the
 * gesture area there. If the press lasts longer than LONG_HOLD_TIME, Update starts a drag and
 * keeps holding only if the drag area reports an item in hand. Releasing while holding enters the
 * active state, arrow keys then move the drag between registered item positions, and the next
 * press, or Escape or joystick button 1, releases at the current position. The active flag, hold
 * flag, drag position and position list are static, so all instances share one drag.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyNavInventory : KeyNavColourChange
{
    const float LONG_HOLD_TIME = 0.5f;

    static public UIDragAreaAttachment GestureClickThrough = null;

    // Mimic basic GestureRecogniser code to stop clicks going through directly to the map when you're supposed to drag
    static private bool active = false;
    private bool is_pressed = false;
    static public bool holding = false;

    static private Vector3 current_pos;
    private Vector3 my_pos;
    private Vector3 half_size;
    private float down_time;

    /// <summary>
    /// Screen positions of each item whose name contains WQItem, in registration order; searches
    /// look at only the first 36.
    /// </summary>
    static private List<Vector3> options = new List<Vector3>();

    float dragSpacing = 10f;

    protected override void Start()
    {
        // Scales a 90 pixel step from a 768 pixel tall reference, so a screen 1536 pixels high
        // gives 180.
        dragSpacing = 90f * Screen.height / 768f;

        if ( name.Contains("WQItem" ) )
        {
            UIWidget backing = GetComponent<UIWidget>();
            if ( backing != null )
            {
                // Height is negated so the offset points down in screen space; a 100 by 80 widget
                // gives half_size (50, -40) and places my_pos (30, -24) from its screen point.
                half_size = new Vector3( backing.width, -backing.height );
                half_size /= 2f;
            }

            my_pos = UICamera.currentCamera.WorldToScreenPoint( transform.position ) + ( 0.6f * half_size );
            options.Add( my_pos );
        }

        base.Start();
    }

    void OnDestroy()
    {
        // Removes the position this item registered so later searches skip it.
        options.Remove( my_pos );
    }

    void OnPress( bool pressed )
    {
        if ( UICamera.currentScheme != UICamera.ControlScheme.Controller )
        {
            // Under mouse or touch, a new press during an active controller drag drops the item at
            // current_pos before the press is forwarded and all drag state is cleared.
            if ( active && pressed && GestureClickThrough != null )
            {
                GestureClickThrough.ControllerPress( false, current_pos );
            }

            if ( GestureClickThrough != null )
            {
                GestureClickThrough.OnPress( pressed );
            }
            OnSelect( false );
            active = false;
            holding = false;
            down_time = -1f;
            return;
        }

        is_pressed = pressed;

        if ( active )
        {
            if ( pressed )
            {
                if ( GestureClickThrough != null )
                {
                    GestureClickThrough.ControllerPress( false, current_pos );
                }
                holding = false;
            }
            else
            {
                active = false;
            }
        }
        else
        {
            if ( pressed )
            {
                // A fresh press starts from this item's own position and stamps the time that
                // Update compares against.
                current_pos = my_pos;

                down_time = RealTime.time;
                if ( GestureClickThrough != null )
                {
                    GestureClickThrough.ControllerPress( true, current_pos );
                }
            }
            else if ( holding )
            {
                active = true;
            }
            else if ( GestureClickThrough != null )
            {
                GestureClickThrough.ControllerPress( false, current_pos );
            }
        }
    }

    void Update()
    {
        if ( !active && is_pressed && down_time > 0f && RealTime.time > down_time + LONG_HOLD_TIME && GestureClickThrough != null )
        {
            // Clearing down_time makes this block run once per press.
            down_time = -1;

            holding = true;
            // Drags from zero to this item's position; if the drag area then holds no item, the
            // hold is dropped.
            GestureClickThrough.ControllerDrag( Vector3.zero );
            GestureClickThrough.ControllerDrag( my_pos );
            bool is_holding_it = ( ( RGDragArea )GestureClickThrough.view ).IsHoldingItem;
            if ( !is_holding_it )
            {
                holding = false;
            }
        }
    }

    void OnDrag()
    {
        if ( UICamera.currentScheme != UICamera.ControlScheme.Controller && GestureClickThrough != null )
        {
            GestureClickThrough.OnDrag();
        }
    }

    protected override void OnKey( KeyCode key )
    {
        if ( holding )
        {
            if ( GestureClickThrough != null )
            {
                switch ( key )
                {
                    case KeyCode.LeftArrow:
                        current_pos = FindNearestOption( Vector3.left * dragSpacing );
                        break;
                    case KeyCode.UpArrow:
                        current_pos = FindNearestOption( Vector3.up * dragSpacing );
                        break;
                    case KeyCode.RightArrow:
                        current_pos = FindNearestOption( Vector3.right * dragSpacing );
                        break;
                    case KeyCode.DownArrow:
                        current_pos = FindNearestOption( Vector3.down * dragSpacing );
                        break;
                    case KeyCode.Escape:
                    case KeyCode.JoystickButton1:
                        current_pos = my_pos;
                        break;
                }

                GestureClickThrough.ControllerDrag( current_pos );
                if ( key == KeyCode.Escape || key == KeyCode.JoystickButton1 )
                {
                    // While the tutorial banner shows its dismiss option, Escape only moves the
                    // drag back to this item and does not release it.
                    bool flag = false;
                    OverlayTutorialBanner overlay = OverlayManager.it().getComponent( OverlayComponentType.eOverlayTutorialBanner ) as OverlayTutorialBanner;
                    if ( overlay != null )
                    {
                        flag = overlay.showingDismiss;
                    }
                    if ( !flag )
                    {
                        GestureClickThrough.ControllerPress( false, current_pos );
                        active = false;
                        holding = false;
                        down_time = -1f;
                    }
                }
            }
        }
        else
        {
            // Cancels any pending long hold so plain navigation never turns into a drag.
            down_time = -1f;
            base.OnKey( key );
        }
    }

    static Vector3 FindNearestOption( Vector3 direction )
    {
        // Picks the option in front of current_pos, meaning a non-negative dot product, that lies
        // closest to the point one step along direction. From (100, 100) moving right by 90 the
        // target is (190, 100): an option at (200, 100) scores 100 and beats (100, 100) at 8100.
        // The current position itself passes the dot test, because its zero direction gives a dot
        // of 0. Options more than about 316 pixels from the target never beat the starting 100000,
        // and with no candidate the result is Vector3.zero.
        Vector3 options_direction = ( current_pos + direction );
        Vector3 found_pos = Vector3.zero;
        float nearest = 100000f;
        int max = options.Count > 36 ? 36 : options.Count;
        for ( int i = 0; i < max; ++i )
        {
            Vector3 direction_test = options[i] - current_pos;

            //Check against dot product for infront of us
            float dot = Vector3.Dot( direction.normalized, direction_test.normalized );
            if ( dot < 0 )
            {
                continue;
            }

            //now do closest distance to target options box
            float current = ( options[i] - options_direction ).sqrMagnitude;
            if ( current < nearest )
            {
                found_pos = options[i];
                nearest = current;
            }
        }
        return found_pos;
    }
}

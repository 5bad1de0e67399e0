/*
 * Turns single-finger touches over a view into drag-and-drop between socket views found in the
 * surrounding view tree, and reports each phase to delegateVar. activateDragArea walks the
 * superview's subtree to collect and number RGDragSocket instances. The touch handlers then
 * hit-test the touch point, shifted by dragViewOffset, against those sockets in collection order.
 * The state goes from idle to item-touched on a touch-down over a socket, then to dragging once
 * the touch leaves that socket. It returns to idle on end, on cancel or on any multi-touch set.
 * m_began holds the origin socket and m_over the socket under the finger, and an optional drag
 * view follows the touch.
 */
using System;
using UnityEngine;

//---------------------------------------------------------------------------------------------------

public class RGDragArea : UIView
{
    /// <summary>
    /// Offset-adjusted point of the last touch-down that landed on a socket; setDragView centres a
    /// new drag view on it.
    /// </summary>
    Vector2 m_touchBegan = new Vector2();
    /// <summary>
    /// Added to every touch location before socket hit tests, so hit testing can be shifted away
    /// from the finger; touchesMovedwithEvent does not apply it to the drag view itself.
    /// </summary>
    public Vector2 dragViewOffset = new Vector2();



    bool m_activated;
    NSMutableArray m_draggables;
    /// <summary>
    /// Sockets in depth-first discovery order; each socket's index here is its socketID, and
    /// earlier sockets win when several contain the same point.
    /// </summary>
    NSMutableArray m_sockets; //RGDragSocket
    /// <summary>
    /// Socket the current touch started on; it is passed to the drag-begin and drop callbacks as
    /// the dragged item's origin.
    /// </summary>
    RGDragSocket m_began; //RGDragSocket
    /// <summary>
    /// Socket currently under the touch, or null when the touch is over no socket.
    /// </summary>
    RGDragSocket m_over;
    UIView /* weak */ m_dragView;
    public RGDragAreaDelegate delegateVar; //weak

    public DragState state;
    public UIDragAreaAttachment DragAttachement;

    public bool IsHoldingItem
    {
        get
        {
            // True only when a socket is under the touch and that socket reports an item; a
            // non-null m_over must be a WQItemView or the cast throws.
            return m_over != null && ((WQItemView)m_over).HasItem;
        }
    }

    //---------------------------------------------------------------------------------------------------
    public virtual void setDragView(UIView dragView)
    {
        // Any previous drag view is removed from the hierarchy first, so passing null simply
        // clears it.
        if (m_dragView != null)
            m_dragView.removeFromSuperview();

        m_dragView = dragView;

        if (m_dragView != null)
        {
            // Translates the view so its centre sits on m_touchBegan: a 40x40 view with a
            // touch-down at (100,60) is moved by (80,40).
            m_dragView.transform = CGAffineTransform.MakeTranslation(m_touchBegan.x - m_dragView.frame.size.width / 2, m_touchBegan.y - m_dragView.frame.size.height / 2);
            addSubview(m_dragView);
        }
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void activateDragArea()
    {
        m_activated = true;
        // Passing null makes the search start at the superview, so sockets among this view's
        // siblings and all their descendants are collected.
        searchForSockets(null);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void deactivateDragArea()
    {
        // Emptying the list lets a later activateDragArea number sockets from 0 again, instead of
        // appending the same sockets a second time.
        m_sockets.removeAllObjects();
        m_activated = false;
        state = DragState.eDragStateIdle;
        m_over = null;
        setDragView(null);
    }
    //---------------------------------------------------------------------------------------------------
    void dealloc()
    {
        m_sockets.removeAllObjects();
        m_sockets.release();

        base.dealloc();
    }

    public void setupNGUIDrag()
    {
        // Requires unityWidget to carry a UIDragAreaAttachment; the back-reference lets that
        // component reach this view.
        DragAttachement = this.unityWidget.GetComponent<UIDragAreaAttachment>();
        DragAttachement.view = this;
    }

    public override UIView initWithFrame(CGRect frame)
    {
        base.initWithFrame(frame);
        if (this != null)
        {
            // The sockets list must exist before activateDragArea or deactivateDragArea run,
            // because both use it without a check.
            m_sockets = new NSMutableArray();
            delegateVar = null;
            m_over = null;
            m_began = null;
            m_dragView = null;
            m_touchBegan = Vector2.zero;
            dragViewOffset = Vector2.zero;
            setupNGUIDrag();
        }

        return this;
    }
    public override System.Object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        if (this != null)
        {
            // Same setup as initWithFrame, so views loaded from an archive behave identically.
            m_sockets = new NSMutableArray();
            delegateVar = null;
            m_over = null;
            m_began = null;
            m_dragView = null;
            m_touchBegan = Vector2.zero;
            dragViewOffset = Vector2.zero;
            setupNGUIDrag();
        }

        return this;

    }
    //---------------------------------------------------------------------------------------------------
    void searchForSockets(UIView parentView)
    {
        if (parentView == null)
        {
            parentView = superview;
        }

        foreach (UIView subview in parentView.subviews)
        {
            if (subview is RGDragSocket)
            {
                RGDragSocket socket = (RGDragSocket)subview;
                // IDs come from the current count, so the first socket found gets 0, the next 1,
                // and so on.
                socket.socketID = m_sockets.count();
                socket.setDragArea(this);

                m_sockets.addObject(socket);
            }
            // Recurses into every subview, sockets included, so sockets nested inside other
            // sockets are also found.
            searchForSockets(subview);
        }

        // This assignment runs on every recursive call, always with the same value.
        KeyNavInventory.GestureClickThrough = DragAttachement;
    }
    //---------------------------------------------------------------------------------------------------
    void resetDragMode()
    {
        m_began = null;
        m_over = null;
        state = DragState.eDragStateIdle;
    }
    //---------------------------------------------------------------------------------------------------

    UITouch getFirstTouch(NSSet touches)
    {
        // Returns whichever touch the set enumerates first; callers reject sets with more than one
        // touch before calling this.
        foreach (object object_ in touches)
        {
            return (UITouch)object_;
        }
        return null;
    }
    //---------------------------------------------------------------------------------------------------

    public override void touchesBeganwithEvent(NSSet touches, UIEvent eventVar)
    {
        base.touchesBeganwithEvent(touches, eventVar);
        // A touch-down while a touch is already being tracked cancels the tracking instead of
        // starting a new drag, and sends no drop callback.
        if (state != DragState.eDragStateIdle)
        {
            resetDragMode();
            return;
        }
        if (touches.count() > 1)
        {
            resetDragMode();
            return;
        }
        UITouch touch = getFirstTouch(touches);
        Vector2 point = touch.locationInView(this);
        point.x += dragViewOffset.x;
        point.y += dragViewOffset.y;

        // Only the first socket hit is used; a touch-down over no socket leaves the state idle, so
        // the later move and end events are ignored.
        foreach (RGDragSocket socket in m_sockets)
        {
            int sid = socket.intersectWithPoint(point);
            if (sid != 0)
            {
                m_touchBegan = point;
                state = DragState.eDragStateItemTouched;
                // delegateVar is used here without a null check, so it must be set before touches
                // arrive.
                delegateVar.onItemTouchDown(socket);
                m_began = socket;
                m_over = socket;
                break;
            }
        }
    }
    //---------------------------------------------------------------------------------------------------
    public override void touchesCancelledwithEvent(NSSet touches, UIEvent eventVar)
    {
        base.touchesCancelledwithEvent(touches, eventVar);
        // Sent whatever the state is, so m_began is null when the touch never started on a socket.
        delegateVar.onItemDragEndNoDropitemBegan(null, m_began);
        resetDragMode();
    }
    //---------------------------------------------------------------------------------------------------
    public override void touchesMovedwithEvent(NSSet touches, UIEvent eventVar)
    {
        base.touchesMovedwithEvent(touches, eventVar);
        if (state == DragState.eDragStateIdle)
        {
            return;
        }
        if (touches.count() > 1)
        {
            resetDragMode();
            return;
        }
        UITouch touch = getFirstTouch(touches);
        Vector2 point = touch.locationInView(this);

        // The drag view follows the raw touch location; dragViewOffset is added only afterwards,
        // for the socket hit tests.
        if (m_dragView != null)
        {
            m_dragView.transform = CGAffineTransform.MakeTranslation(point.x - m_dragView.frame.size.width / 2, point.y - m_dragView.frame.size.height / 2);
        }

        point.x += dragViewOffset.x;
        point.y += dragViewOffset.y;


        // Set when the touch is over some socket, whether or not that socket changed; false
        // triggers the leave handling below.
        bool sy = false;
        foreach (RGDragSocket socket in m_sockets)
        {
            int sid = socket.intersectWithPoint(point);
            if (sid != 0)
            {
                // Staying over the same socket fires nothing, so a touch that never leaves its
                // origin socket stays in the touched state.
                if (socket == m_over)
                {
                    sy = true;
                    break;
                }
                // The first move onto a different socket promotes touched to dragging. Example:
                // down on A, then move onto B gives onItemDragBegin(A), onItemDragOverEnd(A),
                // onItemDragOverBegin(B).
                if (state == DragState.eDragStateItemTouched)
                {
                    delegateVar.onItemDragBegin(m_began);
                    state = DragState.eDragStateItemDragging;
                }
                if (m_over != null)
                {
                    delegateVar.onItemDragOverEnd(m_over);
                }
                m_over = socket;
                sy = true;
                delegateVar.onItemDragOverBegin(socket);
                break;
            }
        }
        // Leaving all sockets ends the hover on m_over, and it also starts the drag if this is the
        // first time the touch left its origin socket.
        if (!sy && m_over != null)
        {
            if (state == DragState.eDragStateItemTouched)
            {
                delegateVar.onItemDragBegin(m_began);
                state = DragState.eDragStateItemDragging;
            }
            delegateVar.onItemDragOverEnd(m_over);
            m_over = null;
        }
    }
    //---------------------------------------------------------------------------------------------------
    public override void touchesEndedwithEvent(NSSet touches, UIEvent eventVar)
    {
        base.touchesEndedwithEvent(touches, eventVar);

        // A touch that never left its origin socket, such as a tap, ends here without any drop
        // callback.
        if (state != DragState.eDragStateItemDragging)
        {
            resetDragMode();
            return;
        }
        if (touches.count() > 1)
        {
            resetDragMode();
            return;
        }
        UITouch touch = getFirstTouch(touches);
        Vector2 point = touch.locationInView(this);
        point.x += dragViewOffset.x;
        point.y += dragViewOffset.y;

        // Stays 1 unless a socket under the release point takes the drop.
        int sy = 1;

        foreach (RGDragSocket socket in m_sockets)
        {
            int sid = socket.intersectWithPoint(point);
            if (sid != 0)
            {
                // Only the first socket hit receives the drop, and that may be the origin socket
                // if the touch came back to it.
                delegateVar.onItemDragEndDropitemBegan(socket, m_began);
                sy = 0;
                break;
            }

        }
        if (sy != 0)
        {
            delegateVar.onItemDragEndNoDropitemBegan(null, m_began);
        }

        resetDragMode();
    }
}

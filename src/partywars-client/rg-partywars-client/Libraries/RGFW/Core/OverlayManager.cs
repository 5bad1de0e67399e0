/*
 * Holds one lazily created overlay component per OverlayComponentType, loads and unloads them, and
 * on each systemUpdate drives their show/hide states from per-frame show requests. Callers declare
 * which overlays are needed with setRequiredOverlay or queueOverlayLoad. cleanupOverlays then
 * loads, queues or unloads each type, and systemUpdate loads queued types one at a time. A type
 * stays shown only while showComponent is called for it between updates, because the request
 * counters are zeroed every frame. While controller input is detected, it rebuilds
 * UIKeyNavigation.list from the current game view and the visible overlays, then restores or picks
 * a selected widget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

using eOverlayComponentType = OverlayComponentType;
using eOverlayComponentState = OverlayComponentState;

/// <summary>
/// The static s_singleton instance is created by initialise and disposed by destroy once the shared
/// reference count reaches zero.
/// </summary>
public class OverlayManager : RGSingleton
{
	/// <summary>
	/// Indexed by (int)OverlayComponentType; a null slot means that type is not loaded, and within
	/// this class only loadComponent and unloadComponent fill or clear slots after construction.
	/// </summary>
	private OverlayComponent[] m_components = new OverlayComponent[(int)OverlayComponentType.eOverlayComponentMax];
	/// <summary>
	/// Per-type count of showComponent calls since the last systemUpdate; systemUpdate treats any
	/// nonzero count as "keep shown" and then resets it to zero.
	/// </summary>
	private int[] m_componentShowRequests = new int[(int)OverlayComponentType.eOverlayComponentMax];
	/// <summary>
	/// Shared by every instance: initialise adds one, destroy subtracts one and disposes the
	/// singleton when it reaches zero.
	/// </summary>
	public static int s_refCount;

    private enum eMaxQueuedLoadRequests
    {
        /// <summary>
        /// Capacity of the pending-load FIFO; queueOverlayLoadImmediate drops requests once this
        /// many are waiting.
        /// </summary>
        eMaxQueuedLoadRequests = 32
    };
    
    /// <summary>
    /// FIFO of types waiting to be loaded by systemUpdate; slots at or past m_queuedLoadIndex hold
    /// eOverlayComponentMax as an unused marker.
    /// </summary>
    private OverlayComponentType[] m_queuedLoadRequests = new OverlayComponentType[(int)eMaxQueuedLoadRequests.eMaxQueuedLoadRequests];
    /// <summary>
    /// Number of queued entries, which is also the index of the next free slot.
    /// </summary>
    private int m_queuedLoadIndex;
	/// <summary>
	/// Parent view handed to every component created in loadComponent; set by createForOverlay.
	/// </summary>
	private UIView m_coreView;
	
	/// <summary>
	/// Counter raised by onPortraitOverlayAdded and lowered by onPortraitOverlayRemoved.
	/// </summary>
	private int m_showingPortraitComponent;
	private GameInterfaceOrientation m_interfaceOrientation;
	private GamePortraitOrientation m_portraitOrientation;
    
    /// <summary>
    /// Value stored per type in m_overlaysRequired; cleanupOverlays reads it back as an int, so No
    /// is 0, Immediate 1 and Deferred 2.
    /// </summary>
    private enum eOverlayRequired
    {
        eOverlayRequiredNo,
        eOverlayRequiredImmediate,
        eOverlayRequiredDeferred
    }
    /// <summary>
    /// Keyed by the type's stringValue; filled between cleanups and emptied at the end of each
    /// cleanupOverlays.
    /// </summary>
    private NSMutableDictionary m_overlaysRequired;
	
    /// <summary>
    /// Set whenever the set of visible overlays changes, and by refreshKeyNavigation;
    /// checkKeyNavigations rebuilds the navigation list only while it is set.
    /// </summary>
    private bool refreshNavigationPending = false;
    private bool lastKnownInputWasController = false;
    /// <summary>
    /// Starting at -100 puts the 2-second controller grace window in controllerIsUsed well in the
    /// past, so nothing counts as recent controller input at startup.
    /// </summary>
    private float lastKnownControllerTime = -100.0f;
	/// <summary>
	/// Remembers, per navigation object, the object that should regain selection when that
	/// navigation becomes available again; SetUIControllerFocus consumes these entries.
	/// </summary>
	private Dictionary<UIKeyNavigation, GameObject> previousSelected = new Dictionary<UIKeyNavigation, GameObject>();
    /// <summary>
    /// Counts consecutive controller-mode updates without a usable selection; focus is restored
    /// once it exceeds 5.
    /// </summary>
    private int nothing_selected_counter = 0;

	/// <summary>
	/// Every slot is set to null, every counter to zero and every queue slot to the
	/// eOverlayComponentMax marker, so the empty-slot rules hold before the first update.
	/// </summary>
	public OverlayManager() : base(-1000) 
	{
		this.m_coreView = null;
		this.m_showingPortraitComponent = 0;
		this.m_queuedLoadIndex = 0;
        this.m_overlaysRequired = new NSMutableDictionary();
        
        for (int a = 0; a < (int)eMaxQueuedLoadRequests.eMaxQueuedLoadRequests; a++)
        {
            m_queuedLoadRequests[a] = eOverlayComponentType.eOverlayComponentMax; //init to unused
        }
				
		for (int a = 0; a < (int)eOverlayComponentType.eOverlayComponentMax; a++)
		{
			this.m_components[a] = null;
			this.m_componentShowRequests[a] = 0;
		}
	}

	private static OverlayManager s_singleton = null; 
	/// <summary>
	/// Creates the instance on the first call and counts a reference on every call, so each
	/// initialise should be matched by one destroy. Example: two initialise calls leave s_refCount
	/// at 2; the first destroy drops it to 1 and keeps the instance, and the second reaches 0 and
	/// disposes it.
	/// </summary>
	public static OverlayManager initialise()
	{
		if (s_singleton == null)
			s_singleton = new OverlayManager();
		s_singleton.addReference(); //for persistent singleton
		return s_singleton;
	}
	
	/// <summary>
	/// A nonzero forced disposes the singleton whatever the remaining count; after disposal, it()
	/// returns null and isActive returns false.
	/// </summary>
	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if ((s_singleton.getReferenceCount() == 0) || (forced != 0))
		{
			if (s_singleton != null)
				s_singleton.Dispose();
			s_singleton = null;
		}
	}
	
	public static OverlayManager it()
	{
		return s_singleton;
	}
	
	public static bool isActive()
	{
		return s_singleton != null;
	}

    protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}
	
	public void addReference()
	{
		s_refCount++;
	}
	
	public int getReferenceCount()
	{
		return s_refCount;
	}

	
	/// <summary>
	/// Only records a request for the next systemUpdate. It must be repeated every frame the
	/// overlay should stay visible, since the count is reset after each update; several calls in
	/// one frame act like one.
	/// </summary>
	public void showComponent(eOverlayComponentType component)
	{
		this.m_componentShowRequests[(int)component]++;
	}
	
	/// <summary>
	/// Returns null for a type that is not loaded.
	/// </summary>
	public OverlayComponent getComponent(eOverlayComponentType component) 
	{
		return this.m_components[(int)component];
	}
	
	/// <summary>
	/// False for unloaded types and for every state other than Showing, including the transition
	/// into it.
	/// </summary>
	public bool isComponentShowing(eOverlayComponentType component)
	{
		if (this.m_components[(int)component] == null)
			return false;
		return this.m_components[(int)component].state == eOverlayComponentState.eOverlayComponentShowing;
	}
	
	/// <summary>
	/// Should be called before any load, because loadComponent passes this view to every new
	/// component.
	/// </summary>
	public void createForOverlay(UIView overlayView)
	{
		this.m_coreView = overlayView;
	}
	
	/// <summary>
	/// Forwards to loaded components only; unloaded types receive nothing.
	/// </summary>
	public override void onOrientationChanged(GameOrientation orientation)
	{
		for (int a = 0; a < (int)eOverlayComponentType.eOverlayComponentMax; a++)
		{
			OverlayComponent component = this.m_components[a];
			
			if (component != null)
			{
				component.onOrientationChanged(orientation);
			}
		}
	}
	
	public void onGameInterfaceOrientationChanged(GameInterfaceOrientation interfaceOrientation)
	{
		this.m_interfaceOrientation = interfaceOrientation;
	}
	public void onGamePortraitOrientationChanged(GamePortraitOrientation portriatOrientation)
	{
		this.m_portraitOrientation = portriatOrientation;
	}
	public void onGameDeviceOrientationChanged(GameDeviceOrientation deviceOrientation)
	{
	}
	
	public void onPortraitOverlayAdded()
	{
		this.m_showingPortraitComponent++;
	}

	public void onPortraitOverlayRemoved()
	{
		this.m_showingPortraitComponent--;
	}

	/// <summary>
	/// Returns the raw counter; nonzero means more portrait overlays were added than removed.
	/// </summary>
	public int isShowingPortraitOverlay()
	{
		return this.m_showingPortraitComponent;
	}
	
    
    /// <summary>
    /// Marks the type to be loaded synchronously at the next cleanupOverlays; nothing is loaded
    /// here.
    /// </summary>
    public void setRequiredOverlay(OverlayComponentType component)
    {
        this.m_overlaysRequired.setObjectforKey(eOverlayRequired.eOverlayRequiredImmediate, component.stringValue());
    }

    

	/// <summary>
	/// Applies the declarations gathered since the last call. Types marked Immediate are loaded now
	/// if absent, Deferred ones are pushed onto the systemUpdate queue if absent, and loaded types
	/// that read as No (0) are unloaded. Already-loaded types marked Immediate or Deferred are left
	/// as they are.
	/// </summary>
	public void cleanupOverlays()
	{
		for (int a = 0; a < (int)eOverlayComponentType.eOverlayComponentMax; a++)
		{
			// The stored enum is read back through intValue and cast, so this relies on the
			// numeric values of eOverlayRequired.
			eOverlayRequired overlayRequired = (eOverlayRequired)(this.m_overlaysRequired.objectForKey(((eOverlayComponentType)a).stringValue())).intValue();
			
			switch (overlayRequired)
			{
				case eOverlayRequired.eOverlayRequiredNo:
				{
					if (this.m_components[a] != null)
						this.unloadComponent((eOverlayComponentType)a);
				}
				break;
				
				case eOverlayRequired.eOverlayRequiredImmediate:
				{
					if (this.m_components[a] == null)
						this.loadComponent((eOverlayComponentType)a);
				}
				break;
				
				case eOverlayRequired.eOverlayRequiredDeferred:
				{
					if (this.m_components[a] == null)
						this.queueOverlayLoadImmediate((eOverlayComponentType)a);
				}
				break;
			}
		}
		
		// After clearing, each type must be declared again before the next cleanup to keep its
		// requirement.
		this.m_overlaysRequired.removeAllObjects();

		// Unity frees assets that are no longer referenced, which lets the assets of overlays just
		// unloaded be reclaimed.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Marks the type for a deferred load: cleanupOverlays pushes it onto the queue, and
	/// systemUpdate later loads one queued type per update.
	/// </summary>
	public void queueOverlayLoad(eOverlayComponentType component)
	{
		this.m_overlaysRequired.setObjectforKey(eOverlayRequired.eOverlayRequiredDeferred, ((OverlayComponentType)component).stringValue());
	}
    
    /// <summary>
    /// Appends straight to the FIFO, bypassing m_overlaysRequired, and loads even a type that is
    /// already present, since loadComponent replaces an existing instance. When 32 entries are
    /// already waiting, the request is dropped without notice.
    /// </summary>
    public void queueOverlayLoadImmediate(eOverlayComponentType component)
	{
        if (m_queuedLoadIndex < (int)eMaxQueuedLoadRequests.eMaxQueuedLoadRequests)
        {
            m_queuedLoadRequests[m_queuedLoadIndex] = component;
            m_queuedLoadIndex++;
        }
    }
	
    /// <summary>
    /// Each call loads at most one queued overlay, then updates every loaded component and moves it
    /// through its show/hide states according to this frame's show requests, and finally handles
    /// controller navigation.
    /// </summary>
    public override void systemUpdate(float timeStep)
    {
        if (m_queuedLoadIndex != 0)
        {
            // The failing entry is still dequeued below, so a broken overlay logs an error instead
            // of blocking the queue.
            try
            {
                loadComponent(m_queuedLoadRequests[0]);
            }
            catch(Exception e)
            {
                Debug.LogError("Error loading component " + m_queuedLoadRequests[0].ToString() + " Exception: " + e.ToString());
            }

            // The remaining entries shift left by one. Example: with three queued [A, B, C], A is
            // loaded, the count becomes 2 and the array becomes [B, C, marker, ...].
            m_queuedLoadIndex--;

            for (int a = 0; a < m_queuedLoadIndex; a++)
            {
                m_queuedLoadRequests[a] = m_queuedLoadRequests[a + 1];
            }
            
            // The freed tail is marked again so no slot past the count holds a stale type.
            for (int a = m_queuedLoadIndex; a < (int)eMaxQueuedLoadRequests.eMaxQueuedLoadRequests; a++)
            {
                m_queuedLoadRequests[a] = eOverlayComponentType.eOverlayComponentMax; //unused
            }
        }
        
        for (int a = 0; a < (int)eOverlayComponentType.eOverlayComponentMax; a++)
        {
            OverlayComponent component = m_components[a];
			
            if (component == null)
                continue;

            // Both updates run every frame for every loaded component, whether it is shown or not.
            component.updateComponent(timeStep);
			component.gameUpdate(timeStep);
            
            if (m_componentShowRequests[a] > 0)
            {
                switch (component.state)
                {
                    // Attaches the component to the core view once it is ready; the navigation
                    // targets change, so a rebuild is flagged.
                    case eOverlayComponentState.eOverlayComponentReadyToShow:
					{
	                    	component.addComponentToView();
                        	refreshNavigationPending = true;
					}
                    break;
                    case eOverlayComponentState.eOverlayComponentTransitionToShow:
                    case eOverlayComponentState.eOverlayComponentShowing:
                    break;
                    // A component that is hiding or hidden is asked to show again.
                    case eOverlayComponentState.eOverlayComponentTransitionToHide:
                    case eOverlayComponentState.eOverlayComponentReadyToHide:
                    case eOverlayComponentState.eOverlayComponentHidden:
                        component.show();
                    break;
                }
            }
            else
            {
                switch (component.state)
                {
                    // Not requested: a component that became ready but is no longer wanted is
                    // marked Hidden without being attached.
                    case eOverlayComponentState.eOverlayComponentReadyToShow:
                        component.state = eOverlayComponentState.eOverlayComponentHidden;
                        refreshNavigationPending = true;
                    break;
                    
                    case eOverlayComponentState.eOverlayComponentTransitionToShow:
                    case eOverlayComponentState.eOverlayComponentShowing:
                        component.hide();
                        refreshNavigationPending = true;
                    break;
                    
                    case eOverlayComponentState.eOverlayComponentTransitionToHide:
                    break;
                    
                    // The view is detached only after hiding has finished.
                    case eOverlayComponentState.eOverlayComponentReadyToHide:
						{
	                        component.removeComponentFromView();
                            refreshNavigationPending = true;
						}
                    break;
                    
                    case eOverlayComponentState.eOverlayComponentHidden:
                    break;
                }
            }

            // Reset so the component hides next frame unless showComponent is called again.
            m_componentShowRequests[a] = 0;
        } //for
        
        // Navigation upkeep runs only in controller mode; otherwise the no-selection counter
        // starts over.
        if (controllerIsUsed())
        {

            checkKeyNavigations();
        }
        else
        {
            nothing_selected_counter = 0;
        }
    }//update

    /// <summary>
    /// TV mode always counts as controller mode. Controller input is recorded, with the current
    /// time, for a controller scheme with touch, for a joystick push past 0.6 on either axis, and
    /// for any arrow, Return, KeypadEnter or JoystickButton0 press. A frame without those keys
    /// under a non-controller scheme clears the flag. The result stays true for 2 seconds after the
    /// last recorded input: input at 10.0 s still reports true at 11.5 s even if the flag was
    /// cleared.
    /// </summary>
    public bool controllerIsUsed()
    {
        if (GameStartup.tvMode)
            return true;

        if (UICamera.currentScheme == UICamera.ControlScheme.Controller) // Limited to controller because keyboard will set this as well
        {
            if (UICamera.mainCamera.GetComponent<UICamera>().useTouch)
            {
                lastKnownInputWasController = true;
                lastKnownControllerTime = Time.realtimeSinceStartup;
            }
            else if (Input.GetJoystickNames().Length > 0) //is there any joystick is connected?
            {
                 if (Mathf.Abs(Input.GetAxis("Vertical")) > 0.6f || Mathf.Abs(Input.GetAxis("Horizontal")) > 0.6f)
                 {
                     lastKnownInputWasController = true;
                     lastKnownControllerTime = Time.realtimeSinceStartup;
                 }
            }
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) ||
            Input.GetKeyDown(KeyCode.LeftArrow) ||
            Input.GetKeyDown(KeyCode.UpArrow) ||
            Input.GetKeyDown(KeyCode.DownArrow) ||
            Input.GetKeyDown(KeyCode.Return) ||
            Input.GetKeyDown(KeyCode.KeypadEnter) ||
            Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            lastKnownInputWasController = true;
            lastKnownControllerTime = Time.realtimeSinceStartup;
        }
        else if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
        {
            lastKnownInputWasController = false;
        }
        
        return (lastKnownInputWasController || Time.realtimeSinceStartup - lastKnownControllerTime < 2.0f);
    }
    
    /// <summary>
    /// Rebuilds UIKeyNavigation.list while a refresh is pending. On every call it then checks that
    /// a selectable navigation object is selected, and after a run of misses it restores focus
    /// through SetUIControllerFocus.
    /// </summary>
    private void checkKeyNavigations()
    {
        GameViewController gvc = GameControl.it().getCurrentGameViewController();

        if (refreshNavigationPending)
        {
            refreshNavigationPending = false;
            // The game view's navigation objects go in first, taken from its panel if present and
            // from its widget otherwise; inactive children are skipped.
            UIKeyNavigation.list.Clear();

            List<UIKeyNavigation> startingKeyNavList = new List<UIKeyNavigation>();
            if (gvc != null)
            {
                MonoBehaviour gvcObject = gvc.view.unityPanel != null ? gvc.view.unityPanel as MonoBehaviour : gvc.view.unityWidget as MonoBehaviour;
                if (gvcObject != null)
                {
                    UIKeyNavigation[] gvcKeynavArray = gvcObject.GetComponentsInChildren<UIKeyNavigation>(false);
                    for (int i = 0; i < gvcKeynavArray.Length; i++)
                    {
                        UIKeyNavigation.list.Add(gvcKeynavArray[i]);
                        startingKeyNavList.Add(gvcKeynavArray[i]);
                    }
                }
            }

            // Go through all the overlays, show the keynavigation ones (and all beneath those that aren't transparent)
            for (int component = (int)OverlayComponentType.eOverlayComponentMax - 1; component >= 0; component--)
            {
                OverlayComponent component_object = m_components[component];
                if (component_object == null)
                    continue;

                // Overlays are visited from the highest type index down. Only overlays entering or
                // in Showing, or whose state is the enum's default value, contribute navigation
                // objects.
                if (component_object.state == OverlayComponentState.eOverlayComponentTransitionToShow || component_object.state == OverlayComponentState.eOverlayComponentShowing || component_object.state == default(OverlayComponentState))                
                {
                    // A modal overlay discards everything collected so far, meaning the game view
                    // and overlays with a higher type index. Overlays with a lower index are
                    // visited afterwards and still add theirs.
                    if(component_object.IsModal())
                        UIKeyNavigation.list.Clear(); // remove all existing so only these can be targeted
                    MonoBehaviour componentObject = component_object.view.unityPanel != null ? component_object.view.unityPanel as MonoBehaviour : component_object.view.unityWidget as MonoBehaviour;

                    bool componentObjectContainedPreviouslySelected = false;
                    if (componentObject != null)
                    {
                        UIKeyNavigation[] componentKeyNavArray = componentObject.GetComponentsInChildren<UIKeyNavigation>(false);
                        for (int i = 0; i < componentKeyNavArray.Length; i++)
                        {
                            UIKeyNavigation.list.Add(componentKeyNavArray[i]);
                            if (componentObjectContainedPreviouslySelected == false && previousSelected.ContainsKey(componentKeyNavArray[i]))
                                componentObjectContainedPreviouslySelected = true;
                        }
                    }

                    // If a modal overlay holds no remembered selection, its default navigation
                    // object is recorded against itself so that SetUIControllerFocus can select
                    // it.
                    if (component_object.IsModal() && !componentObjectContainedPreviouslySelected)
					{
						UIKeyNavigation defaultKeyNav = component_object.GetDefaultKeyNav();
						if (defaultKeyNav != null)
							previousSelected[defaultKeyNav] = defaultKeyNav.gameObject;
					}
                }
            }
            
            UIKeyNavigation selectedKeynav = null;

            // The current selection is checked against the rebuilt list, directly or through the
            // navigation object its UIKeyNavReference points to. If it is no longer in the list,
            // it is remembered in previousSelected and deselected, so it can be restored when its
            // navigation returns.
            if (UICamera.selectedObject != null)
            {
                UIKeyNavigation keynav = UICamera.selectedObject.GetComponent<UIKeyNavigation>();
                if (keynav != null && !UIKeyNavigation.list.Contains(keynav))
                {
                    selectedKeynav = keynav;
                }else{
					UIKeyNavReference keynav_ref = UICamera.selectedObject.GetComponent<UIKeyNavReference>();
					if(keynav_ref != null && keynav_ref.keyNavRequiringFocus != null && !UIKeyNavigation.list.Contains(keynav_ref.keyNavRequiringFocus)){
						selectedKeynav = keynav_ref.keyNavRequiringFocus;
					}
				}
            }

            if (selectedKeynav != null)
            {
                previousSelected[selectedKeynav] = UICamera.selectedObject;
                UICamera.selectedObject = null;
                nothing_selected_counter = 0;
            }
        }
		// A pending selection takes precedence over the current one.
		GameObject obj_to_check = UICamera.selectedObject;
		if(UICamera.pendingSelectedObject != null)
			obj_to_check = UICamera.pendingSelectedObject;
        // The selection is invalid when nothing is selected, when the object is not selectable, or
        // when it carries neither UIKeyNavigation nor UIKeyNavReference.
        if (obj_to_check == null || !hasSelectableWidget(obj_to_check) || (obj_to_check.GetComponent<UIKeyNavigation>() == null && obj_to_check.GetComponent<UIKeyNavReference>() == null))
        {
            if (gvc == null || gvc.AllowAutoUIRefocus())
            {
                // The counter must exceed 5, so focus is restored on the seventh consecutive
                // invalid update: counts 0 through 5 are incremented, and the next call sees 6 and
                // refocuses.
                if (nothing_selected_counter > 5)
                {
                    SetUIControllerFocus();
                    nothing_selected_counter = 0;
                }
                else
                {
                    nothing_selected_counter++;
                }
            }
        }
        else
        {
            nothing_selected_counter = 0;
        }
    }

    /// <summary>
    /// Unloads every component, then clears the declarations and runs cleanupOverlays before
    /// releasing the dictionary and disposing the base.
    /// </summary>
    public override void Dispose()
    {
		for (int a = 0; a < (int)eOverlayComponentType.eOverlayComponentMax; a++)
            unloadComponent((OverlayComponentType)a);
        
        m_overlaysRequired.removeAllObjects();
        cleanupOverlays();
            
        m_overlaysRequired.release();

        base.Dispose();
    }

    /// <summary>
    /// The object must be active in the hierarchy. A UIWidget on it must be visible, a UIButton's
    /// tweenTarget, if set, must carry a visible UIWidget (a target without one fails), and a
    /// UIButtonColor must not be Disabled. Callers pass a non-null object.
    /// </summary>
    public static bool hasSelectableWidget(UnityEngine.GameObject go)
    {
		return go.activeInHierarchy // object active in hierarchy
			&& (go.GetComponent<UIWidget>() == null || go.GetComponent<UIWidget>().isVisible) // if there's a widget, is it also visible
			&& (go.GetComponent<UIButton>() == null || go.GetComponent<UIButton>().tweenTarget == null || (go.GetComponent<UIButton>().tweenTarget.GetComponent<UIWidget>() != null && go.GetComponent<UIButton>().tweenTarget.GetComponent<UIWidget>().isVisible)) // if it's a button, does it have a tweenTarget widget? if it does, is it visible?
			&& (go.GetComponent<UIButtonColor>() == null || go.GetComponent<UIButtonColor>().state != UIButtonColor.State.Disabled); // make sure it's not a disabled button colour component
    }
    
    /// <summary>
    /// Switches the scheme to Controller, then picks a new selection in two passes over
    /// UIKeyNavigation.list and assigns it, which clears the selection when neither pass finds one.
    /// allowReselectSame lets the current selection be chosen again.
    /// </summary>
    public void SetUIControllerFocus(bool allowReselectSame=false)
    {
        UICamera.currentScheme = UICamera.ControlScheme.Controller;

        GameObject new_selected = null;
		bool found_updated_element = false;
		// First pass: the first list entry with a remembered selection ends the pass. Its record
		// is removed even when the remembered object is no longer selectable or is already
		// selected, so one record is consumed per call.
		for(int i = 0; i < UIKeyNavigation.list.size && !found_updated_element; i++){
			UIKeyNavigation ui = UIKeyNavigation.list[i];
			if(previousSelected.ContainsKey(ui)){
				if(hasSelectableWidget(previousSelected[ui]))
				{
					if(allowReselectSame || previousSelected[ui] != UICamera.selectedObject) {
						new_selected = previousSelected[ui];
					}
				}
				previousSelected.Remove(ui);
				found_updated_element = true;
			}
		}

        

        // Fallback: the first selectable navigation object that is neither a UIInput nor a
        // DungeonFocus.
        if (new_selected == null)
        {
			bool found = false;
			for(int i = 0; i < UIKeyNavigation.list.size && !found; i++){
				if((hasSelectableWidget(UIKeyNavigation.list[i].gameObject) && UIKeyNavigation.list[i].gameObject.GetComponent<UIInput>() == null && UIKeyNavigation.list[i].GetComponent<DungeonFocus>() == null)){
					if(allowReselectSame || UIKeyNavigation.list[i].gameObject != UICamera.selectedObject) {
						new_selected = UIKeyNavigation.list[i].gameObject;
						found = true;
					}
				}
			}
        }
        UICamera.selectedObject = new_selected;

        // Puts the new selection's button colour into Hover so the focus shows.
        if (new_selected != null && new_selected.GetComponent<UIButtonColor>() != null && new_selected.GetComponent<UIButtonColor>().tweenTarget != null)
        {
            new_selected.GetComponent<UIButtonColor>().SetState(UIButtonColor.State.Hover, true);
        }
    }

    /// <summary>
    /// Any existing instance is unloaded first, so a load replaces rather than stacks. Each case
    /// builds the overlay class for the type and initialises it with m_coreView. Class names do not
    /// always match the type: eOverlayReportXP builds OverlayRewardXP.
    /// </summary>
    private void loadComponent(OverlayComponentType type)
    {
        if (m_components[(int)type] != null)
            unloadComponent(type);

        switch (type)
        {
            case OverlayComponentType.eOverlayMessageBox:
                m_components[(int)type] = new OverlayMessageBox().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayUIAlertView:
                m_components[(int)type] = new OverlayUIAlertView().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayMessageBoxPortrait:
                m_components[(int)type] = new OverlayMessageBoxPortrait().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlaySettings:
                m_components[(int)type] = new OverlaySettings().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayFPSCounter:
                m_components[(int)type] = new OverlayFPS().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayFadeToColour:
                m_components[(int)type] = new OverlayFadeToColour().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayCombatComplete:
                m_components[(int)type] = new OverlayCombatComplete().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlaySpawnUnits:
                m_components[(int)type] = new OverlaySpawnUnits().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayResurrection:
                m_components[(int)type] = new OverlayResurrection().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayEndTurnButton:
                m_components[(int)type] = new OverlayEndTurnButton().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlaySelectedUnit:
                m_components[(int)type] = new OverlaySelectedUnit().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayDungeonFocus:
                m_components[(int)type] = new OverlayDungeonFocus().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayCombatText:
                m_components[(int)type] = new OverlayCombatText().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlaySettlementIntro:
                m_components[(int)type] = new OverlaySettlementIntro().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayMapLocationInfo:
                m_components[(int)type] = new OverlayMapLocationInfo().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayAboutScreen:
                m_components[(int)type] = new OverlayAboutScreen().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayCreateParty:
                m_components[(int)type] = new OverlayCreateParty().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlaySelectSave:
                m_components[(int)type] = new OverlaySelectSave().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayReloadGame:
                m_components[(int)type] = new OverlayReloadGame().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayJournalNotification:
                m_components[(int)type] = new OverlayJournalNotification().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayJournal:
                m_components[(int)type] = new OverlayJournal().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayMainMenu:
                m_components[(int)type] = new OverlayMainMenu().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayDungeonIntro:
                m_components[(int)type] = new OverlayDungeonIntro().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayPowerPhase:
                m_components[(int)type] = new OverlayPowerPhase().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayMainMenuButton:
                m_components[(int)type] = new OverlayMainMenuButton().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayMapEventText:
                m_components[(int)type] = new OverlayMapEventText().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayHeaderTab:
                m_components[(int)type] = new OverlayHeaderTab().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayPartySelect:
                m_components[(int)type] = new OverlayPartySelect().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayWarriorSelect:
                m_components[(int)type] = new OverlayWarriorSelect().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayLocationDiscovered:
                m_components[(int)type] = new OverlayLocationDiscovered().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayCharacterView:
                m_components[(int)type] = new OverlayCharacterView().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayEvent:
                m_components[(int)type] = new OverlayEvent().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayReportXP:
                m_components[(int)type] = new OverlayRewardXP().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayGameVictoryScreen:
                m_components[(int)type] = new OverlayGameVictoryScreen().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayEnemyTurn:
                m_components[(int)type] = new OverlayEnemyTurn().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayTurnCounter:
                m_components[(int)type] = new OverlayTurnCounter().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayTimeCounter:
                m_components[(int)type] = new OverlayTimeCounter().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayGainAbility:
                m_components[(int)type] = new OverlayGainAbility().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayRegionInfo:
                m_components[(int)type] = new OverlayRegionInfo().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayFastTravel:
                m_components[(int)type] = new OverlayFastTravel().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayChangeName:
                m_components[(int)type] = new OverlayChangeName().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayWalletCounter:
                m_components[(int)type] = new OverlayWalletCounter().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayItemCard:
                m_components[(int)type] = new OverlayItemCard().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayTalent:
                m_components[(int)type] = new OverlayTalent().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayCharacterSheet:
                m_components[(int)type] = new OverlayCharacterSheet().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayBuyGold:
                m_components[(int)type] = new OverlayBuyGold().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayBuyMagic:
                m_components[(int)type] = new OverlayBuyMagic().initWithViewofType(m_coreView, type);
            break;
            // These three types leave their slot empty. Unlisted types fall to default, which also
            // leaves the slot empty after the unload above.
            case OverlayComponentType.eOverlayTopLayer:
                m_components[(int)type] = null;
            break;
            case OverlayComponentType.eOverlayRoomEditor:
                m_components[(int)type] = null;
            break;
            case OverlayComponentType.eOverlayMapScreenEditor:
                m_components[(int)type] = null;
            break;
            case OverlayComponentType.eOverlayGamesdayEnd:
                m_components[(int)type] = new OverlayGamesdayEnd().initWithViewofType(m_coreView, type);
            break;
            case OverlayComponentType.eOverlayIAP:
                m_components[(int)type] = new OverlayIAP().initWithViewofType(m_coreView, type);
                break;
            case OverlayComponentType.eOverlayWaitSpinner:
                m_components[(int)type] = new OverlayWaitController().initWithViewofType(m_coreView, type);
                break;
            case OverlayComponentType.eOverlayTutorialBanner:
                m_components[(int)type] = new OverlayTutorialBanner().initWithViewofType(m_coreView, type);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Does nothing for an unloaded type. The view is detached from its superview before dealloc
    /// and release, and the slot is cleared last so getComponent returns null afterwards.
    /// </summary>
    private void unloadComponent(OverlayComponentType type)
    {
        if (m_components[(int)type] == null)
            return;
            
        if (m_components[(int)type].view.superview != null)
            m_components[(int)type].view.removeFromSuperview();
        m_components[(int)type].dealloc();
        m_components[(int)type].release();
        m_components[(int)type] = null;
    }

    /// <summary>
    /// Forces checkKeyNavigations to rebuild the list on the next controller-mode update.
    /// </summary>
    public void refreshKeyNavigation()
    {
        refreshNavigationPending = true;
    }
}

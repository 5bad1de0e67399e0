// Stand-in for the NGUI UI toolkit: state only, renders nothing.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public bool dragStarted = false;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static ControlScheme currentScheme = ControlScheme.Mouse;
	public static MouseOrTouch currentTouch = null;
	public static int currentTouchID = -1;
	public static UICamera current = null;
	public static Camera currentCamera = null;
	public static GameObject hoveredObject;

	static GameObject mCurrentSelection = null;
	static GameObject mNextSelection = null;
	static bool mSelectionPending = false;
	static ControlScheme mNextScheme = ControlScheme.Controller;
	static MouseOrTouch mMouse = new MouseOrTouch();
	static MouseOrTouch mController = new MouseOrTouch();

	// a new run starts with no touch, no selection and the mouse scheme (PlayerLoop.Reset)
	internal static void ResetState()
	{
		currentScheme = ControlScheme.Mouse;
		currentTouch = null;
		currentTouchID = -1;
		current = null;
		currentCamera = null;
		hoveredObject = null;
		mCurrentSelection = null;
		mNextSelection = null;
		mSelectionPending = false;
		mNextScheme = ControlScheme.Controller;
	}

	public bool useMouse = true;
	public bool useTouch = true;
	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	public static Camera mainCamera
	{
		get
		{
			UICamera mouse = (list.size > 0) ? list[0] : null;
			return (mouse != null) ? mouse.cachedCamera : null;
		}
	}

	public static GameObject selectedObject
	{
		get { return mCurrentSelection; }
		set { SetSelection(value, currentScheme); }
	}

	// The object that becomes selected at the end of this frame.
	public static GameObject pendingSelectedObject
	{
		get { return mNextSelection; }
	}

	// A change of selection takes effect at the end of the frame, as NGUI's does.
	static void SetSelection(GameObject go, ControlScheme scheme)
	{
		if (mSelectionPending)
		{
			mNextSelection = go;
		}
		else if (mCurrentSelection != go)
		{
			mNextSelection = go;
			mNextScheme = scheme;
			mSelectionPending = true;
			if (list.size == 0) ChangeSelection(null);
		}
	}

	static void ChangeSelection(UICamera cam)
	{
		mSelectionPending = false;
		if (mCurrentSelection != null)
		{
			current = cam;
			Notify(mCurrentSelection, "OnSelect", false);
			current = null;
		}
		mCurrentSelection = mNextSelection;
		mNextSelection = null;
		if (mCurrentSelection != null)
		{
			current = cam;
			currentCamera = (cam != null) ? cam.cachedCamera : null;
			currentScheme = mNextScheme;
			Notify(mCurrentSelection, "OnSelect", true);
			current = null;
		}
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		// Only the object itself is messaged; NGUI also forwards each event to a generic event
		// handler when one is set.
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// The UI camera that draws the given layer.
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < list.size; ++i)
		{
			UICamera cam = list[i];
			Camera uc = cam.cachedCamera;
			if (uc != null && (uc.cullingMask & layerMask) != 0) return cam;
		}
		return null;
	}

	// Finds the collider under the screen position, through each UI camera.
	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		for (int i = 0; i < list.size; ++i)
		{
			UICamera cam = list[i];
			if (!cam.enabled || !cam.gameObject.activeInHierarchy) continue;
			Camera uc = cam.cachedCamera;
			if (uc == null) continue;
			currentCamera = uc;
			Ray ray = uc.ScreenPointToRay(inPos);
			float dist = uc.farClipPlane - uc.nearClipPlane;
			// This takes the nearest hit of a single 3D raycast. NGUI instead gathers all hits and
			// picks the UI widget of greatest depth, and it can also use 2D physics.
			if (Physics.Raycast(ray, out hit, dist, uc.cullingMask))
			{
				hoveredObject = hit.collider.gameObject;
				return true;
			}
		}
		hit = new RaycastHit();
		return false;
	}

	void Awake()
	{
		list.Add(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (list.size == 0 || list[0] != this) return;

		// useTouch is never read, so touches are not processed, unlike NGUI, which handles them as
		// well as the mouse.
		if (useMouse) ProcessMouse();
		ProcessKeys();
	}

	// The mouse: press, drag, release and click, sent to the object under the pointer.
	void ProcessMouse()
	{
		bool pressed = Input.GetMouseButtonDown(0);
		bool unpressed = Input.GetMouseButtonUp(0);
		bool held = Input.GetMouseButton(0);
		Vector2 pos = Input.mousePosition;
		// Only the left button is read, and nothing happens without it: no OnHover, OnScroll or
		// right and middle clicks are sent, unlike NGUI.
		if (!pressed && !unpressed && !held) return;

		current = this;
		currentCamera = cachedCamera;
		currentTouchID = -1;
		currentTouch = mMouse;
		mMouse.delta = pressed ? Vector2.zero : pos - mMouse.pos;
		mMouse.pos = pos;
		mMouse.last = mMouse.current;
		RaycastHit hit;
		mMouse.current = Raycast(pos, out hit) ? hit.collider.gameObject : null;
		hoveredObject = mMouse.current;
		if (pressed) currentScheme = ControlScheme.Mouse;

		ProcessTouch(pressed, unpressed);

		currentTouch = null;
		current = null;
	}

	// The keyboard and controller: arrows and cancel go to the selected object as OnKey, submit presses and clicks it.
	void ProcessKeys()
	{
		int vertical = GetDirection(KeyCode.UpArrow, KeyCode.DownArrow);
		int horizontal = GetDirection(KeyCode.RightArrow, KeyCode.LeftArrow);
		bool submitDown = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.JoystickButton0);
		bool submitUp = Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.JoystickButton0);
		bool cancel = Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1);
		if (vertical == 0 && horizontal == 0 && !submitDown && !submitUp && !cancel) return;

		current = this;
		currentCamera = cachedCamera;
		currentScheme = ControlScheme.Controller;
		if (vertical != 0) Notify(mCurrentSelection, "OnKey", vertical > 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
		if (horizontal != 0) Notify(mCurrentSelection, "OnKey", horizontal > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
		if (cancel) Notify(mCurrentSelection, "OnKey", KeyCode.Escape);

		currentTouchID = -100;
		currentTouch = mController;
		mController.delta = Vector2.zero;
		mController.current = mCurrentSelection;
		ProcessTouch(submitDown, submitUp);
		currentTouch = null;
		current = null;
	}

	static int GetDirection(KeyCode up, KeyCode down)
	{
		if (Input.GetKeyDown(up)) return 1;
		if (Input.GetKeyDown(down)) return -1;
		return 0;
	}

	void LateUpdate()
	{
		if (mSelectionPending && list[0] == this) ChangeSelection(this);
	}

	// Sends the events of the current touch: OnPress, OnSelect, OnDragStart, OnDrag, OnDragEnd and OnClick.
	public void ProcessTouch(bool pressed, bool unpressed)
	{
		if (pressed)
		{
			if (currentTouch.pressed != null) Notify(currentTouch.pressed, "OnPress", false);
			currentTouch.pressed = currentTouch.current;
			currentTouch.dragged = currentTouch.current;
			currentTouch.clickNotification = ClickNotification.BasedOnDelta;
			currentTouch.totalDelta = Vector2.zero;
			currentTouch.dragStarted = false;
			Notify(currentTouch.pressed, "OnPress", true);
			if (currentTouch.pressed != mCurrentSelection) selectedObject = currentTouch.pressed;
		}
		else if (currentTouch.pressed != null && currentTouch.delta.sqrMagnitude != 0f)
		{
			currentTouch.totalDelta += currentTouch.delta;
			float mag = currentTouch.totalDelta.magnitude;
			if (!currentTouch.dragStarted && mag > mouseDragThreshold)
			{
				currentTouch.dragStarted = true;
				Notify(currentTouch.dragged, "OnDragStart", null);
			}
			if (currentTouch.dragStarted) Notify(currentTouch.dragged, "OnDrag", currentTouch.delta);
			if (mag > mouseClickThreshold) currentTouch.clickNotification = ClickNotification.None;
		}

		// No OnDrop, OnDoubleClick, OnDragOver or OnDragOut is sent here, unlike NGUI.
		if (unpressed)
		{
			if (currentTouch.dragStarted) Notify(currentTouch.dragged, "OnDragEnd", null);
			Notify(currentTouch.pressed, "OnPress", false);
			if (currentTouch.pressed == currentTouch.current && currentTouch.clickNotification != ClickNotification.None)
				Notify(currentTouch.pressed, "OnClick", null);
			currentTouch.pressed = null;
			currentTouch.dragged = null;
			currentTouch.dragStarted = false;
		}
	}
}

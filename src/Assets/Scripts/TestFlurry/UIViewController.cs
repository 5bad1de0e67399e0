using System;
using System.IO;
using System.Reflection;
using UnityEngine;

using ELROREL;
using Parse;

/// <summary>
/// 
/// UIViewController
/// 
/// One view controller = one nib UI
/// Handles manipulation of the view and action callbacks started from the UI
/// Android: iOS's UIApplication / screen buttons / app launch => Belrevan approximations using GUIText/API etc or put into [$ELROREL tools]
/// 
/// </summary>
public class UIViewController : UIGestureRecognizerDelegate {
	/// <summary>
	/// Upon init, these fields are assigned with the transforms/widgets/etc of the same names in the imported UI.
	/// To hook up the UI to richgraphics logic, call UIView.addTarget() etc.
	/// </summary>
	public UIView view;

    public static Font alternateFont = null;

	public UIViewController() {
	}
	
	/// <summary>
	/// WARNING: NOT THE SAME SEMANTICS AS iOS!
	/// I.e.: This method doesn't do release iOS style ref counting, because we don't need it (custom logic in $ELROREL), but it does destroy the UI, so can't use the UI after this is called.
	/// All UIViews that Instantiate()d assets in their fields (Image assets, NSData assets, sound effects, prefabs, etc.) will be destroyed.
	/// </summary>
	public void release() {
        if (view.unityPanel != null) {
            UnityEngine.Object.Destroy(view.unityPanel.gameObject);
        } else if (view.unityWidget != null) {
            UnityEngine.Object.Destroy(view.unityWidget.gameObject);
        }
		view.release();
		view = null;
	}
	
	/// <summary>
	/// 
	/// explicit destructor for this object
	/// 
	/// </summary>
	public virtual void dealloc(){
	}

	/// <summary>
	/// 
	/// defines what happens when the undefined ios viewDidLoad() method gets called
	/// 
	/// </summary>
	protected virtual void viewDidLoad(){
	}

    private void ChangeLabelColours() {
        UILabel[] foundWidgets = view.unityPanel != null ? view.unityPanel.GetComponentsInChildren<UILabel>(true) : view.unityWidget.GetComponentsInChildren<UILabel>(true);

        var celestialGrey = new Color(0.33f, 0.33f, 0.33f, 1.0f);
        foreach (UILabel widget in foundWidgets) {
            if (Mathf.Abs(widget.color.r - celestialGrey.r) < float.Epsilon) {
                if (Mathf.Abs(widget.color.g - celestialGrey.g) < float.Epsilon) {
                    if (Mathf.Abs(widget.color.b - celestialGrey.b) < float.Epsilon) {
                        if (Mathf.Abs(widget.color.a - celestialGrey.a) < float.Epsilon) {
                            widget.color = Color.black;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// To allow full-screen iPad/iPhone assets to become fullscreen (even aspect ratios wider than 1024x768's)
    /// </summary>
    private void ResizeFullScreenImages() {
        UIWidget[] foundWidgets = view.unityPanel != null ? view.unityPanel.GetComponentsInChildren<UIWidget>(true) : view.unityWidget.GetComponentsInChildren<UIWidget>(true);

        foreach (UIWidget widget in foundWidgets) {
            if (widget.width == 1024 && widget.height == 768) {
                if (widget is UITexture || widget is UISprite || widget.GetType() == typeof(UIWidget)) {
                    if (widget.transform.childCount == 0) {
                        var uiStretch = widget.gameObject.AddComponent<UIStretch>();
                        uiStretch.uiCamera = GameObject.Find("UI Camera").camera;
                        uiStretch.style = UIStretch.Style.FillKeepingRatio;
                        uiStretch.initialSize = new Vector2(1024, 768);

                        // http://www.tasharen.com/forum/index.php?topic=1212.0 Aspect ratio math here, similar for iOS 16:9 iPhone/iPad
                        CGRect extraFrame = getFullscreenAspectCorrectFrame();
                        Vector3 tempLocalPos = widget.transform.localPosition;
                        tempLocalPos.x += extraFrame.origin.x;
                        tempLocalPos.y -= extraFrame.origin.y;
                        widget.transform.localPosition = tempLocalPos;
                    }
                }
            }
        }
    }

    public static void SetReflectedFieldValues(object target, Transform root, UIView owningView) {
        Transform[] allTransforms = root.GetComponentsInChildren<Transform>(true);

        foreach (Transform child in allTransforms) {
            // Find the variable in the UIViewController with the same name
            if (child.name.StartsWith("m_") && child != root.transform) {
                var field = target.GetType().GetField(child.name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field == null) {
                    field = target.GetType().BaseType.GetField(child.name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                }

                if (field != null) {
                    // ensure no circular creation
                    if (child.GetComponent<UIOutletAssignment>() == null) {
                        // Next instantiate our UIView and assign it to the child
                        UIView uiObj = null;
                        Type arrayType = null;

                        if (child.GetComponent<UIButton>()) {
                            uiObj = new ELROREL.UIButton(child.GetComponent<UIButton>());
                        } else if (child.GetComponent<SetLabelText>() && child.GetComponent<SetLabelText>().type > 0) {
                            if (child.GetComponent<SetLabelText>().type == 1) {
                                uiObj = new UITextField(child.GetComponent<UIInput>());
                            } else if (child.GetComponent<SetLabelText>().type == 2) {
                                uiObj = new UITextView(child.GetComponent<UILabel>());
                            }
                        } else if (child.GetComponent<UITable>()) {
                            uiObj = new UITableView(child.GetComponent<UITable>());
                        } else if (child.GetComponent<UIWidget>() || child.GetComponent<UIPanel>()) {
                            Type baseUIType = null;
                            object widgetType = null;
                            Type widgetActualType = null;

                            if (child.GetComponent<UIPanel>() != null) {
                                widgetType = child.GetComponent<UIPanel>();
                                widgetActualType = typeof(UIPanel);
                            } else {
                                widgetType = child.GetComponent<UIWidget>();
                                widgetActualType = typeof(UIWidget);
                            }

                            // Check if we're using a collection type of field, if so we need to go deeper to get the type
                            if (field.FieldType.IsGenericType && typeof(UIView).IsAssignableFrom(field.FieldType.GetGenericArguments()[0])) {
                                baseUIType = field.FieldType.GetGenericArguments()[0];
                            } else if (typeof(UIView).IsAssignableFrom(field.FieldType)) {
                                baseUIType = field.FieldType;
                            }

                            if (baseUIType != null) {
                                // Prepare for a generic array of UIview of the field's view type
                                arrayType = typeof(NSArray<>).MakeGenericType(new Type[] { baseUIType });
                                // Check to see if we're using a custom class name
                                if (child.GetComponent<CustomClassName>() != null) {
                                    var customType = Type.GetType(child.GetComponent<CustomClassName>().className);

                                    if (customType != null) {
                                        baseUIType = customType;
                                    }
                                }

                                // Find the right constructor and instantiate the new UIView
                                var constructor = baseUIType.GetConstructor(new Type[] { widgetActualType });
                                if (constructor != null) {
                                    uiObj = (UIView)constructor.Invoke(new object[] { widgetType });
                                } else {
                                    
                                    constructor = baseUIType.GetConstructor(Type.EmptyTypes);
                                    if (constructor != null) {
                                        uiObj = (UIView)constructor.Invoke(null);
                                        uiObj.unityWidget = child.GetComponent<UIWidget>();
                                        uiObj.unityPanel = child.GetComponent<UIPanel>();

                                    } else {
                                        Debug.LogError("Failed to find appropriate constructor for " + child.name);
                                    }
                                }
                            }
                        }



                        if (uiObj == null) {
                            Debug.LogError("Failed to assign field value for " + child.name + " due to null uiObj");
                        } else {
                            if (uiObj.GetType() != typeof(UIView) && uiObj.GetType() != typeof(UITouchlessView) && uiObj.GetType() != typeof(UIImageView) && uiObj.GetType() != typeof(UITableView) && uiObj.GetType() != typeof(UITextField) && uiObj.GetType() != typeof(UITextView) && uiObj.GetType() != typeof(ELROREL.UILabel) && uiObj.GetType() != typeof(ELROREL.UIButton)) {
                                uiObj.initWithCoder(null);
                                uiObj.awakeFromNib();
                            }

                            if (arrayType == null) {
                                arrayType = typeof(NSArray<>).MakeGenericType(new Type[] { uiObj.GetType() });
                            }

                            // add the object to the owning view
                            owningView.subviews.Add(uiObj);
                            uiObj.superview = owningView;

                            // Now assign the field with the child in C# variable and in Unity's typing system
                            if (field.FieldType.IsInstanceOfType(uiObj)) {
                                field.SetValue(target, uiObj);
                                child.gameObject.AddComponent<UIOutletAssignment>().assignedTo = uiObj;
                            } else if (field.FieldType.IsAssignableFrom(arrayType)) {
                                var subfield = field.GetValue(target);

                                if (subfield == null) {
                                    subfield = arrayType.GetConstructor(Type.EmptyTypes).Invoke(null);
                                    field.SetValue(target, subfield);
                                }
                                arrayType.GetMethod("Add").Invoke(subfield, new object[] { uiObj });
                                child.gameObject.AddComponent<UIOutletAssignment>().assignedTo = uiObj;
                            } else {
                                Debug.LogError("Failed to assign field value for " + child.name + " due to type mismatch");
                            }
                        }
                    }
                }
            }
        }

        SetupButtonCallbacks(target, root.gameObject);
        CheckFont(root.gameObject);
	}

    public static void CheckFont(GameObject rootGameObject) {
        if (GameStartup.androidSystemFont) {
            if (alternateFont == null) {
                alternateFont = Resources.Load(GlobalMembersRGLabel.s_fontNames[2]) as Font;
            }
            
            UILabel[] uiLabels = rootGameObject.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel uiLabel in uiLabels) {
                uiLabel.trueTypeFont = alternateFont;
            }
        }
    }

    public static void SetupButtonCallbacks(object messageTarget, GameObject rootGameObject) {
        NGUIButtonCallback[] uiOnPressCallbacks = rootGameObject.GetComponentsInChildren<NGUIButtonCallback>(true);
        foreach (NGUIButtonCallback onPressCallback in uiOnPressCallbacks) {
            // Don't permit blank values
            if (messageTarget.GetType().GetMethod(onPressCallback.onPressedCallback.TrimEnd(":".ToCharArray()), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null) {
                UIButtonAttachment uiButtonAttachment = onPressCallback.GetComponent<UIButtonAttachment>();

                if (uiButtonAttachment == null) {
                    uiButtonAttachment = onPressCallback.gameObject.AddComponent<UIButtonAttachment>();
                    uiButtonAttachment.messageTarget = messageTarget;
                }
            }
        }

        UIButton[] uiButtons = rootGameObject.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton uiButton in uiButtons) {
            // Setup keyboard navigation
            if (uiButton.GetComponent<UIKeyNavigation>() == null && uiButton.GetComponent<SuppressKeyNav>() == null) {
                uiButton.gameObject.AddComponent<UIKeyNavigation>();
            }

            bool isControllerMode = GameStartup.tvMode;
            if (!isControllerMode && (Input.GetJoystickNames().Length > 0)) {
                isControllerMode = true;
            }

            if (isControllerMode && uiButton.hoverSprite == uiButton.normalSprite && !string.IsNullOrEmpty(uiButton.pressedSprite)) {
                uiButton.hoverSprite = uiButton.pressedSprite;
            }
        }
    }

	/// <summary>
	/// 
	/// this implicit constructor initialize the nib with the same name of the view controller
	/// It plays the role of the initWithNibName:bundle: method of iOS
	/// 
	/// </summary>
	public virtual object initWithNibNamebundle(string nibNameOrNil, NSBundle nibBundleOrNil)
    {
        if (nibNameOrNil == null)
        {
            string jsonPath = null;
            if (this.GetType().Name.EndsWith("Controller"))
            {
                jsonPath = AssetManager.getFilePath(NSString.stringWithFormat("%", this.GetType().Name.Substring(0, this.GetType().Name.LastIndexOf("Controller"))), "nib");
            }
            if (jsonPath == null)
            {
                jsonPath = AssetManager.getFilePath(NSString.stringWithFormat("%", this.GetType().Name), "nib");
            }
            nibNameOrNil = Path.GetFileNameWithoutExtension(jsonPath);
        }

        if (nibNameOrNil != null) {
            view = new UIView();

            GameObject uiObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/" + nibNameOrNil));
            view.unityPanel = uiObject.GetComponent<UIPanel>();

            if (view.unityPanel != null) {
                view.unityPanel.transform.parent = GameObject.Find("UICoreView").transform;
                view.unityPanel.transform.localPosition = Vector3.zero;
                view.unityPanel.transform.localScale = Vector3.one;
            } else {
                view.unityWidget = uiObject.GetComponent<UIWidget>();
                view.unityWidget.transform.parent = GameObject.Find("UICoreView").transform;
                view.unityWidget.transform.localPosition = Vector3.zero;
                view.unityWidget.transform.localScale = Vector3.one;
            }

            UIViewController.SetReflectedFieldValues(this, uiObject.transform, view);

            // Find sprites that are 1024 by 768 and resize
            ResizeFullScreenImages();

            ChangeLabelColours();

            // Disable controls
            foreach (Transform child in view.unityPanel != null ? view.unityPanel.transform : view.unityWidget.transform) {
                if (child.name != "view") {
                    child.gameObject.SetActive(false);
                }
            }

            uiObject.SetActive(false);
        }
        else
        {
            this.view = new UIView();
        }
        this.view.controller = this;
        this.view.enableCallback = viewDidLoad;
        return this;
    }

    public virtual UIViewController initWithCoder(NSCoder aDecoder)
    {
        return this;
    }

    public virtual void awakeFromNib()
    {

    }

	// in iOS, getFullscreenFrame() is 1024x768; depending on their metrics, this can be exactly the iPad GUI, or letterbox one of the longer sides of an iPhone device
	// thus, because the Unity GUI camera will try to keep its edges, it's best to just assume that any iOS UI elements assigned will be iPad dimensions, and then allow our
	// Unity UI apparatus to cope with any aspect ratio (e.g. camera edges may move the panel edges, without the use of the equivalents of iOS setFrame():, and without naming the 
	// frame getFullscreenFrame() which is inaccurate)
    
    /// <summary>
    /// Computes the geometrically correct hidden GUI area for a fullscreen-spanning iPad asset to be shown at aspect (e.g 16:9 for iPhone)
    /// See http://www.tasharen.com/forum/index.php?topic=1212.0 Aspect ratio math here, similar for iOS 16:9 iPhone/iPad, with the pivot point calculation that compensates for UIStretch's modifications of the sprite's local pivot
    /// </summary>
	public static CGRect getFullscreenAspectCorrectFrame() {
		float curAspect = (float)Screen.width / (float)Screen.height, init43Aspect = (float)(4.0f / 3.0f);
		float scaleBy4To3Coords = 1024.0f * curAspect / init43Aspect;
		float newHeightAt4To3Coords = scaleBy4To3Coords / (init43Aspect);
		return CGRect.Make((-(scaleBy4To3Coords - 1024.0f) * 0.5f), (-(newHeightAt4To3Coords - 768.0f) * 0.5f), scaleBy4To3Coords, newHeightAt4To3Coords);
	}
	public static CGRect getFullscreenFrame() {
		float curAspect = (float)Screen.width / (float)Screen.height, init43Aspect = (float)(4.0f/3.0f);
		float scaleBy4To3Coords = 1024.0f * curAspect / init43Aspect;
		return CGRect.Make((-(scaleBy4To3Coords-1024.0f) * 0.5f), (float) 0.0, scaleBy4To3Coords, (float) 768.0f);
	}
    public static float getFullscreenExtraHalfWidth() {
        float curAspect = (float)Screen.width / (float)Screen.height, init43Aspect = (float)(4.0f / 3.0f);
        float scaleBy4To3Coords = 1024.0f * curAspect / init43Aspect;
        return (scaleBy4To3Coords - 1024.0f) * 0.5f;
    }

	public void performSelectorOnMainThreadwithObjectwaitUntilDone(SelectorDelegate sel, object o, bool waitUntilDone) {
		sel();
	}
	public void performSelectorOnMainThreadwithObjectwaitUntilDone(ValueTypeParamDelegate sel, ValueType v, bool waitUntilDone)
    {
        sel(v);
	}

	public void presentViewControlleranimatedcompletion(UIViewController switchTo, bool animated, SelectorDelegate completion) {
		throw new Exception();
	}

	public virtual void recalculateDepthCallback(ref int currentDepth) {}

	public delegate void SelectorDelegate();

	public delegate void ValueTypeParamDelegate(ValueType slot);
}

/// <summary>
/// 
/// Replaces iOS keyboard management
/// 
/// Unity android keyboard editor control (TouchScreenKeyboard) appears on edit controls. This control is called TouchscreenKeyboard, but its just an Android Keyboard component
/// Android: custom $ELROREL GUI screen keyboard
/// 
/// </summary>
public class TouchScreenKeyboardProxy {

	private TouchScreenKeyboard unityKeyboard = null; // Use a Unity Component :)
    private bool usingAlternate = false;
	
	public TouchScreenKeyboardProxy() {
		
	}

    /// <summary>
    /// Android argument only parameters keyboardType, multiline
    /// whilst secure, alert and textPlaceholder are iOS5.1+, but only on handsets. 
    /// Replaces iOS keyboard management
    /// Unity android keyboard editor control (TouchScreenKeyboard) appears on edit controls. This control is called TouchscreenKeyboard, but its just an Android Keyboard component
    /// Android: custom $ELROREL GUI screen keyboard
    /// </summary>
	public static TouchScreenKeyboardProxy Open(string textValue, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "") {

		TouchScreenKeyboardProxy obj  = new TouchScreenKeyboardProxy();
        if(GameStartup.tvMode) {
            obj.usingAlternate = true;
            AndroidKeyboard.Open(textValue);
        } else {
            obj.usingAlternate = false;
            obj.unityKeyboard = TouchScreenKeyboard.Open(textValue, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
        }
        
		return obj;
	}

    public string text {
        set {
            if(usingAlternate) {
                AndroidKeyboard.Text = value;
            } else {
                this.unityKeyboard.text = value;
            }
        } 
        get {
            if(usingAlternate) {
                return AndroidKeyboard.Text;
            }
            return this.unityKeyboard.text;
        }
    }

    public bool done {
        get {
            if(usingAlternate) {
                return AndroidKeyboard.IsDone;
            }
            return this.unityKeyboard.done;
        }
    }

    public bool active {
        get {
            if(usingAlternate) {
                return AndroidKeyboard.IsVisible;
            }
            return this.unityKeyboard.active;
        }
        set {
            if(usingAlternate) {
                if(!value) {
                    AndroidKeyboard.Close();
                }
            } else {
                this.unityKeyboard.active = value;
            }
            
        }
    }
    public bool wasCanceled {
        get {
            if(usingAlternate) {
                return AndroidKeyboard.IsCanceled;
            }
            return this.unityKeyboard.wasCanceled;
        }
    }
}

using UnityEngine;

/// <summary>
/// Full-screen highlight widget that hands map input to MapCrawler or to the metagame controller,
/// depending on the control scheme.
/// </summary>
public class MapFocus : MonoBehaviour
{
    private static MapFocus singleton = null;
    public static bool isInitialised() { return singleton != null; }
    public GameObject SelectedImage;
    private UIViewGestureBehaviour meta_controller;

    public static void initialise(Transform parent)
    {
        if (singleton == null)
        {
            GameObject map_focus = Object.Instantiate(Resources.Load("Prefabs/ControllerInput/MapFocus", typeof(GameObject))) as GameObject;
            map_focus.name = "MapFocus";
            map_focus.transform.parent = parent;
            singleton = map_focus.GetComponent<MapFocus>();
        }
    }
    /// <summary>
    /// Needs the singleton to exist; callers check isInitialised first.
    /// </summary>
    public static UIKeyNavigation getKeyNav()
    {
        return singleton.GetComponent<UIKeyNavigation>();
    }
    public static void destroy()
    {
        if (singleton != null)
        {
            Destroy(singleton.gameObject);
            singleton = null;
        }
    }
    public static void Enable(bool enabled)
    {
        if (singleton != null)
            singleton.gameObject.SetActive(enabled);
    }

    void Start()
    {
        // size the selection texture to cover the whole screen
        UITexture img = SelectedImage.GetComponent<UITexture>();
        // With a manual height of 720 at 16:9, the texture is 1280 by 720 and the widget sits at
        // (640, -360).
        float aspect = Screen.width / (float)Screen.height;
        int size = GetComponentInParent<UIRoot>().manualHeight;
        img.height = size;
        img.width = (int)(size * aspect);

        SelectedImage.SetActive(false);

        // Necessary to ensure map can be navigated from top left
        transform.localPosition = new Vector3(0.5F * size * aspect, (-0.5F) * size, 0.0F);

        // Find the controller for the metagame when this object is clicked
        UIViewGestureBehaviour[] metaControllers = FindObjectsOfType<UIViewGestureBehaviour>();
        foreach (UIViewGestureBehaviour mc in metaControllers)
        {
            if (mc.name.Contains("MetaGameController"))
            {
                meta_controller = mc;
                break;
            }
        }
    }

    void Update()
    {
        // Possible to ReleaseInputFocus only with KeyNav - will now select the MapFocus widget again
        if (!MapCrawler.Active && Input.GetKeyUp(KeyCode.JoystickButton2) && UIKeyNavigation.list.Contains(singleton.gameObject.GetComponent<UIKeyNavigation>()))
            OnClick();
    }

    // Forward all input events I am interested in
    void OnClick()
    {
        // Under touch or mouse, input goes to the metagame controller and the highlight is hidden.
        if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
        {
            meta_controller.OnClick();
            OnSelect(false);
        }
        else
            MapCrawler.TakeInputFocus();

    }
    void OnSelect(bool isSelected)
    {
        // The highlight follows selection only under the controller scheme.
        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
        {
            SelectedImage.SetActive(isSelected);
        }
        else if (!isSelected) 
        {
            // safeguard against this being deactivated when touch controller enabled
            SelectedImage.SetActive(false);
        }
    }
    void OnPress(bool pressed)
    {
        if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
        {
            meta_controller.OnPress(pressed);
            OnSelect(false);
        }
    }
    void OnHover(bool isOver)
    {
        if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
            meta_controller.OnHover(isOver);
        // explicitly ignore any controller input
    }
}

/*
 * Lets a controller or keyboard step a selection between map locations linked to the current one,
 * while the camera glides toward the selection. A single instance is created from a prefab by
 * initialise, cleared by destroy or OnDestroy, and reached through static members. TakeInputFocus
 * builds the location list and selects the current location. Arrow keys then call MoveTile, which
 * picks the best-scoring location and taps it on the map screen, and Update pans the camera each
 * frame. ReleaseInputFocus taps far off the map to clear the selection and drops focus.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapCrawler : UIKeyNavReference
{
    /// <summary>
    /// Weight of squared distance against angle in degrees in ComputeScore.
    /// </summary>
    private const float DIST_SQR_VS_ANGLE_RATIO = 10.0F;
    /// <summary>
    /// The camera stays still while its squared distance to the selected location is within this.
    /// </summary>
    private const float CAMERA_MAX_DIST_SQR     = 2.0F;
    private const float CAMERA_MOVE_SPEED       = 0.2F;

    private static MapCrawler singleton = null;
    /// <summary>
    /// True only while an instance exists and holds input focus.
    /// </summary>
    public static bool Active { get { return singleton != null && singleton.has_focus; } }

    private bool has_focus;
    private List<Vector2> locations;
    private int selected_index;
    private int lastSelectedIndex = -1; // Last selected index to only invoke MapScreen.it().onTap when the index changes
    ELROREL.Camera camera;

    public static void initialise()
    {
        if (singleton == null)
        {
            GameObject map_crawler = Object.Instantiate(Resources.Load("Prefabs/ControllerInput/MapCrawler", typeof(GameObject))) as GameObject;
            map_crawler.name = "MapCrawler";
            singleton = map_crawler.GetComponent<MapCrawler>();
        }
    }
    public static void destroy()
    {
        if (singleton != null)
        {
            Destroy(singleton.gameObject);
            singleton = null;
        }
    }

    void Start()
    {
        camera = ELROREL.Camera.getActiveCamera();
    }

    void Update()
    {
        if (has_focus)
        {
            if (Input.GetKeyUp(KeyCode.JoystickButton2))
            {
                ReleaseInputFocus();
            }
            else
            {
                // move camera
                Vector4 cam_pos = camera.getPosition();
                // Only x and y differ, so the camera moves in the map plane and keeps its z and w.
                Vector4 move, diff = new Vector4(locations[selected_index].x - cam_pos.x, locations[selected_index].y - cam_pos.y, 0.0F, 0.0F);
                float sqr_dif = diff.sqrMagnitude - CAMERA_MAX_DIST_SQR;
                if (sqr_dif > 0.0F)
                {
                    // The step scales the full offset by the square root of the excess, so the
                    // camera moves faster the further away it is. Example: offset length 2 gives
                    // sqr 4 and excess 2, about 1.41 × 0.016 s × 0.2, so it moves about 0.45% of
                    // the offset this frame.
                    move = cam_pos + diff * (Mathf.Sqrt(sqr_dif) * Time.deltaTime * CAMERA_MOVE_SPEED);
                    camera.setPosition(move);
                }

                // Picks up MapFocus's key navigation if MapFocus was created after focus was
                // taken.
                if (keyNavRequiringFocus == null && MapFocus.isInitialised())
                    keyNavRequiringFocus = MapFocus.getKeyNav();
            }
        }
    }
    void OnDestroy()
    {
        singleton = null;
    }

    /// <summary>
    /// Up is +y in map coordinates. Escape and joystick button 1 both release focus.
    /// </summary>
    void OnKey(KeyCode key)
    {
        switch (key)
        {
            case KeyCode.LeftArrow:
                MoveTile(new Vector2(-1.0F, 0.0F));
                break;
            case KeyCode.RightArrow:
                MoveTile(new Vector2(+1.0F, 0.0F));
                break;
            case KeyCode.UpArrow:
                MoveTile(new Vector2(0.0F, +1.0F));
                break;
            case KeyCode.DownArrow:
                MoveTile(new Vector2(0.0F, -1.0F));
                break;
            case KeyCode.Escape:
            case KeyCode.JoystickButton1:
                ReleaseInputFocus();
                break;
            default: break;
        }
    }
    void OnClick()
    {
        OverlayComponent locationInfo = OverlayManager.it().getComponent(OverlayComponentType.eOverlayMapLocationInfo);
        // The click is forwarded only while the location info panel is both enabled and showing.
        if (locationInfo.isEnabled && locationInfo.getComponentState() == OverlayComponentState.eOverlayComponentShowing)
        {
            // Hijack the onClick event for the currently showing location
            locationInfo.view.unityPanel.GetComponentInChildren<UIButton>().SendMessage("OnClick");
            ReleaseInputFocus();
        }
    }
    /// <summary>
    /// Repeated notifications with no change in focus do nothing.
    /// </summary>
    void OnSelect(bool isSelected)
    {
        if (!isSelected && has_focus)
        {
            ReleaseInputFocus();
        }
        else if (isSelected && !has_focus)
        {
            TakeInputFocus();
        }
    }

    public static void TakeInputFocus()
    {
        if (singleton != null)
        {
            // Steal focus from controller/kb select
            UICamera.currentScheme = UICamera.ControlScheme.Controller;
            // Making this the selected UI object sends later key and click events here instead of
            // the focused widget.
            UICamera.selectedObject = singleton.gameObject;

            // The list is rebuilt on every focus, so locations revealed or linked since last time
            // are included.
            singleton.GeneratePossibleLocations();
            singleton.has_focus = true;
            if (MapFocus.isInitialised())
                singleton.keyNavRequiringFocus = MapFocus.getKeyNav();
        }
    }
    public void ReleaseInputFocus()
    {
        // tap an out of the way location to de-select any item
        MapScreen.it().onTap(new Vector4(1000.0F, 1000.0F, 0.0F, 1.0F));
        // Reset so the next MoveTile always taps its choice, even if it picks the previous index.
        lastSelectedIndex = -1;
        OverlayManager.it().SetUIControllerFocus(false);
        has_focus = false;
    }

    /// <summary>
    /// Keeps visible or appearing locations that are the current location or have exactly one link
    /// row from it. Each such representation costs one database query.
    /// </summary>
    private void GeneratePossibleLocations()
    {
        locations = new List<Vector2>();
        MapStatus map_status = Adventure.it().getMapStatus();
        NSMutableDictionary representations = MapScreen.it().getMapLocationRepresentations();
        bool rep_changed = false;

        // gather linked locations and coordinates
        foreach (DictionaryValueItem map_rep in representations.Values)
        {
            MapLocationRepresentation curr_rep = (MapLocationRepresentation)map_rep.pointerValue();
            if (curr_rep.getState() == MapLocationState.eMapLocationVisible ||
                curr_rep.getState() == MapLocationState.eMapLocationTransitionToVisible)
            {
                MapLocation curr_loc = curr_rep.getMapLocation();
                string link_txt = NSString.stringWithFormat("SELECT distance FROM linkLocationNetwork WHERE start_location_id=%i AND end_location_id=%i",
                    map_status.getCurrentLocationID(), curr_loc.getID());
                SQLResult result = new SQLResult(Database.it().queryDatabase(link_txt));
                bool is_linked = result.getRowCount() == 1;
                if (is_linked || map_status.getCurrentLocationID() == curr_loc.getID())
                {
                    float x = 0.0F, y = 0.0F;
                    curr_loc.getPosition(ref x, ref y);
                    locations.Add(new Vector2(x, y));
                    if (map_status.getCurrentLocationID() == curr_loc.getID())
                    {
                        // If the current location is not in the list, selected_index keeps its old
                        // value and no tap happens.
                        selected_index = locations.Count - 1;
                        rep_changed = true;
                    }
                }
            }
        }
        if (rep_changed)
        {
            // Tapping the current location shows it as selected on the map.
            MapScreen.it().onTap(new Vector4(locations[selected_index].x, locations[selected_index].y, 0.0F, 1.0F));
            lastSelectedIndex = selected_index;
        }
    }
    /// <summary>
    /// Scans every other location. Since best_score starts at 10000, locations scored 20000 never
    /// win. If none lies ahead, new_index stays at selected_index.
    /// </summary>
    private void MoveTile(Vector2 direction)
    {
        Vector2 current_loc = locations[selected_index];
        int num_locations = locations.Count;
        float best_score = 10000.0F;
        int test_index, new_index = selected_index;

        for (test_index = 0; test_index < num_locations; ++test_index)
        {
            if (test_index != selected_index)
            {
                float test_score = ComputeScore(current_loc, locations[test_index], direction);
                if (test_score < best_score)
                {
                    best_score = test_score;
                    new_index = test_index;
                }
            }
        }

        // Taps only when the choice differs from the last tapped index.
        if (new_index != lastSelectedIndex)
        {
            selected_index = new_index;
            lastSelectedIndex = new_index;
            MapScreen.it().onTap(new Vector4(locations[selected_index].x, locations[selected_index].y, 0.0F, 1.0F));
        }
    }

    /// <summary>
    /// Example: current (0,0), direction (1,0). Test (1,1) has dot 1, squared distance 2 and angle
    /// 45, so its score is 45+20=65. Test (2,0) scores 0+40=40 and wins. Test (0,1) has dot 0 and
    /// gets 20000.
    /// </summary>
    private static float ComputeScore(Vector2 current, Vector2 test, Vector2 direction)
    {
        Vector2 dif = test - current;
        float dot = Vector2.Dot(direction, dif);
        if (dot > 0.0F)
        {
            float dist_sqr = dif.SqrMagnitude(); // the square should give an edge to selecting at an angle to the maximal direction
            float angle = Vector2.Angle(direction, dif);
            return angle + dist_sqr * DIST_SQR_VS_ANGLE_RATIO; // the empiric part - fine tuned until it felt nice!
        }
        // Perpendicular or backward locations get this score, above MoveTile's starting threshold.
        return 20000.0F;
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// Singleton that owns the map camera, the tour stop markers and the exhibition dropdown, and swaps
/// between the XR and desktop map roots and rigs.
/// </summary>
public class MapManager : MonoBehaviour, IVRSwitchable
{
    [Header("Assign in Inspector")]
    [SerializeField] private GameObject mapMarkerPrefab;
    [SerializeField] GameObject xrMapRoot;
    [SerializeField] GameObject desktopMapRoot;
    [SerializeField] TMP_Dropdown xrDropdown;
    [SerializeField] TMP_Dropdown desktopDropdown;


    public static MapManager Instance { get; private set; }

    /// <summary>
    /// Set from the camera in Awake, then overwritten each time the camera is fitted to the
    /// markers.
    /// </summary>
    public static float defaultZoom;
    private static float cameraHeight = 100;
    public static Camera mapCamera { get; private set; }
    private static GameObject player;
    private static GameObject mapBlueprint;
    private static GameObject map;
    /// <summary>
    /// Static state outlives any single instance, so markers created before a reload stay listed
    /// until Clear runs.
    /// </summary>
    private static List<GameObject> mapMarkers = new List<GameObject>();

    private static TMP_Dropdown dropdown;
    private static bool followPlayer = false;
    private static bool inExhibitionMode;
    /// <summary>
    /// The mode the markers were last set up for; null until the first SetGameMode.
    /// </summary>
    private static GameMode? shownMode;
    public static bool ManualOverrideActive { get; private set; } = false;

    private static TextMeshProUGUI mapStatusText;
    private static RectTransform statusLineRectTransform;

    private static float minOrthoSize = 10f;
    /// <summary>
    /// Zoom limits for the orthographic size; Zoom(bool) and Zoom(float) keep the size inside 10 to
    /// 130, but fitting to markers can go above 130.
    /// </summary>
    private static float maxOrthoSize = 130;
    private static float zoomScaleFactor = 1f;



    private static List<Tour> currentTours = new List<Tour>();
    private static Dictionary<Tour, Material> materialAssignments = new Dictionary<Tour, Material>();
    private static bool materialsInitialized;


    void OnEnable()
    {
        CentralHandler.onChangeMode += SetGameMode;
        VRToggler.onVRToggled += SetVRMode;
        FlightMovementProvider.flightChange += OnVRMovementChanged;
        // Relies on Awake having already set dropdown; OnEnable runs after Awake on the same
        // object, so the order holds.
        dropdown.onValueChanged.AddListener((int a) => OnDropdownValueChanged(dropdown));
        Actions.onAnnotationChanged += ToggleMapDisplayForAnnotation;
        TourManager.onTourStopChanged += OnTourStopChanged;

        // Calling SetVRMode here also runs SetGameMode, so markers and dropdown are rebuilt every
        // time the component is enabled.
        SetVRMode(VRToggler.InVR);
    }
    void OnDisable()
    {
        CentralHandler.onChangeMode -= SetGameMode;
        VRToggler.onVRToggled -= SetVRMode;
        FlightMovementProvider.flightChange -= OnVRMovementChanged;
        dropdown.onValueChanged.RemoveAllListeners();
        Actions.onAnnotationChanged -= ToggleMapDisplayForAnnotation;
        TourManager.onTourStopChanged -= OnTourStopChanged;
    }
    void Awake()
    {
        Debug.Log("[MapManager] Awake start");
        // Only this component is destroyed, not its GameObject, and the duplicate leaves the static
        // fields alone.
        if (Instance != null && Instance != this) { Destroy(this); return; }
        else Instance = this;

        // GetComponent is called straight on the lookup result, so a missing MapCamera tag throws
        // here before the null check.
        mapCamera = GameObject.FindGameObjectWithTag("MapCamera").GetComponent<Camera>();
        if (mapCamera != null) { defaultZoom = mapCamera.orthographicSize; }
        else { Debug.LogError("Map camera not found! Make sure the map camera is tagged MapCamera and exists in the scene."); }

        mapBlueprint = GameObject.FindGameObjectWithTag("MapBlueprint");
        if (mapBlueprint != null) { mapBlueprint.SetActive(true); }
        else { Debug.LogError("Map blueprint not found! Make sure the map blueprint object is tagged MapBlueprint and exists in the scene."); }

        player = GameObject.FindGameObjectWithTag("DesktopRig");
        if (player == null) { Debug.LogError("Player object not found! Make sure the player object is tagged DesktopRig and exists in the scene."); }

        // MapManager is initialized in its scene wthout using the VR toggler. It needs to look where it's supposed to look.
        if (mapMarkerPrefab == null || xrMapRoot == null || desktopMapRoot == null || xrDropdown == null || desktopDropdown == null) { Debug.LogError("MapManager is missing one or more required references! Check to make sure everything is assigned in the inspector."); }
        else
        {
            // Picks the map root from the current VR state because Awake can run before any VR
            // toggle event has fired.
            map = VRToggler.InVR ? xrMapRoot : desktopMapRoot;
            dropdown = VRToggler.InVR ? xrDropdown : desktopDropdown;

            dropdown.ClearOptions();
        }

        // Runs even when the inspector check failed; map is then null and FindStatusText throws.
        mapStatusText = FindStatusText(map);  // Set the reference to the status text component and make sure it's set to the correct one depending on what mode we're in
        if (mapStatusText != null) statusLineRectTransform = mapStatusText.transform.parent.GetComponent<RectTransform>();
        else { Debug.LogError("Map status text not found! Make sure there is an object called MapStatusText somewhere in the Map object's hierarchy."); }


        Debug.Log("[MapManager] Awake complete. map=" + map?.name + ", dropdown=" + dropdown?.name);
    }
    void Update()
    {
        // Not overridden -> Recenter the map camera on the player
        if (followPlayer && !ManualOverrideActive)
        {
            Recenter();
        }
    }

    public static void SetManualOverride(bool active) // Called by MapPannerZoomer
    {
        ManualOverrideActive = active;
    }

    /// <summary>
    /// Starting to move with the VR rig hands control back to player following.
    /// </summary>
    static void OnVRMovementChanged(bool movingNow) // Called when we start moving with the VR rig -> Cancel manual override)
    {
        if (movingNow) ManualOverrideActive = false;
    }

    #region Map marker stuff
    //exhibition mode method, takes in a list of tours
    public static void Add(List<Tour> tours)
    {
        // Keeps the list by reference, so dropdown index i maps to currentTours[i - 1], with index
        // 0 being "Show all tours".
        currentTours = tours;
        dropdown.ClearOptions(); //remove annotations from dropdown
        // Colours are built only once per mode entry, so a tour keeps its colour when the filter
        // changes; ResetMaterials forces new ones.
        if (!materialsInitialized) materialAssignments = new Dictionary<Tour, Material>(); //store material used for each tour
        TMP_Dropdown.OptionData optionAll = new TMP_Dropdown.OptionData();
        optionAll.text = "Show all tours";
        dropdown.options.Add(optionAll);
        for (int i = 0; i < tours.Count; i++)
        {
            Tour t = tours[i];
            if (!materialsInitialized)
            {
                // Add throws if the list holds the same tour twice.
                materialAssignments.Add(t, new Material(Shader.Find("Unlit/Color")));
                // Hues are spread evenly around the colour wheel; with 4 tours the hues are 0,
                // 0.25, 0.5 and 0.75.
                materialAssignments[t].color = Color.HSVToRGB((float)i / tours.Count, 0.5f, 0.8f);
            }
            Add(t);
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData();
            option.text = t.title;
            dropdown.options.Add(option);
        }
        materialsInitialized = true;

    }
    public static void Add(Tour t)
    {
        foreach (TourStop ts in t.tourStops)
        {
            Add(ts);
        }

    }

    public static void Add(TourStop ts)
    {
        GameObject mapMarkerObj = Object.Instantiate(MapManager.Instance.mapMarkerPrefab);
        MapMarkerInteractable mapMarkerInteractable = mapMarkerObj.GetComponentInChildren<MapMarkerInteractable>();
        mapMarkerInteractable.tourStop = ts;
        // The dictionary lookup throws if the stop's tour was never given a material, for example
        // a single tour added outside Add(List<Tour>).
        if (inExhibitionMode && materialAssignments[ts.tour] != null) mapMarkerInteractable.SetMaterial(materialAssignments[ts.tour]);
        mapMarkerObj.transform.position = ts.transform.position;
        mapMarkerObj.name = ts.name;
        mapMarkers.Add(mapMarkerObj);
        // The camera is refitted after each marker, so N stops cause N refits; an empty list never
        // reaches here.
        CenterAndZoomCameraToObjects(mapMarkers);
    }

    public static void Clear()
    {
        foreach (GameObject g in mapMarkers)
        {
            Destroy(g.gameObject);
        }
        mapMarkers.Clear();
    }

    static void ResetMaterials()
    {
        foreach (Material m in materialAssignments.Values) Destroy(m);
        materialAssignments = new Dictionary<Tour, Material>();
        materialsInitialized  = false;
    }



    public static void SetStatusLine(bool show, string statusText)
    {
        mapStatusText.text = statusText;

        if (VRToggler.InVR)
        {
            mapStatusText.transform.parent.gameObject.SetActive(show);
        }
        else
        {
            // On desktop the status line sits 20 pixels to the right of the mouse cursor.
            statusLineRectTransform.position = new Vector3(Mouse.current.position.ReadValue().x + 20, Mouse.current.position.ReadValue().y, statusLineRectTransform.position.z);
            mapStatusText.transform.parent.gameObject.SetActive(show);
        }

    }

    // Called when a dropdown option is chosen in exhibition mode
    static void OnDropdownValueChanged(TMP_Dropdown d)
    {
        // Rebuilds markers from scratch for the chosen filter; index 0 shows all tours.
        Clear();
        if (d.value == 0)
        {
            // This also rebuilds the dropdown options, and materials are kept because
            // materialsInitialized stays true.
            Add(currentTours);
        }
        else
        {
            Add(currentTours[d.value - 1]);
        }
    }
    #endregion
    #region Map movement and zooming stuff
    /// <summary>
    /// Fits the orthographic camera to the markers. objects must not be empty, since objects[0] is
    /// read directly.
    /// </summary>
    static Vector3 CenterAndZoomCameraToObjects(List<GameObject> objects)
    {
        // Get bounding box of all map markers
        Bounds b = new Bounds(objects[0].transform.position, Vector3.zero);
        for (int i = 1; i < objects.Count; i++)
            b.Encapsulate(objects[i].transform.position);

        // Set orthographic size to enclose those objects
        float maxSize = Mathf.Max(0, Mathf.Max(b.size.x, b.size.z));

        // Example: markers spanning 60 on x give size 30, then a shift of 30/3.5 ≈ 8.57 gives a
        // final size ≈ 38.57.
        mapCamera.orthographicSize = Mathf.Max(minOrthoSize, maxSize / 2);
        // The padding also moves the camera in -x by the same amount, so the markers sit
        // off-centre inside the padded view.
        float shift = (mapCamera.orthographicSize / 3.5f);
        mapCamera.orthographicSize += shift;
        defaultZoom = mapCamera.orthographicSize;

        // Move camera over markers' bounding box (looking straight down)
        MoveTo(new Vector3(b.center.x - shift, cameraHeight, b.center.z));



        return b.center;
    }

    public static void Recenter()
    {
        MoveTo(player.transform.position);
    }
    public static void Move(Vector3 delta)
    {
        mapCamera.transform.position += delta;
    }

    public static void MoveTo(Vector3 point)
    {
        Vector3 pos = new Vector3(point.x, cameraHeight, point.z);
        mapCamera.transform.position = pos;
    }

    public static void Zoom(bool zoomIn)
    {
        if (zoomIn)
        {
            mapCamera.orthographicSize = Mathf.Max(minOrthoSize, mapCamera.orthographicSize / 2);
        }
        else
        {
            mapCamera.orthographicSize = Mathf.Min(maxOrthoSize, mapCamera.orthographicSize * 2);
        }
    }

    public static void Zoom(float delta) // Called by MapPannerZoomer
    {
        if (delta != 0)
        {
            // Equivalent to size * (1 - delta * zoomScaleFactor); with delta 0.05 the size shrinks
            // by 5%, and a negative delta grows it.
            float newSize = mapCamera.orthographicSize - mapCamera.orthographicSize / (1f / delta * zoomScaleFactor);
            mapCamera.orthographicSize = Mathf.Clamp(newSize, minOrthoSize, maxOrthoSize);
        }
    }

    public static void Pan(Vector2 direction) // Called by MapPanButtons
    {
        // Panning stops following the player, as dragging and scrolling do.
        ManualOverrideActive = true;
        // The y component is cameraHeight, but MoveTo discards y, so only x and z move, each by
        // half the orthographic size per unit of direction.
        Vector3 dir = new Vector3(direction.x, cameraHeight, direction.y);
        // Move in the x/z directions depending on the axes' direction
        MoveTo(mapCamera.transform.position + (mapCamera.orthographicSize / 2) * dir);
    }
    #endregion
    #region Exhibition mode list stuff

    // Shows map markers for all tours that are included in exhibition mode
    static void SetGameMode(GameMode mode)
    {
        // Only a change of mode clears here: a VR toggle passes the same mode, and the markers of
        // the tour being played or edited, which TourManager and TourCreationModeManager add,
        // stay. Exhibition mode clears again below, after ResetMaterials, and rebuilds its own.
        if (mode != shownMode) Clear();
        shownMode = mode;

        inExhibitionMode = mode == GameMode.Exhibition;
        followPlayer = mode == GameMode.Exploration;

        if (inExhibitionMode)
        {
            // The dropdown's parent panel is shown only in Exhibition mode.
            dropdown.transform.parent.gameObject.SetActive(true);
            ResetMaterials();
            List<Tour> exhibitionTours = new List<Tour>();
            foreach (Tour t in CentralHandler.tours.Values)
            {
                if (t.includeInExhibitionMode) exhibitionTours.Add(t);
            }
            Clear();
            Add(exhibitionTours);
        }
        else
        {
            dropdown.transform.parent.gameObject.SetActive(false);
        }

        Debug.Log("[MapManager] SetGameMode called. inExhibitionMode=" + inExhibitionMode + ", followPlayer=" + followPlayer + ", dropdown=" + dropdown.name + ", dropdown.gameObject.activeSelf=" + dropdown.gameObject.activeSelf);
    }
    #endregion
    public void SetVRMode(bool on)
    {
        // Detaches the old dropdown before swapping, so only the active dropdown triggers a
        // rebuild.
        dropdown.onValueChanged.RemoveAllListeners();

        if (on)
        {
            player = GameObject.FindGameObjectWithTag("XRRig");
            map = xrMapRoot;
            dropdown = xrDropdown;
            mapStatusText = FindStatusText(map);
            // Throws if this map root has no MapStatusText.
            statusLineRectTransform = mapStatusText.transform.parent.GetComponent<RectTransform>();
        }
        else
        {
            player = GameObject.FindGameObjectWithTag("DesktopRig");
            map = desktopMapRoot;
            dropdown = desktopDropdown;
            mapStatusText = FindStatusText(map);
            statusLineRectTransform = mapStatusText.transform.parent.GetComponent<RectTransform>();
        }

        dropdown.onValueChanged.AddListener((int a) => OnDropdownValueChanged(dropdown));

        Debug.Log("[MapManager] SetVRMode called. on=" + on + ", map=" + map?.name + ", dropdown=" + dropdown?.name + ", InVR=" + VRToggler.InVR);

        SetGameMode(CentralHandler.Mode); // Rehresh the map and its dropdown options since we might move from VR to desktop or vice versa
    }

    static TextMeshProUGUI FindStatusText(GameObject go)
    {
        // This finds the "MapStatusText" object and sets it to the reference. Only does this if the "MapStatusText" object exists
        Transform mapStatusText = null;
        // Find only searches direct children, so every descendant is checked for a child with this
        // name; the first one found wins.
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            mapStatusText = t.Find("MapStatusText");
            if (mapStatusText != null) break;
        }
        if (mapStatusText == null) return null;
        TextMeshProUGUI statusTextComponent = mapStatusText.GetComponent<TextMeshProUGUI>();

        if (statusTextComponent != null)
        {
            return statusTextComponent;
        }
        return null;
    }

    private void ToggleMapDisplayForAnnotation(bool annotationOn, Annotation a)
    {
        if (VRToggler.InVR)
        {
            // In VR the map is hidden while an annotation is shown; desktop keeps the map visible.
            map.SetActive(!annotationOn);
        }
    }


    void OnTourStopChanged(TourStop tourStop)
    {
        // The stop itself: in VR the rig's teleport is still queued here.
        MoveTo(tourStop.transform.position);
    }
}

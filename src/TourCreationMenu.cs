using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is attached to the Tour Creation Menu and control editing tours,
/// including changing tour stop locations, tour stop eras, information, audio, etc
/// </summary>
public class TourCreationMenu : MonoBehaviour
{
    // singleton instance of this class
    public static TourCreationMenu Instance { get; private set; }
    
    [Header("UI Element Assignments")]
    // reference to button to save the tour
    [SerializeField] private Button saveTourButton;
    // reference to button to create a new tour stop
    [SerializeField] private Button createTourStopButton;
    // reference to field used to input the tour title
    [SerializeField] private TMP_InputField titleInputField;

    [Header("Submenu Placement")] 
    // the parental object of submenu entries
    [Tooltip("The parent under which all submenus should be placed")]
    [SerializeField] private GameObject entryParent;
    // the prefab of a submenu entry
    [Tooltip("The prefab of the submenu to place as a child of the Entry Parent")]
    [SerializeField] private GameObject entryPrefab;
    
    [Header("Related menus")]
    // reference to audio creation menu
    [SerializeField] private AudioCreationMenu acm;
    
    // the copied version of the tour being considered to handle editing the tour
    private Tour createdTour;
    // the original tour being considered
    private Tour originalTour;
    // reference to the teleporter in the scene
    private Teleporter teleporter;
    // the entry in the UI that is currently "Selected"
    private TourCreationMenuEntry currentEntry;

    /// <summary>
    /// Perform singleton setup and find a Teleporter in scene objects.
    /// </summary>
    private void Awake()
    {
        // find the teleporter
        teleporter = FindObjectOfType<Teleporter>();
        // If an instance already exists, destroy this instance
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        // Otherwise, set this instance as the singleton
        Instance = this;
    }

    /// <summary>
    /// Add listeners when this object becomes active.
    /// </summary>
    private void OnEnable()
    {
        AddListeners();
    }

    /// <summary>
    /// Remove listeners when this object becomes inactive.
    /// </summary>
    private void OnDisable()
    {
        RemoveListeners();
    }

    /// <summary>
    /// Remove listeners when this object is destroyed.
    /// This method is not obsolete by the above, this object can still be considered
    /// 'active' even if it's been destroyed.
    /// </summary>
    private void OnDestroy()
    {
        RemoveListeners();
    }

    /// <summary>
    /// Setups this menu to edit the passed tour.
    /// </summary>
    /// <param name="originalTour">The tour to edit.</param>
    /// <param name="createdTour">A copy of originalTour.</param>
    public void Setup(Tour originalTour, Tour createdTour)
    {
        // destroy children
        foreach (Transform child in entryParent.transform)
        {
            // Destroy takes effect at the end of the frame. During this frame the old entries are
            // still children and come before the new ones created below.
            Destroy(child.gameObject);
        }
        // set tours
        this.originalTour = originalTour;
        // In this class all edits go to createdTour; originalTour is only passed to Save.
        this.createdTour = createdTour;
        // create entries
        foreach (TourStop savedTourStop in createdTour.tourStops)
        {
            CreateEntry(savedTourStop);
        }
        // update title
        titleInputField.text = createdTour.title;
    }

    /// <summary>
    /// Removes all tour stops in the MapManger, and readds them, resetting their positions.
    /// </summary>
    private void ResetMap()
    {
        // Rebuilt from createdTour, so the map follows its current order and positions.
        MapManager.Clear();
        foreach (TourStop ts in createdTour.tourStops)
        {
            MapManager.Add(ts);
        }
    }
    
    /// <summary>
    /// Sets the given tour stop's position to the current VR Player's position and rotation.
    /// </summary>
    /// <param name="ts">The tour stop to update.</param>
    public void SetTourStopLocation(TourStop ts)
    {
        // The stop takes the rig's full pose, including rotation.
        ts.transform.position = VRToggler.Instance.currentRig.transform.position;
        ts.transform.rotation = VRToggler.Instance.currentRig.transform.rotation;
        ResetMap();
    }
    
    /// <summary>
    /// Moves the given tour stop ahead roughly one "tour stop" in the path.
    /// </summary>
    /// <param name="ts">The tour stop to move ahead</param>
    public void MoveTourStopAhead(TourStop ts)
    {
        // Index 0 is the first stop of the tour.
        int tourStopIndex = createdTour.GetTourStopIndex(ts);
        // if the tour stop is at the front (highest priority) part of the tour, it can't move any higher
        if (tourStopIndex != 0)
        {
            // otherwise, move ahead
            SwapTourStops(tourStopIndex, tourStopIndex - 1);
        }
    }

    /// <summary>
    /// Moves the given tour stop behind roughly one "tour stop" in the path.
    /// </summary>
    /// <param name="ts">The tour stop to move behind</param>
    public void MoveTourStopBehind(TourStop ts)
    {
        int tourStopIndex = createdTour.GetTourStopIndex(ts);
        // if the tour stop is not at the end of the tour, then it can move
        if (tourStopIndex < createdTour.tourStops.Count - 1)
        {
            // move back
            SwapTourStops(tourStopIndex, tourStopIndex + 1);
        }
    }
    
    /// <summary>
    /// Moves the tour stop with index i to the position (priority) j, 
    /// and the tour stop with index j to the tour stop at priority i.
    /// </summary>
    /// <param name="i">The index of a tour stop.</param>
    /// <param name="j">The priority to switch with.</param>
    private void SwapTourStops(int i, int j)
    {
        // update in list
        TourStop tourStopI = createdTour.tourStops[i];
        // The tourStops list and the children of entryParent are kept in the same order; index
        // lookups here and in DeleteTourStop rely on it.
        TourStop tourStopJ = createdTour.tourStops[j];
        createdTour.tourStops[i] = tourStopJ;
        createdTour.tourStops[j] = tourStopI;
        // update in UI list
        Transform childI = entryParent.transform.GetChild(i);
        Transform childJ = entryParent.transform.GetChild(j);
        // Moving childI to j already shifts childJ, and the second call puts it at i. Example:
        // with children A,B,C,D and i=0, j=2, the first call gives B,C,A,D and the second gives
        // C,B,A,D.
        childI.SetSiblingIndex(j);
        childJ.SetSiblingIndex(i);
    }

    /// <summary>
    /// Switches focus to the audio recording menu to record narration for the given tour stop.
    /// </summary>
    /// <param name="ts">The tour stop to edit.</param>
    public void RecordTourStopAudio(TourStop ts)
    {
        if (ts != null)
        {
            // ts is assigned before activation because the audio menu's OnEnable reads it to load
            // the existing narration.
            acm.ts = ts;
            acm.gameObject.SetActive(true);
            // This menu stays hidden while recording; the audio menu reactivates it when it quits.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Deletes the given tour stop.
    /// </summary>
    /// <param name="ts">The tour stop to delete.</param>
    public void DeleteTourStop(TourStop ts)
    {
        // The index is read before RemoveTourStop shifts the list, and picks the matching UI child
        // through the shared order.
        int i = createdTour.GetTourStopIndex(ts);
        Transform child = entryParent.transform.GetChild(i);
        // defensive check to avoid future null pointer exceptions
        if (currentEntry == child)
        {
            ChangeCurrentEntry(null);
        }
        createdTour.RemoveTourStop(ts);
        child.GetComponent<TourCreationMenuEntry>().RemoveListeners();
        if (currentEntry?.tourStop == ts)
        {
            currentEntry = null;
        }
        // Destroy is deferred, so the child is still under entryParent during the loop below.
        Destroy(child.gameObject);
        // children following entry must be backshifted by one to preserve number order
        foreach (Transform childTransform in entryParent.transform)
        {
            int siblingIndex = childTransform.GetSiblingIndex();
            if (siblingIndex > i)
            {
                childTransform.SetSiblingIndex(siblingIndex - 1);
            }
        }
        ResetMap();
    }
    
    /// <summary>
    /// Ensures only one entry can be 'selected' at a time
    /// </summary>
    /// <param name="newEntry">The entry that should now be 'selected'</param>
    public void ChangeCurrentEntry(TourCreationMenuEntry newEntry)
    {
        currentEntry?.SetCurrent(false);
        currentEntry = newEntry;
        // Passing null clears the selection.
        newEntry?.SetCurrent(true);
    }

    /// <summary>
    /// Creates a tour stop copied from the current player position. 
    /// </summary>
    private void CreateTourStop()
    {
        if (createdTour != null)
        {
            // next number tour stop
            int numTourStops = createdTour.tourStops.Count;
            // setup a copied tour stop
            TourStop newTourStop = new GameObject().AddComponent<TourStop>();
            // The name uses the count before adding, so with 3 stops the new one is "Stop #4". The
            // stop starts at the rig's current pose, era and uncertainty view.
            newTourStop.Setup(
                createdTour, 
                "Stop #" + (numTourStops + 1),
                VRToggler.Instance.currentRig.transform.position,
                VRToggler.Instance.currentRig.transform.rotation,
                null,
                null,
                (Era)TimelineManager.CurrentEra,
                UncertaintyViewManager.current,
                null);
            // adds the tour stop to the created tour.
            createdTour.AddTourStop(newTourStop);
            // create an entry
            CreateEntry(newTourStop);
            // add the tour stop on the map
            MapManager.Add(newTourStop);
        }
    }

    /// <summary>
    /// Creates an entry at the bottom of the queue with the given tour stop.
    /// </summary>
    /// <param name="ts">The Tour Stop to manage.</param>
    private void CreateEntry(TourStop ts)
    {
        GameObject entry = Instantiate(entryPrefab);
        entry.GetComponent<TourCreationMenuEntry>().Setup(ts);
        // worldPositionStays false keeps the prefab's local layout under the UI parent. The entry
        // goes last, matching the stop appended to the list.
        entry.transform.SetParent(entryParent.transform, false);
        entry.transform.SetSiblingIndex(entryParent.transform.childCount - 1);
    }

    /// <summary>
    /// Saves the current created tour and makes a copy of it to handle subsequent edits.
    /// </summary>
    private void SaveTour()
    {
        if (createdTour != null)
        {
            TourDataManager.Instance.Save(createdTour, originalTour, true);
            // The saved tour becomes the original and a fresh copy takes further edits. Setup
            // rebuilds the entries so they point at the new copy's stops.
            originalTour = createdTour;
            createdTour = originalTour.MakeCopy();
            Setup(originalTour, createdTour);
        }
    }

    /// <summary>
    /// Sets the title of the created tour.
    /// </summary>
    /// <param name="title">The new tour title</param>
    private void SetTourTitle(string title)
    {
        if (createdTour != null)
        {
            createdTour.title = title;
        }
    }

    /// <summary>
    /// Add listeners to buttons and input fields.
    /// </summary>
    private void AddListeners()
    {
        saveTourButton.onClick.AddListener(SaveTour);
        createTourStopButton.onClick.AddListener(CreateTourStop);
        // The title is written only when editing ends, not on every keystroke.
        titleInputField.onEndEdit.AddListener(SetTourTitle);
    }

    /// <summary>
    /// Remove all listeners from buttons and input fields.
    /// </summary>
    private void RemoveListeners()
    {
        // RemoveAllListeners clears only listeners added from code; ones set in the inspector
        // stay.
        saveTourButton.onClick.RemoveAllListeners();
        createTourStopButton.onClick.RemoveAllListeners();
        titleInputField.onEndEdit.RemoveAllListeners();
    }
}

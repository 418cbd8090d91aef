/*
 * Builds the tour selection list in the intro scene. Awake keeps one static Instance and destroys
 * any duplicate. Each OnEnable sets the title and buttons from the mode stored on
 * IntroSceneManager. It then instantiates one entry for each tour in CentralHandler.tours that
 * reports itself shown for that mode and the VR choice. OnDisable destroys every entry, so each
 * opening rebuilds the list from the current tours.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SelectATourMenu : MonoBehaviour
{
    public static SelectATourMenu Instance { get; private set; }

    [Header("UI Element Assignments")]
    [SerializeField] private Button importButton;
    [SerializeField] private Button createButton;
    [SerializeField] private TMP_Text screenTitle;

    // Text
    private string tourModeText = "Select A Tour";
    private string tourCreationModeText = "Edit A Tour";

    [Header("Submenu Placement")]
    [Tooltip("The parent under which all submenus should be placed")]
    public GameObject entryParent;
    [Tooltip("The prefab of the submenu to place as a child of the Entry Parent")]
    public GameObject entryPrefab;
    public DeleteTourQuestion dtq;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    void OnEnable()
    {
        if (IntroSceneManager.Instance.modeNum == (int)GameMode.Tour)
        {
            screenTitle.text = tourModeText;
        }
        else
        {
            screenTitle.text = tourCreationModeText;
        }

        // Clearing the listeners first stops repeated enables from stacking duplicate handlers on
        // the buttons.
        RemoveListeners();

        importButton.onClick.AddListener(ImportTour);

        // Only the Tour and TourCreation modes touch the create button; in any other mode it keeps
        // whatever state it had.
        if (IntroSceneManager.Instance.modeNum == (int)GameMode.Tour)
        {
            createButton.gameObject.SetActive(false);
        }
        else if (IntroSceneManager.Instance.modeNum == (int)GameMode.TourCreation)
        {
            createButton.onClick.AddListener(CreateTour);
            createButton.gameObject.SetActive(true);
        }

        // The stored int mode is cast back to GameMode so each tour can filter on it.
        GameMode mode = (GameMode)IntroSceneManager.Instance.modeNum;
        bool startInVr = IntroSceneManager.Instance.IntroSelectedVR;

        foreach (Tour tour in CentralHandler.tours.Values)
        {
            if (tour.ShowsInIntroSelectMenu(mode, startInVr))
            {
                CreateEntry(tour);
            }
        }
    }

    void OnDisable()
    {
        //Destroy all entries
        foreach (Transform child in entryParent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    void ImportTour()
    {
        TourDataManager.Instance.ImportTour();
    }

    void CreateTour()
    {
        // Create passes null to SetTour instead of an existing tour.
        IntroSceneManager.Instance.SetTour(null);
    }

    public void CreateEntry(Tour t)
    {
        GameObject submenu = Instantiate(entryPrefab);
        SelectATourMenuEntry entry = submenu.GetComponent<SelectATourMenuEntry>();
        // The entry is set up before it is parented, so it is already filled in when it joins the
        // list.
        entry.Setup(t);
        // Passing false keeps the prefab's local layout relative to the list parent instead of its
        // world placement.
        submenu.transform.SetParent(entryParent.transform, false);
        // Once parented, childCount - 1 is the last slot, so entries appear in the order the
        // dictionary enumerates them.
        submenu.transform.SetSiblingIndex(entryParent.transform.childCount - 1);
    }

    private void RemoveListeners()
    {
        importButton.onClick.RemoveAllListeners();
        createButton.onClick.RemoveAllListeners();
    }

    void OnDestroy()
    {
        RemoveListeners();
    }
}

/*
 * Holds cross-scene state: the current GameMode, the chosen tour, whether to launch in VR, and a
 * static registry of tours by id. Awake fills the registry from the built-in tours and asks
 * TourDataManager to load the rest. Each loaded tour is then passed to OnLoadedTour, which may add
 * it to the tour selection menu. Mode changes reach listeners only through SetAndChangeMode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// Global Constants
public class GLOBAL_CONSTANTS
{
    public const int INTRO_SCENE_ID = 0;
    public const int MAIN_SCENE_ID = 1;

    public const string TOUR_NO_PREF_ID = "TourString";
}

public class CentralHandler : MonoBehaviour
{
    public static CentralHandler Instance { get; private set; }
    
    /// <summary>
    /// Invoked by SetAndChangeMode. SetMode changes the mode without invoking it.
    /// </summary>
    public static ChangeMode onChangeMode;

    public static bool StartInVR { get; private set; } = false;
    public static bool firstTime = true;
    /// <summary>
    /// Static, so it outlives the handler object and scene loads.
    /// </summary>
    public static Tour tour;

    /// <summary>
    /// Built only while null, so the built-in tours are added and the load handler is subscribed
    /// once per run. A repeated tour id makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, Tour> tours;
    [SerializeField]
    Tour[] builtInTours;


    /// <summary>
    /// The empty setter ignores writes. Only _mode, set by SetMode and SetAndChangeMode, changes
    /// the value.
    /// </summary>
    public static GameMode Mode 
    {
        get
        {
            return _mode;
        }
        private set { } 
    }
    static GameMode _mode = GameMode.Exploration;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    void Awake()
    {
        // Singleton patterning
        if (Instance != null && Instance != this)
        {
            // A duplicate object is destroyed, but this Awake still goes on to the tours check
            // below.
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        if (tours == null)
        {
            tours = new Dictionary<string, Tour>();
            foreach (Tour t in builtInTours)
            {
                tours.Add(t.id, t);
            }
            TourDataManager.LoadedTourActions += OnLoadedTour;
            TourDataManager.Instance.LoadAll();
        }
    }

    /// <summary>
    /// Loaded tours are ignored when no selection menu exists. In the intro scene, a tour is also
    /// skipped unless it shows for the chosen mode and VR choice.
    /// </summary>
    private void OnLoadedTour(Tour t)
    {
        if (SelectATourMenu.Instance == null)
        {
            return;
        }
        GameMode gm = GameMode.Exploration;
        if (IntroSceneManager.Instance != null)
        {
            gm = (GameMode)IntroSceneManager.Instance.modeNum;
            if (!t.ShowsInIntroSelectMenu(gm, IntroSceneManager.Instance.IntroSelectedVR))
            {
                return;
            }
        }
        // tour would either show in intro select menu or we are not in the intro menu
        SelectATourMenu.Instance.CreateEntry(t);
    }

    #region Setters
    // Set the current mode of play
    public void SetMode(int modeNum)
    {
        // Stores the mode quietly. No onChangeMode listener is told.
        _mode = (GameMode)modeNum;
    }

    public void SetTour(Tour t)
    {
        tour = t;
        Debug.Log("Tour set to " + tour);
    }

    // Set whether the program should launch to VR or not
    public void SetStartInVR(bool on)
    {
        StartInVR = on;
    }

    public void SetAndChangeMode(GameMode gm)
    {
        _mode = gm;
        onChangeMode?.Invoke(_mode);
    }
    #endregion
}

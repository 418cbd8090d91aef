using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Collects VR/desktop, mode and tour choices on the intro screen, then starts the main scene once
/// all are made.
/// </summary>
public class IntroSceneManager : MonoBehaviour
{
    // Singleton instance
    public static IntroSceneManager Instance { get; private set; }

    public GameObject TitleScreen;
    public GameObject CreditsSplashScreen;

    public GameObject StartTheExperience;

    [SerializeField] private GameObject canvas;
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private TextMeshProUGUI loadingText;
    [SerializeField] private AudioSource bgAudio;
    [SerializeField] private float bgAudioFadeTime = 2;

    public bool showIntro;

    bool VRorDesktopSelected;
    bool ModeSelected;
    bool TourSelected;
    bool IsVRMode;
    /// <summary>
    /// Values 0 and 3 need a tour chosen before the scene is started.
    /// </summary>
    public int modeNum = 1; // 0 = Tour, 1 = Exhibition, 2 = Exploration, 3 = Tour Creation
    bool IsTourMode;
    Tour tour;
    
    private void Awake()
    {
        // Singleton pattern implementation
        if (Instance != null && Instance != this)
        {
            // The duplicate is destroyed, but the rest of Awake still runs on it during this call.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }

        // Overwrites the serialized bgAudio field; it is null if this object has no AudioSource.
        bgAudio = GetComponent<AudioSource>();
    }


   

    //setup call backs
    #region Callbacks

    // Sets whether or not the user has chosen between VR and desktop
     void SetVRorDesktopSelected(bool vd)
    {
        VRorDesktopSelected = vd;
    }
    // Sets whether or not the user has chosen a mode
     void SetModeSelected(bool ms)
    {
        ModeSelected = ms;
    }
    // Sets whether or not the user has chosen a tour
     void SetTourSelected(bool ts)
    {
        TourSelected = ts;


    }
    //set IsVRMode to true or false (called by the two buttons)
     void SetIsVRMode(bool vr)
    {

        IsVRMode = vr;

    }
    //set IsTourMode to true or false (Called by setup methods)
     void SetIsTourMode(bool tm)
    {
 
        IsTourMode = tm;
    }


    #endregion
    //other setup methods

    #region Setup
    
    
    public bool IntroSelectedVR{ get { return IsVRMode; } }
    // called by button on interface
    public void SetModetoDesktop()
    {
        SetIsVRMode(false);
        SetVRorDesktopSelected(true);
        Logs();
    }
    // called by vr button on intro screen
    public void SetModetoVR() {
        SetIsVRMode(true);
        SetVRorDesktopSelected(true);
        Logs();
    }


    // sets the modenum to guided tours (0)
    public void SetModeToGuidedTours() {
        modeNum = (int)GameMode.Tour;
        SetIsTourMode(true);
        SetModeSelected(true);
        Logs();
    }
    //sets the modenum to exhbition(1)
    public void SetModeToExhibition() {
        modeNum = (int)GameMode.Exhibition;
        SetIsTourMode(false);
        SetModeSelected(true);
        Logs();
    }
    // sets the modnum to exploratiom (2)
    public void SetModeToExploration() {
        modeNum = (int)GameMode.Exploration;
        SetIsTourMode(false);
        SetModeSelected(true);
        Logs();
    }
    // sets the modenum to tour creation (3)
    public void SetModeToTourCreation() {
        modeNum = (int)GameMode.TourCreation;
        SetIsTourMode(true);
        SetModeSelected(true);
        Logs();
    }

    public void ResetModeSelected() {
        // Goes back to exhibition, the default that needs no tour.
        modeNum = (int)GameMode.Exhibition;
        SetIsTourMode(false);
        SetModeSelected(false);
        Logs();

    }

    //set the tour (called by SelecyATourMenu)
    public void SetTour(Tour t) {
        tour = t;
        SetTourSelected(true);
        Logs();
    }
    #endregion
    void Logs() {
        Debug.Log("Logs:");
        Debug.Log("VRorDesktopSelected: " + VRorDesktopSelected.ToString());
        Debug.Log("ModeSelected: " + ModeSelected.ToString());
        Debug.Log("TourSelected: " + TourSelected.ToString());
        Debug.Log("IsVRMode: " + IsVRMode.ToString());
        Debug.Log("modeNum: " + modeNum.ToString());
        Debug.Log("tour: " + tour?.title);
    }

    /// <summary>
    /// True once a platform and a mode are chosen, and for tour modes also a tour.
    /// </summary>
    bool AllIsTrue()
    {
        if (VRorDesktopSelected)
        {
            if (ModeSelected)
            {
                if (IsTourMode)
                {
                    if (TourSelected)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }

        }
        else
        {
            return false;
        }
    }
    IEnumerator Start()
    {
        // If its the first time we will show the intro (also relies on showIntro bool)
        if (CentralHandler.firstTime && showIntro)
        {
            // Cleared first so returning to this scene skips the title sequence.
            CentralHandler.firstTime = false;

            // New title sequence
            TitleScreen.SetActive(true);
            yield return new WaitForSeconds(5.0f);
            TitleScreen.SetActive(false);
            CreditsSplashScreen.SetActive(true);
            yield return new WaitForSeconds(6.5f);
            CreditsSplashScreen.SetActive(false);
        }
        
        StartTheExperience.SetActive(true);
        StartCoroutine(LoadMainSceneAsync());
    }

    private IEnumerator LoadMainSceneAsync() {

        // The main scene loads in the background during selection.
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(GLOBAL_CONSTANTS.MAIN_SCENE_ID);
        // The loaded scene is held back until the choices are handed over.
        asyncOp.allowSceneActivation = false;

        yield return new WaitUntil(()=>AllIsTrue());
        if (bgAudio != null)
         yield return StartCoroutine(AudioSourceFader.StartFade(bgAudio, bgAudioFadeTime, 0f));
        
        CentralHandler.Instance.SetStartInVR(IsVRMode);
        CentralHandler.Instance.SetTour(tour);
        // Settings go to CentralHandler before activation, since the scene reads them when it
        // starts.
        CentralHandler.Instance.SetMode(modeNum);

        asyncOp.allowSceneActivation = true;
        foreach (Transform child in canvas.transform)
        {
            child.gameObject.SetActive(false);
        }
        loadingScreen.SetActive(true);
        while (!asyncOp.isDone)
        {
            float progress = asyncOp.progress;
            // A held scene stops at progress 0.9, which gives 94% here; the loop ends when isDone
            // turns true.
            int progressInPercentage = (int)((progress / 0.95f) * 100f);
            loadingText.text = "Progress: " + progressInPercentage + "%";
            yield return null;
        }

    }
}

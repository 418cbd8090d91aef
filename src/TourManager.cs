using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives a tour: tracks the current stop, queues the next one, and only finishes arriving once the
/// era change it asked for has been reported back. State is static so the static ChangeTourStop and
/// GoToTourStop can reach it.
/// </summary>
public class TourManager : MonoBehaviour, IVRSwitchable
{

    //---PUBLIC---
    public static UnityAction<TourStop> onTourStopChangeStarted;
    public static UnityAction<TourStop> onTourStopChanged;
    public static UnityAction onLastTourStopFinished;
    //---PRIVATE---
    private static Tour currentTour;
    private static TourStop currentTourStop;
    /// <summary>
    /// Holds a stop between GoToTourStop and the following era change; null means no arrival is
    /// pending.
    /// </summary>
    private static TourStop queuedTourStop;
    private static Teleporter teleporter;
    private static int index = 0;

    //----------------
    // ENABLE/DISABLE
    //----------------
    private void OnEnable()
    {
        // Listen for an event invoked when the app gets into the tour mode, when the VR mode is toggled, or when the current era is changed
        CentralHandler.onChangeMode += SetupTourMode;
        VRToggler.onVRToggled += SetVRMode;
        TimelineManager.onEraChanged += OnEraChanged;
        // Make the check to see if we've arrived at the last tour stop
        TourAudioManager.onAudioFinished += CheckFinishedAudio;

        // Initial setup
        SetVRMode(VRToggler.InVR);
        // Run once on enable so a tour already selected before this component woke up still
        // starts.
        SetupTourMode(CentralHandler.Mode);
    }

    private void OnDisable()
    {
        // Remove listener
        CentralHandler.onChangeMode -= SetupTourMode;
        VRToggler.onVRToggled -= SetVRMode;
        TimelineManager.onEraChanged -= OnEraChanged;
        TourAudioManager.onAudioFinished -= CheckFinishedAudio;
    }

    //-----------
    // DESTROY
    //-----------
    private void OnDestroy()
    {
        // Clear the static state so it doesn't carry over
        currentTour = null;
        currentTourStop = null;
        queuedTourStop = null;
    }

    //--------
    // AWAKE
    //--------
    private void Awake()
    {
        teleporter = FindObjectOfType<Teleporter>();
    }

    //-----------------
    // SETUP TOUR MODE
    //-----------------
    private void SetupTourMode(GameMode mode)
    {
        // Leaving tour mode, or entering it with no tour set, clears the current tour so
        // navigation calls return early.
        if (mode == GameMode.Tour && CentralHandler.tour != null)
        {
            currentTour = CentralHandler.tour;
            Debug.Log(currentTour.title);
            SetTour(currentTour);
        }
        else
        {
            currentTour = null;
            currentTourStop = null; 
        }
    }

    //------------
    // SET TOUR
    //------------
    public void SetTour(Tour t)
    {
        currentTour = t;
        MapManager.Clear();
        MapManager.Add(currentTour);
        BeginTour();
    }

    //------------
    // BEGIN TOUR
    //------------
    private void BeginTour()
    {
        // Starts at the first stop even when that stop is marked inactive; only ChangeTourStop
        // skips inactive stops.
        index = 0;
        if (currentTour != null)
            GoToTourStop(currentTour.tourStops[index]);
    }

    //--------------------
    // CHANGE TOUR STOP
    //--------------------
    public static void ChangeTourStop(bool forward)
    {
        if (currentTour == null)
            return;

        // Skips inactive stops in the same direction. When no active stop is left that way, the tour
        // stays where it is.
        int next = index;
        do
        {
            next += forward ? 1 : -1;
        }
        while (next >= 0 && next < currentTour.tourStops.Count && !currentTour.tourStops[next].active);

        if (next < 0 || next >= currentTour.tourStops.Count)
        {
            return;
        }
        index = next;
        currentTourStop = currentTour.tourStops[index];
        GoToTourStop(currentTourStop);
    }

    //---------------
    // GO TO TS
    //---------------
    public static void GoToTourStop(TourStop ts)
    {
        // Arrival is deferred: teleport, uncertainty and onTourStopChanged fire in OnEraChanged
        // once TimelineManager reports the era change.
        queuedTourStop = ts;
        onTourStopChangeStarted?.Invoke(queuedTourStop);
        TimelineManager.ChangeTime(queuedTourStop.era);
    }

    // ---------------
    // ON ERA CHANGED
    // ---------------
    private void OnEraChanged(EraChangeEventArgs args)
    {
        // Make sure that a tour stop has been queued
        if (queuedTourStop == null) return;

        // Start the arrival at the tour stop - things like moving to the right artifacts and environment to that era and recentering the camera
        currentTourStop = queuedTourStop;
        teleporter.SendTeleportRequest(currentTourStop.transform);
        Actions.onSetUncertainty?.Invoke(currentTourStop.uncertaintyType);
        onTourStopChanged?.Invoke(currentTourStop);
        // Cleared last so era changes not requested by the tour do not teleport the viewer.
        queuedTourStop = null;
    }
    //----------------------
    // CHECK FINISHED AUDIO
    //----------------------
    private void CheckFinishedAudio(AudioClip clip)
    {
        // Fires only when the clip that ended is the last stop's own narration, so other clips
        // finishing on that stop are ignored. With no tour (Exhibition mode) there is no last stop.
        if (currentTour != null && index == currentTour.tourStops.Count - 1 && clip == currentTourStop.narration)
        {
            onLastTourStopFinished?.Invoke();
        }
    }

    public void SetVRMode(bool on)
    {
        if (currentTour != null)
        {
            // Replays the arrival after a VR toggle so the viewer is teleported again; a pending
            // stop takes precedence over the current one.
            if (currentTourStop != null && queuedTourStop == null)
            {
                GoToTourStop(currentTourStop);
            }
            else if (queuedTourStop != null)
            {
                GoToTourStop(queuedTourStop);
            }
        }
    }
}

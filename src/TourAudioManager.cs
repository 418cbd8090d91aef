/*
 * Plays narration clips for tour stops and sequencers through the source that AudioOutputRouter
 * currently marks active, re-reading that source before most actions because routing can swap it.
 * Playback state lives in statics (the source, the auto-play flag, the timer's run flag), so the
 * static entry points ToggleAudio, HandleSequencerAudio and RestartAudio reach per-instance work
 * through Instance. A coroutine counts seconds alongside the clip and raises onAudioFinished once
 * the count passes the clip length; pausing clears runAudioTimer so the count holds. A tour stop
 * change first stops audio, then loads the new stop's narration and starts it only when auto-play
 * is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Manages audio playback.
/// </summary>
public class TourAudioManager : MonoBehaviour
{
    public static TourAudioManager Instance { get; private set; }
    /// <summary>
    /// Shared by all static members; null until a router exists, and replaced whenever routing
    /// changes.
    /// </summary>
    static AudioSource audioSource;
    public static bool autoPlayAudio = true;
    AudioClip currentClip;
    public static UnityAction<bool> onAudioToggled;
    public static UnityAction<AudioClip> onAudioFinished;
    /// <summary>
    /// Read by every running timer coroutine; false holds the count without ending the coroutine.
    /// </summary>
    static bool runAudioTimer;
    /// <summary>
    /// The one timer this instance tracks; cleared when stopped or when the timer finishes, so a
    /// non-null value means a count may still be running.
    /// </summary>
    Coroutine narrationTimerCoroutine;

    void OnEnable()
    {
        CentralHandler.onChangeMode += SetupTourMode;
        TourManager.onTourStopChangeStarted += StopAudio;
        TourManager.onTourStopChanged += HandleTourStopAudio;
        AudioOutputRouter.onAudioRoutingChanged += OnAudioRoutingChanged;
        // Catches up with the mode and routing in force at enable time, since the events only
        // report later changes.
        SetupTourMode(CentralHandler.Mode);
        SyncActiveNarrationSource();
    }

    void OnDisable()
    {
        CentralHandler.onChangeMode -= SetupTourMode;
        TourManager.onTourStopChangeStarted -= StopAudio;
        TourManager.onTourStopChanged -= HandleTourStopAudio;
        AudioOutputRouter.onAudioRoutingChanged -= OnAudioRoutingChanged;
    }

    private void Awake()
    {
        Instance = this;
        SyncActiveNarrationSource();
        if (audioSource != null)
        {
            Debug.Log("[TourAudioManager] Awake complete. Narration source ready.");
        } else
        {
            Debug.Log("[TourAudioManager] Awake complete. Waiting for AudioOutputRouter.");
        }
    }

    void OnAudioRoutingChanged()
    {
        SyncActiveNarrationSource();
        ResyncNarrationTimerAfterRoutingChange();
    }

    void SyncActiveNarrationSource()
    {
        audioSource = AudioOutputRouter.Instance != null ? AudioOutputRouter.Instance.ActiveNarrationSource : null;
    }

    void ResyncNarrationTimerAfterRoutingChange()
    {
        // The old rig is turned off before the routing changes, which stops its source, so a
        // narration whose timer still runs unpaused is played on from the new source.
        if (audioSource != null && audioSource.clip != null && !audioSource.isPlaying && narrationTimerCoroutine != null && runAudioTimer)
        {
            audioSource.Play();
        }
        // Restarts the count from the new source's current position, so the finish event lines up
        // with where the clip actually is.
        if (audioSource == null || !audioSource.isPlaying || audioSource.clip == null)
        {
            return;
        }

        StopNarrationTimerCoroutine();
        narrationTimerCoroutine = StartCoroutine(StartAudioTimer(audioSource.clip.length, audioSource.time));
    }

    private void OnDestroy()
    {
        StopNarrationTimerCoroutine();
        if (Instance == this)
        {
            Instance = null;
        }
        StopAudioSourceOnly();
    }

    void SetupTourMode(GameMode mode)
    {
        // Auto-play is on only in tour mode with a tour loaded; otherwise a stop's clip is loaded
        // but waits for ToggleAudio.
        autoPlayAudio = mode == GameMode.Tour && CentralHandler.tour != null;
    }

    void StopNarrationTimerCoroutine()
    {
        if (narrationTimerCoroutine != null)
        {
            StopCoroutine(narrationTimerCoroutine);
            narrationTimerCoroutine = null;
        }
    }

    void StopAudioSourceOnly()
    {
        if (TestAudioAvailability())
        {
            audioSource.Stop();
        }
    }

    static bool TestAudioAvailability()
    {
        return audioSource != null && audioSource.clip != null;
    }

    public static bool ToggleAudio()
    {
        if (Instance != null)
        {
            Instance.SyncActiveNarrationSource();
        }
        if (!TestAudioAvailability())
        {
            return false;
        }
        // Returns true only when this call started playback; pausing and a missing source or clip
        // both return false.
        if (audioSource.isPlaying)
        {
            audioSource.Pause();
            PauseAudioTimer(true);
            onAudioToggled?.Invoke(false);
            return false;
        }
        audioSource.Play();
        PauseAudioTimer(false);
        if (Instance != null)
        {
            // Every play runs one timer from where the clip plays, whichever path started it.
            Instance.StopNarrationTimerCoroutine();
            Instance.narrationTimerCoroutine = Instance.StartCoroutine(StartAudioTimer(audioSource.clip.length, audioSource.time));
        }
        onAudioToggled?.Invoke(true);
        return true;
    }

    public static IEnumerator StartAudioTimer(float clipLength, float startTimeSeconds = 0f)
    {
        // Counting starts at the given offset and rises by one per real-time second while
        // runAudioTimer is set. For a 3.5 s clip started at 0 the count reads 1, 2, 3, 4 and the
        // finish events fire after the fourth second; started at 2.0 they fire after the second
        // tick, at count 4.
        float count = Mathf.Max(0f, startTimeSeconds);
        runAudioTimer = true;
        while (true)
        {
            if (runAudioTimer)
            {
                yield return new WaitForSeconds(1f);
                Debug.Log("AudioTimer count: " + ++count + " seconds...");

                if (count > clipLength)
                {
                    onAudioFinished?.Invoke(audioSource.clip);
                    onAudioToggled?.Invoke(false);
                    Debug.Log("Audio finished!");
                    if (Instance != null)
                    {
                        Instance.narrationTimerCoroutine = null;
                    }
                    break;
                }
            }
            else
            {
                // While paused the loop waits one frame at a time, so resuming continues the count
                // from where it stopped.
                yield return null;
            }
        }
    }

    static void PauseAudioTimer(bool pause)
    {
        runAudioTimer = !pause;
    }

    void HandleTourStopAudio(TourStop ts)
    {
        SyncActiveNarrationSource();
        // disable tour stop audio if any sequencers have audio
        SEAudioPlayer[] seaps = ts.GetComponentsInChildren<SEAudioPlayer>();
        // If the stop has any SEAudioPlayer below it, its own narration clip is neither loaded nor
        // played here.
        if (seaps.Length > 0)
        {
            return;
        }


        StopAudio();
        // With no router there is no source to take the clip.
        if (audioSource == null)
        {
            return;
        }
        audioSource.clip = ts.narration;
        if (!autoPlayAudio)
        {
            return;
        }
        if (TestAudioAvailability())
        {
            // The source was just stopped, so ToggleAudio takes the play branch and starts the
            // timer from zero.
            ToggleAudio();
        }
    }

    /// <summary>
    /// Stops current audio and plays the given clip at once, regardless of autoPlayAudio; nothing
    /// happens without an instance or an active source.
    /// </summary>
    public static void HandleSequencerAudio(AudioClip clip)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.SyncActiveNarrationSource();
        if (audioSource == null)
        {
            Debug.LogWarning("[TourAudioManager] HandleSequencerAudio: no active narration source.");
            return;
        }

        StopAudio();
        audioSource.clip = clip;
        if (TestAudioAvailability())
        {
            ToggleAudio();
        }
    }

    public static bool RestartAudio()
    {
        if (Instance == null)
        {
            return false;
        }

        Instance.SyncActiveNarrationSource();
        if (audioSource == null || audioSource.clip == null)
        {
            return false;
        }

        // Timer and source are stopped first so ToggleAudio sees a stopped source, plays from the
        // start and begins a fresh count from zero.
        Instance.StopNarrationTimerCoroutine();
        audioSource.Stop();
        ToggleAudio();
        return true;
    }

    static void StopAudio()
    {
        if (Instance != null)
        {
            Instance.SyncActiveNarrationSource();
            Instance.StopNarrationTimerCoroutine();
        }
        if (TestAudioAvailability())
        {
            audioSource.Stop();
            onAudioToggled?.Invoke(false);
        }
    }

    /// <summary>
    /// Overload matching the onTourStopChangeStarted signature; the stop itself is not used.
    /// </summary>
    void StopAudio(TourStop ts)
    {
        StopAudio();
    }

}

/*
 * Decides which camera rig owns the active AudioListener and where voice-over narration plays. The
 * router finds the VRToggler rigs lazily, then creates or reuses a 2D narration source under each
 * rig's listener. Each mode change enables only that rig's listener and moves any loaded clip to
 * that rig's source, keeping its position and play state. Routing starts in Start and then follows
 * VRToggler.onVRToggled. The default execution order of -100 runs Awake before default-order
 * scripts, so the legacy tagged narration object is turned off before they use it.
 */
using System;
using UnityEngine;

/// <summary>
/// Single owner of which camera rig may own the scene <see cref="AudioListener"/>, and routes the
/// voice-over narration to a per-rig <see cref="AudioSource"/> so it doesn't get attenuated by a
/// navigation listener parked across the scene from the viz panel.
/// </summary>
[DefaultExecutionOrder(-100)]
public class AudioOutputRouter : MonoBehaviour, IVRSwitchable
{
    /// <summary>
    /// Inspector values take priority. Any field left empty is filled by EnsureRigReferences and
    /// then kept for later calls.
    /// </summary>
    [Header("Optional — resolved from VRToggler / rig cameras when unset")]
    [SerializeField] private AudioSource desktopNarrationSource;
    [SerializeField] private AudioSource vrNarrationSource;
    [SerializeField] private AudioListener desktopListener;
    [SerializeField] private AudioListener vrListener;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if this instance still holds it, so destroying a
    /// duplicate leaves the live router registered.
    /// </summary>
    public static AudioOutputRouter Instance { get; private set; }

    /// <summary>
    /// The source narration should play through. After each SetVRMode it matches the mode passed
    /// in; before that, EnsureRigReferences sets it from VRToggler.InVR.
    /// </summary>
    public AudioSource ActiveNarrationSource { get; private set; }

    /// <summary>
    /// Raised at the end of every SetVRMode that resolved its references, so other code can pick up
    /// the new ActiveNarrationSource.
    /// </summary>
    public static event Action onAudioRoutingChanged;

    private void Awake()
    {
        // Destroy(this) removes only this component and leaves the rest of its GameObject alone.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        DisableLegacyGlobalNarrationSource();
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void OnEnable()
    {
        VRToggler.onVRToggled += SetVRMode;
    }

    private void Start()
    {
        TryInitializeAndApplyRouting();
    }

    private void OnDisable()
    {
        VRToggler.onVRToggled -= SetVRMode;
    }

    /// <summary>
    /// Does nothing if the rigs cannot be resolved yet. The warning in SetVRMode is not logged on
    /// this path.
    /// </summary>
    private void TryInitializeAndApplyRouting()
    {
        if (!EnsureRigReferences())
            return;

        bool vrMode = VRToggler.Instance != null && VRToggler.InVR;
        SetVRMode(vrMode);
    }

    /// <summary>
    /// Listeners are switched before narration moves. The mode is stored last, so the next call
    /// migrates from this mode's source.
    /// </summary>
    public void SetVRMode(bool on)
    {
        if (!EnsureRigReferences())
        {
            Debug.LogWarning("[AudioOutputRouter] SetVRMode: rigs or narration sources not ready.");
            return;
        }

        // Read before the swap. On the first call this is the source EnsureRigReferences chose. If
        // it matches the target, MigrateNarrationPlayback returns at once, so nothing restarts.
        AudioSource previousNarration = ActiveNarrationSource;
        AudioListener activeListener = on ? vrListener : desktopListener;
        AudioSource activeNarration = on ? vrNarrationSource : desktopNarrationSource;

        ApplyExclusiveListeners(activeListener);
        MigrateNarrationPlayback(previousNarration, activeNarration);
        ActiveNarrationSource = activeNarration;

        Debug.Log($"[AudioOutputRouter] SetVRMode({on}) listener={activeListener?.gameObject.name}, "
            + $"narration={activeNarration?.gameObject.name}, playing={activeNarration != null && activeNarration.isPlaying}, "
            + $"time={activeNarration?.time:F2}");

        onAudioRoutingChanged?.Invoke();
    }

    /// <summary>
    /// Returns false while VRToggler or either rig is missing, so callers can retry later. Missing
    /// listeners also log an error. The search passes true, so listeners on inactive children are
    /// still found.
    /// </summary>
    private bool EnsureRigReferences()
    {
        VRToggler toggler = VRToggler.Instance;
        if (toggler == null)
            return false;

        GameObject desktopRig = toggler.desktopRig;
        GameObject xrRig = toggler.xrRig;

        if (desktopRig == null || xrRig == null)
            return false;

        if (desktopListener == null)
            desktopListener = desktopRig.GetComponentInChildren<AudioListener>(true);

        if (vrListener == null)
            vrListener = xrRig.GetComponentInChildren<AudioListener>(true);

        if (desktopListener == null || vrListener == null)
        {
            Debug.LogError("[AudioOutputRouter] Missing AudioListener on desktop or XR rig.");
            return false;
        }

        // Each narration source hangs under its rig's listener transform, so it follows that rig's
        // head.
        if (desktopNarrationSource == null)
            desktopNarrationSource = GetOrCreateNarrationSource(desktopListener.transform, "NarrationAudio_Desktop");

        if (vrNarrationSource == null)
            vrNarrationSource = GetOrCreateNarrationSource(vrListener.transform, "NarrationAudio_VR");

        // Only fills an empty value. Once SetVRMode has run, the property is not overwritten here.
        if (ActiveNarrationSource == null)
            ActiveNarrationSource = VRToggler.InVR ? vrNarrationSource : desktopNarrationSource;

        return desktopNarrationSource != null && vrNarrationSource != null;
    }

    /// <summary>
    /// Transform.Find checks only direct children by name. An existing child that has an
    /// AudioSource is reused as it is, without calling Configure2DNarrationSource.
    /// </summary>
    private static AudioSource GetOrCreateNarrationSource(Transform parent, string objectName)
    {
        Transform existing = parent.Find(objectName);
        if (existing != null && existing.TryGetComponent(out AudioSource source))
            return source;

        GameObject child = new GameObject(objectName);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;

        AudioSource newSource = child.AddComponent<AudioSource>();
        Configure2DNarrationSource(newSource);
        return newSource;
    }

    private static void Configure2DNarrationSource(AudioSource source)
    {
        source.playOnAwake = false;
        // A spatialBlend of 0 makes the source fully 2D, so distance to the listener has no effect
        // on volume. Priority 128 is Unity's default middle priority.
        source.spatialBlend = 0f;
        source.spatialize = false;
        source.loop = false;
        source.volume = 1f;
        source.priority = 128;
    }

    /// <summary>
    /// Every listener in the scene, active or not, is disabled except the chosen one. If
    /// activeListener is null, all of them end up disabled.
    /// </summary>
    private static void ApplyExclusiveListeners(AudioListener activeListener)
    {
        AudioListener[] listeners = FindObjectsOfType<AudioListener>(true);
        foreach (AudioListener listener in listeners)
        {
            listener.enabled = listener == activeListener;
        }
    }

    private static void MigrateNarrationPlayback(AudioSource from, AudioSource to)
    {
        if (to == null)
            return;

        // Nothing is migrated on the first routing or when the mode does not change.
        if (from == null || from == to)
            return;

        // Clip, position, volume and loop are read before the old source is stopped and its clip
        // is cleared.
        AudioClip clip = from.clip;
        float time = from.time;
        bool wasPlaying = from.isPlaying;
        float volume = from.volume;
        bool loop = from.loop;

        from.Stop();
        from.clip = null;

        to.clip = clip;
        to.volume = volume;
        to.loop = loop;
        // Time is set after the clip is assigned, because it refers to that clip. For example, a
        // clip playing at 12.5 s on the desktop source resumes at 12.5 s on the VR source. A
        // paused clip is moved across but not started.
        to.time = time;

        if (clip != null && wasPlaying)
            to.Play();
    }

    /// <summary>
    /// Deactivates the whole GameObject, and only the first one FindGameObjectWithTag returns.
    /// </summary>
    private static void DisableLegacyGlobalNarrationSource()
    {
        try
        {
            GameObject legacy = GameObject.FindGameObjectWithTag("NarrationAudioSource");
            if (legacy != null)
            {
                legacy.SetActive(false);
                Debug.Log("[AudioOutputRouter] Disabled legacy NarrationAudioSource under scene managers.");
            }
        }
        catch (UnityException)
        {
            // Tag missing in project settings — nothing to disable.
        }
    }
}

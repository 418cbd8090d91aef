/*
 * Swaps the map plane's background and overlay textures by timeline era and by whether the rig is
 * above or below that era's ground level. Era changes arrive as events, while a coroutine polls
 * the rig's height every checkRate seconds. Both paths end in RefreshMapVisuals, which picks the
 * 404 or 1823 background and an optional per-era overlay. The rig comes from VRToggler and is
 * looked up again on each VR toggle, which restarts the poll.
 */
using System.Collections;
using UnityEngine;

public class MapTimelineHandler : MonoBehaviour, IVRSwitchable
{
    private Transform _groundLevel;
    /// <summary>
    /// Assigning also caches the transform's current y as groundHeight, so moving that transform
    /// later has no effect until it is assigned again.
    /// </summary>
    private Transform GroundLevel
    {
        get { return _groundLevel; }
        set { _groundLevel = value; groundHeight = _groundLevel.position.y; }
    }

    private float groundHeight = 0;
    /// <summary>
    /// Seconds between height checks in CheckLevel, so a crossing of the ground level is picked up
    /// after up to this delay.
    /// </summary>
    [SerializeField] float checkRate = 0.25f;

    [Header("Background (full basilica — 404 or 1823 only)")]
    [SerializeField] private Texture2D _404Background;
    [SerializeField] private Texture2D _1823Background;

    [Tooltip("If null, below-ground 404 uses _404Background.")]
    [SerializeField] private Texture2D _404BackgroundBelow;
    [Tooltip("If null, below-ground 1823 uses _1823Background.")]
    [SerializeField] private Texture2D _1823BackgroundBelow;

    [Header("Overlay (sandbox only — length 7, index = era)")]
    [SerializeField] private Texture2D[] aboveGroundOverlays;
    [SerializeField] private Texture2D[] belowGroundOverlays;
    /// <summary>
    /// Indexed directly by era index with no bounds check, so it needs a ground transform for every
    /// era the timeline can report.
    /// </summary>
    [SerializeField] Transform[] groundLevelTransforms;

    /// <summary>Always present: base — swaps full PNG per era + 404/1823.</summary>
    MeshRenderer bgRend;
    [Header("Renderers")]
    /// <summary>Optional: when missing, comp- labels are just off.</summary>
    [SerializeField] MeshRenderer overlayRend;

    private int currentTimelineIndex;
    /// <summary>
    /// Only CheckLevel changes this after Awake, so refreshes before the first crossing use the
    /// above-ground textures.
    /// </summary>
    private bool isAboveGround = true;
    Transform playerTransform;
    private bool show1823Background = true;

    void Awake()
    {
        bgRend = GetComponent<MeshRenderer>();
        currentTimelineIndex = TimelineManager.CurrentEra;
        GroundLevel = groundLevelTransforms[currentTimelineIndex];
        SyncShow1823BackgroundFromCurrentEra();
        isAboveGround = true;
        RefreshMapVisuals();
    }

    /// <summary>Only CE404 uses the 404 background; every other era uses the 1823 background.</summary>
    void SyncShow1823BackgroundFromCurrentEra()
    {
        int era = TimelineManager.CurrentEra;
        if (era == (int)Era.CE404) { show1823Background = false; return; }
        // CE404 and CE1823 are handled separately here, but only CE404 ends up different.
        if (era == (int)Era.CE1823) { show1823Background = true; return; }
        show1823Background = true;
    }

    void Start()
    {
        StartCoroutine(TryInitializeVR());
    }

    /// <summary>
    /// Retries SetVRMode once per frame until a rig is found, because SetVRMode returns early while
    /// VRToggler or its current rig is missing.
    /// </summary>
    IEnumerator TryInitializeVR()
    {
        while (playerTransform == null)
        {
            SetVRMode(VRToggler.InVR);
            yield return null;
        }
    }

    void OnEnable()
    {
        TimelineManager.onEraChanged += SetMapTimelineView;
        VRToggler.onVRToggled += SetVRMode;
        // Disabling stopped the level check; it starts again here once a rig exists.
        SetVRMode(VRToggler.InVR);
    }

    void OnDisable()
    {
        TimelineManager.onEraChanged -= SetMapTimelineView;
        VRToggler.onVRToggled -= SetVRMode;
    }

    void SetMapTimelineView(EraChangeEventArgs args)
    {
        currentTimelineIndex = args.eraIndex;
        // The background choice comes from the event, while SyncShow1823BackgroundFromCurrentEra
        // runs only in Awake.
        show1823Background = args.show1823Background;
        GroundLevel = groundLevelTransforms[currentTimelineIndex];

        RefreshMapVisuals();
    }

    IEnumerator CheckLevel()
    {
        while (true)
        {
            if (playerTransform == null)
            {
                yield return null;
                continue;
            }

            // Example: with groundHeight 5 and the rig above, a y of 4.9 flips to below and
            // refreshes once, and later checks at 4.9 change nothing. A y of exactly 5 matches
            // neither branch, so the state stays.
            float yPos = playerTransform.position.y;

            // Check if the player is above or below the timeline level
            if (yPos > groundHeight && !isAboveGround)
            {
                isAboveGround = true;
                RefreshMapVisuals();
            }
            else if (yPos < groundHeight && isAboveGround)
            {
                isAboveGround = false;
                RefreshMapVisuals();
            }

            yield return new WaitForSeconds(checkRate);
        }
    }

    public void SetVRMode(bool on)
    {
        // The bool argument is not read, because the rig always comes from
        // VRToggler.Instance.currentRig. The early return keeps the old rig and poll loop.
        if (VRToggler.Instance == null || VRToggler.Instance.currentRig == null)
        {
            return;
        }

        playerTransform = VRToggler.Instance.currentRig.transform;

        // Stopping the previous loop keeps a single CheckLevel running after repeated VR toggles
        // or re-enables.
        if (checkRoutine != null)
        {
            StopCoroutine(checkRoutine);
        }

        checkRoutine = StartCoroutine(CheckLevel());

        RefreshMapVisuals();
    }

    private Coroutine checkRoutine;

    /// <summary>Full-basilica painting for the base plane only (not a tiling background).</summary>
    void RefreshMapVisuals()
    {
        // Example: with show1823Background false, below ground and _404BackgroundBelow unset, this
        // falls back to _404Background.
        Texture2D bg = show1823Background
            ? Pick1823Background(isAboveGround)
            : Pick404Background(isAboveGround);
        bgRend.material.mainTexture = bg;

        Texture2D overlay = GetOverlayTextureForCurrentState();
        // overlayRend is optional. When it is set, a null overlay disables it instead of leaving
        // the previous texture showing.
        if (overlayRend != null)
        {
            bool wantOn = overlay != null;
            overlayRend.enabled = wantOn;
            if (wantOn)
            {
                overlayRend.material.mainTexture = overlay;
            }
        }
    }

    Texture2D Pick404Background(bool above)
    {
        if (above)
        {
            return _404Background;
        }
        if (_404BackgroundBelow != null)
        {
            return _404BackgroundBelow;
        }
        return _404Background;
    }

    Texture2D Pick1823Background(bool above)
    {
        if (above)
        {
            return _1823Background;
        }
        if (_1823BackgroundBelow != null)
        {
            return _1823BackgroundBelow;
        }
        return _1823Background;
    }

    Texture2D GetOverlayTextureForCurrentState()
    {
        // Example: an era index past the end of aboveGroundOverlays gives null from SafeArraySlot,
        // so the overlay is hidden and nothing throws.
        int e = currentTimelineIndex;

        // CE404 and CE1823 only show an overlay below ground; other eras show an above or below
        // overlay.
        if (e == (int)Era.CE404)
        {
            if (!isAboveGround)
            {
                return SafeArraySlot(belowGroundOverlays, e);
            }
            return null;
        }

        if (e == (int)Era.CE1823)
        {
            if (!isAboveGround)
            {
                return SafeArraySlot(belowGroundOverlays, e);
            }
            return null;
        }

        if (!isAboveGround)
        {
            return SafeArraySlot(belowGroundOverlays, e);
        }
        return SafeArraySlot(aboveGroundOverlays, e);
    }

    static Texture2D SafeArraySlot(Texture2D[] array, int index)
    {
        if (array == null || index < 0 || index >= array.Length)
        {
            return null;
        }
        return array[index];
    }
}

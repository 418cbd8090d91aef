using TMPro;
using UnityEngine;

/// <summary>
/// This class manages a tooltip shown in front of the head in VR
/// </summary>
public class VRTooltipManager : MonoBehaviour
{
    // instance of this class
    public static VRTooltipManager Instance { get; private set; }

    [Header("UI Element Assignments")]
    // reference to tooltip text
    [SerializeField] private TextMeshProUGUI text;
    // reference to canvas displaying the tooltip
    [SerializeField] private GameObject canvas;

    [Header("Tooltip Timing")]
    // the amount of time a tooltip will be visible before being hidden
    [Tooltip("Lifetime of a tooltip in seconds")]
    [SerializeField] private float tooltipSeconds = 1.0f;

    /// <summary>
    /// Perform singleton setup
    /// </summary>
    private void Awake()
    {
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
    /// Begin with hiding the tooltip.
    /// </summary>
    private void Start()
    {
        canvas.SetActive(false);
    }

    /// <summary>
    /// Show the tooltip, optionally hide it after a delay.
    /// </summary>
    /// <param name="tooltip">The text of the tooltip to show</param>
    /// <param name="hideAfterDelay">True iff the tooltip should disappear after a delay</param>
    public void ShowTooltip(string tooltip, bool hideAfterDelay = true)
    {
        // Cancels a hide still pending from an earlier tooltip.
        StopAllCoroutines();
        text.text = tooltip;
        canvas.SetActive(true);
        if (hideAfterDelay)
        {
            StartCoroutine(DelayHideTooltip());
        }
    }

    /// <summary>
    /// Immediately hide the tooltip.
    /// </summary>
    public void HideTooltip()
    {
        StopAllCoroutines();
        canvas.SetActive(false);
    }

    /// <summary>
    /// A co-routine that sets canvas false after an amount of time given by tooltipSeconds
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator DelayHideTooltip()
    {
        yield return new WaitForSeconds(tooltipSeconds);
        canvas.SetActive(false);
    }
}

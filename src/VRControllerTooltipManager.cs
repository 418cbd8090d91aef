using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class manages a tooltip wall attached to each VR controller
/// </summary>
public class VRControllerTooltipManager : MonoBehaviour
{
    // instance of this class
    public static VRControllerTooltipManager Instance { get; private set; }

    [Header("UI Element Assignments")]
    // reference to tooltip text
    [SerializeField] private TextMeshProUGUI text;
    // reference to canvas displaying the tooltip
    [SerializeField] private GameObject canvas;
    // reference to button to go to the left page
    [SerializeField] private Button leftButton;
    // reference to button to go to the right page
    [SerializeField] private Button rightButton;

    /// <summary>
    /// WaitForSeconds counts scaled time, so with Time.timeScale at 0 a timed tooltip stays up
    /// until something else hides it.
    /// </summary>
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
            // A second manager removes its whole GameObject. The return keeps it from overwriting
            // Instance, so callers always reach the first one.
            Destroy(gameObject);
            return;
        }
        // Otherwise, set this instance as the singleton
        Instance = this;
    }
    
    /// <summary>
    /// Subscribe to buttons and begin with hiding the tooltip.
    /// </summary>
    private void Start()
    {
        // subscribe to buttons
        leftButton.onClick.AddListener(FlipPageLeft);
        rightButton.onClick.AddListener(FlipPageRight);
        // The panel starts hidden until the first ShowTooltip call.
        canvas.SetActive(false);
    }

    /// <summary>
    /// Show the tooltip, optionally hide it after a delay.
    /// </summary>
    /// <param name="tooltip">The text of the tooltip to show</param>
    /// <param name="hideAfterDelay">True iff the tooltip should disappear after a delay</param>
    public void ShowTooltip(string tooltip, bool hideAfterDelay = true)
    {
        // Cancels a hide still pending from an earlier tooltip. Without this, the old timer would
        // close the new tooltip early, even one shown with hideAfterDelay false.
        StopAllCoroutines();
        text.text = tooltip;
        // The page count is read from the new text, so the text mesh is regenerated at once, even
        // while the canvas is still hidden.
        text.ForceMeshUpdate(true);
        // Every new tooltip opens on page 1, whatever page the previous text was left on.
        SetPage(1);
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
    
    /// <summary>
    /// Display the page after the current one.
    /// </summary>
    private void FlipPageRight()
    {
        // Clamped at the last page, so on page 3 of 3 the result stays 3.
        SetPage(Mathf.Min(text.pageToDisplay + 1, text.textInfo.pageCount));
    }

    /// <summary>
    /// Display the page before the current one.
    /// </summary>
    private void FlipPageLeft()
    {
        // Clamped at 1, the first TextMesh Pro page number.
        SetPage(Mathf.Max(text.pageToDisplay - 1, 1));
    }
    
    /// <summary>
    /// Display the given page, turning on or off and buttons as appropriate.
    /// </summary>
    /// <param name="pageNum">The page to display</param>
    private void SetPage(int pageNum)
    {
        text.pageToDisplay = pageNum;
        // The left button shows only after page 1 and the right only before the last page. A
        // one-page text hides both.
        leftButton.gameObject.SetActive(pageNum > 1);
        rightButton.gameObject.SetActive(pageNum < text.textInfo.pageCount);
    }
}

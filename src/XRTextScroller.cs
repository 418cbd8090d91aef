using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Scrolls the XR text with a stick or scroll input, only while the pointer is over it.
/// </summary>
public class XRTextScroller : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private float zoomScaleFactor = 2.0f;
    public InputActionReference scrollAction;
    ScrollRect scrollRect;
    bool canScroll = false;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Update()
    {
        if (canScroll)
        {
            // Up input lowers the normalized position, which moves the view down the text, at up
            // to 2 units per second at full deflection; the clamp keeps it within 0 to 1.
            scrollRect.verticalNormalizedPosition -= scrollAction.action.ReadValue<Vector2>().y * Time.deltaTime * zoomScaleFactor;
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
        }
    }

    /// <summary>
    /// OnPointerEnter Function of IPointerEnterHandler interface; enables scrolling of the text while the pointer is over it.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        canScroll = true;
    }

    /// <summary>
    /// OnPointerExit Function of IPointerExitHandler interface.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        canScroll = false;
    }
}

/*
 * Zooms a UI element with the scroll wheel while the pointer is over it, easing its uniform scale
 * toward a clamped target in Update. OnScroll moves targetScale and sets animating; Update damps
 * toward it until within 0.0005 and then snaps exactly. Reset jumps back to scale 1 and recentres
 * the parent ScrollRect, or zeroes the anchored position when there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Zoomer : MonoBehaviour, IScrollHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform targetRectTransform;
    private bool canZoom;

    public float zoomSpeed = 0.01f;
    public float minScale = 1f;
    public float maxScale = 5f;
    public float smoothTime = 0.08f;

    private float targetScale;
    private float scaleVelocity;
    private ScrollRect scrollRect;
    private bool animating;

    void Awake()
    {
        targetRectTransform = GetComponent<RectTransform>();
        scrollRect = GetComponentInParent<ScrollRect>();
        targetScale = targetRectTransform.localScale.x;
        animating = false;
    }

    void Update()
    {
        if (!animating) return;

        float current = targetRectTransform.localScale.x;

        if (Mathf.Abs(current - targetScale) < 0.0005f)
        {
            targetRectTransform.localScale = new Vector3(targetScale, targetScale, 1f);
            scaleVelocity = 0f;
            animating = false;
            return;
        }

        float next = Mathf.SmoothDamp(current, targetScale, ref scaleVelocity, smoothTime);
        targetRectTransform.localScale = new Vector3(next, next, 1f);
    }

    private void Zoom(float increment)
    {
        // Notches add up from the pending target, not from the partly animated scale.
        float current = targetScale;
        // OnScroll negates scrollDelta.y, so a positive delta enlarges: with delta 120 and speed
        // 0.01, a target of 1 becomes 1 + 1.2 = 2.2, then clamped to [1, 5].
        float next = Mathf.Clamp(current - increment * zoomSpeed, minScale, maxScale);
        // A notch at a clamp limit leaves the target unchanged and starts no animation.
        if (Mathf.Approximately(next, current)) return;

        if (scrollRect != null) scrollRect.StopMovement();

        targetScale = next;
        animating = true;
    }

    public void OnPointerEnter(PointerEventData pointerEventData) { canZoom = true; }
    public void OnPointerExit(PointerEventData pointerEventData) { canZoom = false; }

    public void OnScroll(PointerEventData pointerEventData)
    {
        if (!canZoom) return;
        Zoom(-pointerEventData.scrollDelta.y);
    }

    public void Reset()
    {
        targetRectTransform.localScale = Vector3.one;
        targetScale = 1f;
        scaleVelocity = 0f;
        animating = false;

        if (scrollRect != null)
        {
            scrollRect.StopMovement();
            // Canvases are rebuilt before and after setting the position so the ScrollRect works
            // from the content size at the reset scale.
            Canvas.ForceUpdateCanvases();
            scrollRect.normalizedPosition = new Vector2(0.5f, 0.5f);
            Canvas.ForceUpdateCanvases();
        }
        else
        {
            targetRectTransform.anchoredPosition = Vector2.zero;
        }
    }
}

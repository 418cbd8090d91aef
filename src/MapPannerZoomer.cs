using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Desktop map input: dragging pans the map camera and scrolling zooms it; either one stops player
/// following until the player moves.
/// </summary>
public class MapPannerZoomer : MonoBehaviour, IBeginDragHandler, IDragHandler, IScrollHandler
{
    private RectTransform rectTransform;

    private Vector2 mouseStartPosition;
    private Vector3 worldStartPosition;

    private Vector2 mouseCurrentPosition;
    private Vector3 worldCurrentPosition;

    private float uiToWorldScaleFactor = 0.5f;
    private float zoomScaleFactor = 0.05f;

    private bool isFirstDelta;

    bool playerIsStopped = true;

    public static bool isDragged;

    void OnEnable()
    {
        MouseController.onDesktopMovementChanged += OnDesktopMovementChanged;
    }

    void OnDisable()
    {
        MouseController.onDesktopMovementChanged -= OnDesktopMovementChanged;
    }

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isFirstDelta = true;

        mouseStartPosition = eventData.position;
        mouseCurrentPosition = mouseStartPosition;

        // Projects the drag start onto the y = 0 plane so the first drag step can measure the
        // pixel-to-world ratio.
        worldStartPosition = GetWorldPosition(mouseStartPosition);

        isDragged = true;
        MapManager.SetManualOverride(true);
    }

    public void OnDrag(PointerEventData eventData)
    {
        mouseCurrentPosition += eventData.delta;

        // We need the scaling between UI pixels and world space.
        // We get this from the first mouse delta since it's a delta
        // between the starting position and a new position.
        if (isFirstDelta)
        {
            worldCurrentPosition = GetWorldPosition(mouseCurrentPosition);
            float uiDistance = Vector2.Distance(mouseStartPosition, mouseCurrentPosition);
            float worldDistance = Vector3.Distance(worldStartPosition, worldCurrentPosition);

            // If the first delta is zero, this divides zero by zero and the scale factor becomes
            // NaN.
            uiToWorldScaleFactor = worldDistance / uiDistance;

            isFirstDelta = false;
        }

        MapManager.Move(GetOrientedAndScaledCameraDelta(eventData.delta));
    }

    private Vector3 GetWorldPosition(Vector2 mousePosition)
    {
        // Converting mouse screen pos.
        // to world position on the UI
        Vector2 localMousePos;
        // The null camera here is correct only for a Screen Space Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, mousePosition, null, out localMousePos);

        // Now, we need the normalized position so that we
        // can use the localMousePos position and place it onto the world space
        localMousePos = new Vector2
        (
            localMousePos.x / rectTransform.rect.width,
            localMousePos.y / rectTransform.rect.height
        );

        // Shooting a ray from the center of the camera so that we
        // can determine the world position based on the normalized
        // localMousePos
        Vector3 screenPos = localMousePos;
        Ray ray = MapManager.mapCamera.ViewportPointToRay(screenPos);

        Plane plane = new Plane(Vector3.up, Vector3.zero);

        // If the ray misses the plane, the intersection distance is zero and the ray origin is
        // returned.
        plane.Raycast(ray, out float intersection);

        return ray.GetPoint(intersection);
    }

    private Vector3 GetOrientedAndScaledCameraDelta(Vector2 mouseDelta)
    {
        // Swaps and negates the axes to match the map camera's orientation: mouse up moves +x and
        // mouse right moves -z.
        return new Vector3(mouseDelta.y, 0, -mouseDelta.x) * uiToWorldScaleFactor;
    }

    public void OnScroll(PointerEventData eventData)
    {
        MapManager.SetManualOverride(true);
        // Scroll of one notch times 0.05 is passed on as the fractional zoom step.
        MapManager.Zoom(eventData.scrollDelta.y * zoomScaleFactor);
    }

    void OnDesktopMovementChanged(bool moving)
    {
        if (moving)
        {
            isDragged = false;
            MapManager.SetManualOverride(false);
        }
    }


}

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag pans and scroll zooms about the pointer; the scale stays between 1 and maxScale on each
/// axis.
/// </summary>
[DisallowMultipleComponent]
public class ZoomInputDetector : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
    private Vector3 newScale = Vector3.one;
    public float zoomSensitivity = 0.04f;
    private float zoomValue;
    public float maxScale = 6.0f;
    private Vector3 scaleLowerBound = Vector3.one;
    private Vector3 scaleUpperBound;
    private Vector2 dragValue = Vector2.zero;
    private float dragSensitivity = 0.3f;
    private RectTransform _content;
    private Rect _rect;
    private Vector2 pointerLocalPos = Vector2.zero;
    private Vector2 pointerDelta = Vector2.zero;
    private Vector3 _localPos;
    private Vector3 _localScale;
    private GameObject _annotationImage;

    public void OnEnable()
    {
        _content = gameObject.GetComponent<RectTransform>();
        // Requires a child named "AnnotationImage"; Find returns null without it, and .gameObject
        // then throws before the check below runs.
        _annotationImage = _content.transform.Find("AnnotationImage").gameObject;

        if (!_content || !_annotationImage)
        {
            Debug.Log("Zoom Input assignment failed.");
            return;
        }

        _localPos = _content.localPosition;
        _localScale = _content.localScale;
        // The rect is cached once on enable; a layout change later in life keeps the old size for
        // pivot maths.
        _rect = _content.rect;          // values: x, y, width, height
        scaleUpperBound = new Vector3(maxScale, maxScale, maxScale);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!_content || !_annotationImage)
        {
            Debug.Log("ZoomInput assignment failed.");
            return;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_content || !_annotationImage)
        {
            return;
        }

        pointerDelta = eventData.delta;

        _localScale = _content.localScale;

        dragValue = pointerDelta * dragSensitivity;
        // Pan speed grows with the zoom, so at scale 3 a 10-pixel drag moves the content 10 * 0.3
        // * 3 = 9 units.
        dragValue *= _localScale.x;

        _localPos = _content.localPosition;
        _localPos.x += dragValue.x;
        _localPos.y += dragValue.y;

        _content.localPosition = _localPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (!_content || !_annotationImage)
        {
            Debug.Log("ZoomInput assignment failed.");
            return;
        }

        Zoom(eventData);
    }

    public void Zoom(PointerEventData eventData)
    {
        _localPos = _content.localPosition;
        _localScale = _content.localScale;
        
        // Dynamic scale limitation
        if (zoomValue < 0)
        {
            if(_localScale.x <= scaleLowerBound.x && _localScale.y <= scaleLowerBound.y && _localScale.z <= scaleLowerBound.z)
            {
                return;
            }
        }
        else if(_localScale.x >= scaleUpperBound.x && _localScale.y >= scaleUpperBound.y && _localScale.z >= scaleUpperBound.z)
        {
            return;
        }

        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_content, eventData.position, eventData.pressEventCamera, out pointerLocalPos))
        {
            return;
        }
        
        //Normalize anchor position from [(-w/2, -h/2), (w/2, h/2)] to [(0, 0), (1, 1)]
        Vector2 newPivotVal = new Vector2(pointerLocalPos.x / _rect.width, pointerLocalPos.y / _rect.height);

        //Update Content position
        _content.pivot += newPivotVal;

        //Move content relative to zoom anchor
        _localPos += new Vector3(pointerLocalPos.x * _localScale.x, pointerLocalPos.y * _localScale.y);
        _content.localPosition = _localPos;

        //Scale content relative to zoom anchor
        zoomValue = (eventData.scrollDelta * zoomSensitivity).y;

        //Scale content in such a way that the limits of the zoom range are fixed within the desired range.
        //Also ensure that the values below the minimum and above the maximum range are set to lowerBound and upperBound, respectively.
        newScale = _localScale + (zoomValue * Vector3.one);
        newScale = new Vector3(Mathf.Clamp(newScale.x, scaleLowerBound.x, scaleUpperBound.x), Mathf.Clamp(newScale.y, scaleLowerBound.y, scaleUpperBound.y), Mathf.Clamp(newScale.z, scaleLowerBound.z, scaleUpperBound.z));

        // Redundant, I know!
        // This is to extremely make sure that the image never attempts to go below the minimum scale.
        if (zoomValue < 0)
        {
            if (newScale.x <= scaleLowerBound.x || newScale.y <= scaleLowerBound.y || newScale.z <= scaleLowerBound.z)
            {
                // Hitting the minimum puts back a non-uniform resting scale, the same one
                // ResetContent uses.
                _content.localScale = new Vector3(1f, 1.55f, 1f);
                return;
            }
        }
        // Also ensure that the image doesn't attempt to exceed the maximum scale.
        else
        {
            // Because of the clamp the scale stops short of the upper bound, so reaching maxScale
            // itself is never stored.
            if(newScale.x >= scaleUpperBound.x || newScale.y >= scaleUpperBound.y || newScale.z >= scaleUpperBound.z)
            {
                return;
            }
        }

        _content.localScale = newScale;
        _localScale = newScale; // Update the localScale variable, too.
    }

    public void ResetContent()
    {
        zoomValue = 0f;
        newScale = Vector3.one;
        pointerLocalPos = Vector2.zero;
        pointerDelta = Vector2.zero;
        _localPos = Vector3.zero;
        dragValue = Vector2.zero;

        // Puts back the top-left pivot and resting scale; the pivot shifts from zooming otherwise
        // build up.
        _content.pivot = new Vector2(0f, 1f);
        _content.localScale = new Vector3(1f, 1.55f, 1f);
        _content.localPosition = Vector3.zero;
    }
}

/*
 * Sequence step that blocks until a chosen event happens: an annotation opening or closing, a
 * click on an assigned button, the map expanding, or the timeline reaching one era. Event handlers
 * set flags that Run clears when it starts and then polls each frame with WaitUntil, so only
 * events after the step begins count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SEBasilicaEventListener : TourStopSequenceElement
{
    public SEEventListenerAssignment eventToListenFor;
    public bool triggerOnAnnotationClose;
    public Button button;
    bool annotationTrigger;
    bool buttonTrigger;
    bool mapTrigger;

    private void OnEnable()
    {
        Actions.onAnnotationChanged += HandleAnnotationEvent;
        Actions.onMapExpand += HandleMapEvent;
        // The button listener is only attached when a button is assigned at the time the component
        // is enabled.
        if (button != null)
            button.onClick.AddListener(HandleButtonEvent);
    }

    private void OnDisable()
    {
        Actions.onAnnotationChanged -= HandleAnnotationEvent;
        Actions.onMapExpand -= HandleMapEvent;
        if (button != null)
            button.onClick.RemoveListener(HandleButtonEvent);
    }

    public override IEnumerator Run()
    {
        annotationTrigger = false;
        buttonTrigger = false;
        mapTrigger = false;

        switch (eventToListenFor)
        {
            case SEEventListenerAssignment.Annotation:
                yield return new WaitUntil(() => annotationTrigger);
                break;
            case SEEventListenerAssignment.Button:
                yield return new WaitUntil(() => buttonTrigger);
                break;
            case SEEventListenerAssignment.Timeline:
                // Waits until the timeline is on the first era.
                yield return new WaitUntil(() => TimelineManager.CurrentEra == (int)Era.CE404);
                break;
            case SEEventListenerAssignment.MapExpand:
                yield return new WaitUntil(() => mapTrigger);
                break;
        }
    }

    private void HandleAnnotationEvent(bool on, Annotation a)
    {
        // Each annotation event overwrites the flag. With triggerOnAnnotationClose set, a close
        // (on false) sets it and a later open clears it again.
        annotationTrigger = triggerOnAnnotationClose ? !on : on;
    }

    private void HandleButtonEvent()
    {
        buttonTrigger = true;
    }

    private void HandleMapEvent()
    {
        mapTrigger = true;
    }
}

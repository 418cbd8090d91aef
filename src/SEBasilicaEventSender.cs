/*
 * Sequence step that raises one of three Actions toggle events with its on flag, then waits one
 * frame before the sequence moves on. An event with no listeners is skipped.
 */
using System.Collections;
using UnityEngine;

public class SEBasilicaEventSender : TourStopSequenceElement
{
    public bool on;
    public SEEventSenderAssignment eventToSend;

    public override IEnumerator Run()
    {
        switch (eventToSend)
        {
            case SEEventSenderAssignment.FreeMovementToggle:
                Actions.onToggleFreeMovement?.Invoke(on);
                break;
            case SEEventSenderAssignment.TimelineMenuToggle:
                Actions.onToggleTimelineMenu?.Invoke(on);
                break;
            case SEEventSenderAssignment.AnnotationInteractionToggle:
                Actions.onToggleAnnotationInteraction?.Invoke(on);
                break;
        }
        yield return null;
    }
}

/*
 * Sequence step that raises the timeline menu toggle with its flag, then waits one frame.
 */
using System.Collections;
using UnityEngine;

public class SETimelineMenuToggler : TourStopSequenceElement
{
    public bool on;
    public override IEnumerator Run()
    {
        Actions.onToggleTimelineMenu?.Invoke(on);
        yield return null;
    }
}

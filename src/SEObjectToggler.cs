/*
 * Sequence step that broadcasts a group name and a visibility flag on a static event that
 * ToggleObject listens to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SEObjectToggler : TourStopSequenceElement
{
    public static UnityEvent<string, bool> onToggleObjectGroup = new UnityEvent<string, bool>();
    public bool on;
    public string objectToggleGroupName;

    private void OnEnable()
    {
        TourManager.onTourStopChangeStarted += OnTourStopChangeStarted;
    }
    private void OnDisable()
    {
        TourManager.onTourStopChangeStarted -= OnTourStopChangeStarted;
    }

    public override IEnumerator Run()
    {
        onToggleObjectGroup.Invoke(objectToggleGroupName, on);
        yield break;
    }

    private void OnTourStopChangeStarted(TourStop ts)
    {
        // When any tour stop change starts, this step's group is shown again so its objects do not
        // stay hidden at the next stop.
        onToggleObjectGroup.Invoke(objectToggleGroupName, true);
    }
}

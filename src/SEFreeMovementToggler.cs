/*
 * Sequence step that raises the free-movement toggle with its flag, then waits one frame.
 */
using System.Collections;

public class SEFreeMovementToggler : TourStopSequenceElement
{
    public bool on;

    public override IEnumerator Run()
    {
        Actions.onToggleFreeMovement?.Invoke(on);
        yield return null;
    }
}

/*
 * Base for the steps that TourStopSequencer runs in order, one per GameObject, optionally
 * advancing the tour afterwards.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class TourStopSequenceElement : MonoBehaviour
{
    public bool Active { get; protected set; }
    public bool goToNextTourStopOnCompletion;

    public abstract IEnumerator Run();
}

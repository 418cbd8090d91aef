/*
 * Sequence step that waits a whole number of seconds in scaled game time, logging when it starts
 * and ends.
 */
using System.Collections;
using UnityEngine;

public class SEPause : TourStopSequenceElement
{
    public int seconds;

    public override IEnumerator Run()
    {
        Debug.Log("Pause started...");
        yield return new WaitForSeconds(seconds);
        Debug.Log("Advancing after " + seconds.ToString() + " seconds.");
    }
}

/*
 * Sequence step that hands its clip to TourAudioManager and finishes only when that manager
 * reports that the same clip has ended. When a tour stop change starts, coroutines on this
 * component are stopped.
 */
using System.Collections;
using UnityEngine;

public class SEAudioPlayer : TourStopSequenceElement
{
    public AudioClip audioClip;
    private bool finished = false;

    //----------------
    // ENABLE/DISABLE
    //----------------
    private void OnEnable()
    {
        TourAudioManager.onAudioFinished += OnAudioFinished;
        TourManager.onTourStopChangeStarted += Cancel;
    }

    private void OnDisable()
    {
        TourAudioManager.onAudioFinished -= OnAudioFinished;
        TourManager.onTourStopChangeStarted -= Cancel;
    }

    //-------
    // MAIN
    //-------
    public override IEnumerator Run()
    {
        finished = false;

        // tell TourAudioManager to play the audio clip (if audio isn't muted)
        TourAudioManager.HandleSequencerAudio(audioClip);
        // The wait is checked each frame, and the flag is cleared at the start of Run so an
        // earlier finish of this clip does not end it.
        yield return new WaitUntil(() => finished);
        yield break;
    }

    //--------
    // EVENTS
    //--------
    private void OnAudioFinished(AudioClip clip)
    {
        if (audioClip == clip)
            finished = true;
    }

    private void Cancel(TourStop ts)
    {
        StopAllCoroutines();
    }
}

/*
 * Coroutine that fades an AudioSource's volume linearly to a target over a given number of seconds
 * of frame time.
 */
using System.Collections;
using UnityEngine;

public static class AudioSourceFader
{
    public static IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume)
    {
        float currentTime = 0;
        float start = audioSource.volume;

        // A duration of zero or less skips the loop and leaves the volume unchanged.
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
            yield return null;
        }
    }
}

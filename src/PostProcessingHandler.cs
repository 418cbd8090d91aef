using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Drives a colour-filter fade for era changes and a vignette while flying, both on this object's
/// Volume profile.
/// </summary>
public class PostProcessingHandler : MonoBehaviour
{
    private VolumeProfile vp;
    private ColorAdjustments ca;
    private Vignette ve;

    private bool colorOn = true;
    private bool vignetteOn = false;
    private float vignetteVal = 0f;
    private bool isFaded = false;
    private float fadeVal = 1f;
    public float timeForVignette = 1f;

    private Coroutine vignetteCoroutine;

    private void Awake()
    {
        vp = gameObject.GetComponent<Volume>().profile;
        // Add throws if the profile already holds this override type.
        ca = vp.Add<ColorAdjustments>(true);
        // A brightness of 1 in HSV gives a white filter, which leaves the image unchanged.
        ca.colorFilter.Override(Color.HSVToRGB(0f, 0f, fadeVal));
        ve = vp.Add<Vignette>(true);
        ve.rounded.Override(true);
    }

    private void OnEnable()
    {
        FlightMovementProvider.flightChange += StartOrStopMoving;
        TimelineManager.onEraChangeStarted += StartTimelineFade;
        TimelineManager.onEraChanged += EndTimelineFade;
    }

    private void OnDisable()
    {
        FlightMovementProvider.flightChange -= StartOrStopMoving;
        TimelineManager.onEraChangeStarted -= StartTimelineFade;
        TimelineManager.onEraChanged -= EndTimelineFade;
    }

    public void SetColor(bool on)
    {
        colorOn = on;
        ca.saturation.Override(colorOn ? 0 : -100);
    }

    public void StartTimelineFade()
    {
        // This stops every coroutine here, including a running vignette transition and a pending
        // fade-in, so a new era change restarts the fade-out from the current brightness.
        StopAllCoroutines();
        StartCoroutine(FadeOutTimeline());
    }

    private IEnumerator FadeOutTimeline()
    {
        isFaded = false;

        while (fadeVal > 0)
        {
            // The step is sized so that a fade from 1 to 0 takes TimelineManager.fadeInSeconds;
            // with a 1 s fade and 60 fps each frame subtracts about 0.0167. fadeVal can step
            // slightly below 0.
            fadeVal -= (1f / TimelineManager.fadeInSeconds) * Time.deltaTime;
            ca.colorFilter.Override(Color.HSVToRGB(0f, 0f, fadeVal));
            yield return null;
        }

        isFaded = true;
    }

    public void EndTimelineFade(EraChangeEventArgs args)
    {
        StartCoroutine(FadeInTimeline());
    }

    private IEnumerator FadeInTimeline()
    {
        // The fade-in waits here until the fade-out has reached black, even if the era event fires
        // first.
        yield return new WaitUntil(() => isFaded);

        while (fadeVal < 1)
        {
            fadeVal += (1f / TimelineManager.fadeInSeconds) * Time.deltaTime;
            ca.colorFilter.Override(Color.HSVToRGB(0f, 0f, fadeVal));
            yield return null;
        }

        isFaded = false;
    }

    // On the headset's when-moving event or the change-movement button, start or stop vignetting until it reaches the max or min
    public void StartOrStopMoving(bool movingNow)
    {
        // If another vignette transition was already occurring, stop it
        if(vignetteCoroutine != null)
        {
            StopCoroutine(vignetteCoroutine);
        }

        // start vignetting (conditional code is inside coroutine)
        vignetteCoroutine = StartCoroutine(vignetteCoroutineFun(movingNow));
    }

    // Start or stop a transition to vignetting
    private IEnumerator vignetteCoroutineFun(bool turningOn)
    {
        float startVal = vignetteVal;
        float goal = (turningOn ? 1 : 0);

        // Find how much time should be left for the transition's duration to be same for entire transition if stopped halfway through
        float timeNeeded = (turningOn ? (goal - startVal) : (startVal - goal)) * timeForVignette;

        float timePassed = 0f;

        // A transition with no time needed, already at its goal, skips the loop.
        while(timePassed < timeNeeded)
        {
            yield return true;

            timePassed += Time.deltaTime;
            // Once timePassed passes timeNeeded the ratio goes above 1; the Override after the
            // loop sets the exact goal.
            ve.intensity.Interp(startVal, goal, (timePassed / timeNeeded));
            vignetteVal = ve.intensity.value;
        }

        ve.intensity.Override(goal);
        vignetteCoroutine = null;
    }

    // Set the size of the vignette, if ever needed to be changed.
    public void ChangeVignette(float size)
    {
        ve.intensity.Override(size);
    }
}

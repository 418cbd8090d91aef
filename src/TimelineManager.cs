/*
 * Changes the current era after a delay and announces it. A static ChangeTime call first clears
 * the current annotation and raises onEraChangeStarted, then runs a coroutine on the single scene
 * instance that waits fadeInSeconds, stores the era, updates the background flag and raises
 * onEraChanged with both. Era state and the fade length are static and shared with listeners such
 * as the post-processing fade, which uses fadeInSeconds to time its fade-out to the same wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Payload passed to onEraChanged listeners: the new era index and whether the 1823 background is
/// shown.
/// </summary>
public class EraChangeEventArgs
{
    public int eraIndex;
    public bool show1823Background;
}

public class TimelineManager : MonoBehaviour
{
    private static TimelineManager _instance;

    public delegate void TimelineDelegate(EraChangeEventArgs args);
    /// <summary>
    /// Static, so the chosen era survives a scene reload; it starts at CE1823.
    /// </summary>
    public static int CurrentEra { get; private set; } = (int)Era.CE1823;
    /// <summary>
    /// Static copy of fadeTimeInSeconds, set in Awake, so static code and other classes read one
    /// value.
    /// </summary>
    public static float fadeInSeconds = 1f;
    public float fadeTimeInSeconds = 1f;
    private static bool show1823Background = true;
    private Coroutine _eraTransitionCoroutine;

    public static UnityAction onEraChangeStarted;
    public static TimelineDelegate onEraChanged;

    private void OnEnable()
    {
        CentralHandler.onChangeMode += SetMode;
        SetMode(CentralHandler.Mode);
    }

    private void OnDisable()
    { 
        CentralHandler.onChangeMode -= SetMode;
    }

    private void Awake()
    {
        fadeInSeconds = fadeTimeInSeconds;
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void ChangeTime(Era era)
    {
        ChangeTime((int)era);
    }

    public static void ChangeTime(int eraIndex)
    {
        Debug.Log($"[TimelineManager] ChangeTime(int eraIndex) started, eraIndex={eraIndex}");

        // A throwaway Annotation is passed with false so listeners drop the current annotation,
        // then it is destroyed.
        Annotation temp = ScriptableObject.CreateInstance<Annotation>();
        Actions.onAnnotationChanged.Invoke(false, temp);
        Destroy(temp);

        Debug.Log("[TimelineManager] Invoking onEraChangeStarted");
        onEraChangeStarted?.Invoke();

        if (_instance == null)
        {
            Debug.LogError("[TimelineManager] ChangeTime: no TimelineManager instance in scene; era change aborted.");
            return;
        }

        // Stopping a pending transition means only the latest requested era is applied when calls
        // come in quick succession.
        if (_instance._eraTransitionCoroutine != null)
            _instance.StopCoroutine(_instance._eraTransitionCoroutine);

        _instance._eraTransitionCoroutine = _instance.StartCoroutine(_instance.DelayOnEraChangedEvent(eraIndex));
    }

    private IEnumerator DelayOnEraChangedEvent(int eraIndex)
    {
        Debug.Log($"[TimelineManager] Starting DelayOnEraChangedEvent(), " +
            $"delaying era change by {fadeInSeconds} seconds");

        yield return new WaitForSeconds(fadeInSeconds);

        CurrentEra = eraIndex;

        // The background flag changes only for CE1823 and CE404; other eras keep its last value.
        if (eraIndex == (int)Era.CE1823)
        {
            show1823Background = true;
        }

        if (eraIndex == (int)Era.CE404)
        {
            show1823Background = false;
        }

        EraChangeEventArgs args = new EraChangeEventArgs
        {
            eraIndex = eraIndex,
            show1823Background = show1823Background
        };

        Debug.Log($"[TimelineManager] invoking onEraChanged");
        onEraChanged?.Invoke(args);
        Actions.onSetUncertainty?.Invoke(UncertaintyViewManager.current);

        Debug.Log($"[TimelineManager] DelayOnEraChangedEvent() finished");

        _eraTransitionCoroutine = null;
    }

    private void SetMode(GameMode mode)
    {
        // Any mode other than Standard forces the 1823 era; OnEnable also calls this with the
        // current mode, so it applies on enable too.
        if (mode != GameMode.Standard)
        {
            ChangeTime(Era.CE1823);
        }
    }
}

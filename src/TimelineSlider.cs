/*
 * Keeps a UI slider and the current era in step: moving the slider calls
 * TimelineManager.ChangeTime, and onEraChanged moves the slider back without notification so no
 * second change is sent.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimelineSlider : MonoBehaviour
{
    private Slider slider;
    public int startValue = 0;

    private void OnEnable()
    {
        if (slider != null)
        {
            slider.SetValueWithoutNotify(TimelineManager.CurrentEra);
        }

        TimelineManager.onEraChanged += SetSlider;
    }

    private void OnDisable()
    { 
        TimelineManager.onEraChanged -= SetSlider;
    }

    private void Awake()
    {
        slider = GetComponent<Slider>();
        slider.SetValueWithoutNotify(startValue);
    }

    void Start()
    {
        Debug.Log($"[TimelineSlider] Start() started");

        slider.onValueChanged.AddListener(delegate { SendValueToTimelineManager((int)slider.value); });

        // When startValue differs from the stored era, the slider is moved to it and that era
        // change is requested; otherwise the slider just shows the stored era.
        if (startValue != TimelineManager.CurrentEra) 
        {
            slider.SetValueWithoutNotify(startValue);
            SendValueToTimelineManager(startValue);
            return;
        }

        slider.SetValueWithoutNotify(TimelineManager.CurrentEra);
    }

    private void SendValueToTimelineManager(int i)
    {
        // Values above the last era are clamped; setting value notifies again, and that second
        // call then changes the era to CE1823.
        if (slider.value > (int)Era.CE1823)
        {
            slider.value = (int)Era.CE1823;
            return;
        }

        Debug.Log($"[TimelineSlider] Running TimelineManager.ChangeTime({i})");

        TimelineManager.ChangeTime(i);
    }

    private void SetSlider(EraChangeEventArgs args)
    {
        // Set without notify so this update does not call ChangeTime again.
        slider.SetValueWithoutNotify(args.eraIndex);
    }
}

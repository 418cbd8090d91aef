/*
 * Shows the era chosen on the timeline as two rich-text labels. One shows a model year picked by
 * the background flag, and the other shows the tomb area's era name. The labels are updated on
 * each TimelineManager.onEraChanged while this component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class TimelineTextHandler : MonoBehaviour
{

    public TextMeshProUGUI fullModelText;
    public TextMeshProUGUI tombText;

    private void OnEnable()
    {
        TimelineManager.onEraChanged += SetText;
    }

    private void OnDisable()
    {
        TimelineManager.onEraChanged -= SetText;
    }

    void SetText(EraChangeEventArgs args)
    {
        // The background flag picks one of two fixed labels.
        string model = args.show1823Background ? "1823" : "404";

        Era era = (Era)args.eraIndex;
        // The era index is cast to Era, and the first two characters of its name are dropped.
        // Remove throws if the name is shorter than two characters.
        string tomb = era.ToString().Remove(0, 2);

        // Size tags keep the caption at normal size and make the value 1.5 times larger.
        fullModelText.text = "<size=100%> Full Model:\n<size=150%>" + model;
        tombText.text = "<size=100%> Tomb Area:\n<size=150%>" + tomb;

    }

    
}

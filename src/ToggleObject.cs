using UnityEngine;

/// <summary>
/// Used to hide/show objects in a tour stop.
/// Add script to an empty parent of the objects.
/// Then add an SEObjectToggler element to a tour stop.
/// </summary>

public class ToggleObject : MonoBehaviour
{
    public string groupName;

    //--------
    // AWAKE
    //--------
    private void Awake()
    {
        // show all objects at the beginning
        SetRenderState(true);
    }

    //----------------
    // ENABLE/DISABLE
    //----------------
    private void OnEnable()
    {
        SEObjectToggler.onToggleObjectGroup.AddListener(OnToggleObjectGroup);
        CentralHandler.onChangeMode += OnChangeMode;
    }

    private void OnDisable()
    {
        SEObjectToggler.onToggleObjectGroup.RemoveListener(OnToggleObjectGroup);
        CentralHandler.onChangeMode -= OnChangeMode;
    }

    //----------------------
    // ON TOGGLE OBJECT GROUP
    //----------------------
    private void OnToggleObjectGroup(string groupName, bool turnOn)
    {
        // Matching is exact and case sensitive; an empty group name matches other empty names.
        if (groupName == this.groupName)
            SetRenderState(turnOn);

    }

    //---------------
    // SET RENDER ON
    //---------------
    private void SetRenderState(bool on)
    {
        // Only renderers are switched; colliders and scripts on hidden objects stay active.
        foreach (var r in gameObject.GetComponentsInChildren<Renderer>())
            r.enabled = on;
    }

    //---------------
    // ON CHANGE MODE
    //---------------
    private void OnChangeMode(GameMode mode)
    {
        // Any mode change shows the group again.
        SetRenderState(true);
    }
}

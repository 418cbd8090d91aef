/*
 * Publishes the map object that fits the current VR state through the static Map property. The
 * desktop or VR map and dropdown are chosen on enable and again each time VRToggler reports a mode
 * change.
 */
using UnityEngine;
using TMPro;

// Manage access to the objects in the Tomb
public class ObjectManager : MonoBehaviour, IVRSwitchable
{
    // Map
    [SerializeField]
    GameObject desktopMap;
    [SerializeField]
    GameObject vrMap;
    /// <summary>
    /// Static, so every caller sees the last choice made by whichever ObjectManager ran SetVRMode.
    /// </summary>
    static GameObject _map;
    public static GameObject Map
    {
        get
        {
            return _map;
        }
        // The empty setter ignores writes. _map changes only in SetVRMode.
        private set { }
    }

    // DropDown Menu for Timeline Events
    [SerializeField]
    TMP_Dropdown desktopDropdown;
    [SerializeField]
    TMP_Dropdown vrDropdown;
    static TMP_Dropdown _dropdown;

    private void OnEnable()
    {
        VRToggler.onVRToggled += SetVRMode;
        // Applies the current state right away, because a toggle made while this object was
        // disabled was not heard.
        SetVRMode(VRToggler.InVR);
    }

    private void OnDisable()
    {
        VRToggler.onVRToggled -= SetVRMode;
    }

    public void SetVRMode(bool on)
    {
        if (on)
        {
            _map = vrMap;
            _dropdown = vrDropdown;
        }
        else
        {
            _map = desktopMap;
            _dropdown = desktopDropdown;
        }
    }
}

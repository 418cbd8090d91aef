/*
 * Flips the desktop mode selection menu's active state each time the toggle action fires while
 * this component is enabled.
 */
using UnityEngine;

public class DesktopModeSelectionMenuHandler : MonoBehaviour
{
    public GameObject desktopModeSelectionMenu;
    void OnEnable()
    {
        Actions.onToggleDesktopModeSelectionMenu += Toggle;
    }

    void OnDisable()
    {
        Actions.onToggleDesktopModeSelectionMenu -= Toggle;
    }

    void Toggle()
    {
        desktopModeSelectionMenu.SetActive(!desktopModeSelectionMenu.activeSelf);
    }
}

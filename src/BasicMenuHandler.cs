/*
 * Shows the in-world menu that matches the current app mode. Mode changes and timeline toggles
 * both go through ChangeMenu while this component is enabled.
 */
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>Switches in-world menu panels by app mode and timeline visibility (VR/desktop).</summary>
public class BasicMenuHandler : MonoBehaviour
{
    //  -------------------------------------------------------------------------------------------------------------
    //  --- INSPECTOR ---

    public GameObject tourMenu;
    public GameObject exhibitionMenu;
    public GameObject timeTravelMenu;

    //  -------------------------------------------------------------------------------------------------------------

    void OnEnable()
    {
        CentralHandler.onChangeMode += ChangeMenu;
        Actions.onToggleTimelineMenu += ToggleTimeline;

        // Subscribing only catches later changes, so the current mode is applied at once to sync
        // the menus on enable.
        ChangeMenu(CentralHandler.Mode);
    }

    void OnDisable()
    {
        CentralHandler.onChangeMode -= ChangeMenu;
        Actions.onToggleTimelineMenu -= ToggleTimeline;
    }

    #region Update Menus + Selection Stuff
    void ChangeMenu(GameMode mode)
    {
        tourMenu.SetActive(mode == GameMode.Tour);
        exhibitionMenu.SetActive(mode == GameMode.Exhibition);

        timeTravelMenu.SetActive(mode == GameMode.Exploration || mode == GameMode.TourCreation);
    }


    void ToggleTimeline(bool on)
    {
        // TimelineOverlay matches none of ChangeMenu's checks, so it hides all three menus.
        // Turning the timeline off shows only the time travel menu.
        GameMode mode = on ? GameMode.TimelineOverlay : GameMode.Exploration;
        ChangeMenu(mode);
    }
    #endregion
}

/*
 * Sets which toolbar tabs exist and which are expanded for the current GameMode, and hides
 * everything in VR. It follows both VRToggler and CentralHandler.onChangeMode. In desktop mode,
 * every mode change first collapses all tabs and then opens the map and main tabs. The main label
 * is set per mode, and the edit tab appears only for tour creation.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class TabManager : MonoBehaviour
{
    public Tab editTab;
    public Tab mapTab;
    public Tab mainTab;
    private TextMeshProUGUI mainTabText;

    public GameObject toolbar;
    Tab[] tabs;

    void Awake()
    {
        // Passing true finds tabs on inactive objects too. Activating them lets each Tab run its
        // Awake and get its button and arrow before ShowContent is called.
        tabs = GetComponentsInChildren<Tab>(true);
        foreach (Tab tab in tabs)
        {
            tab.gameObject.SetActive(true);
        }
        mainTabText = mainTab.gameObject.GetComponentInChildren<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        VRToggler.onVRToggled += SetVRMode;
        CentralHandler.onChangeMode += SetTabDisplayForMode;
        // Syncs with the current VR state right away, since a toggle made while this was disabled
        // was missed.
        SetVRMode(VRToggler.InVR);
    }

    private void OnDisable()
    {
        VRToggler.onVRToggled -= SetVRMode;
        CentralHandler.onChangeMode -= SetTabDisplayForMode;
    }

    void SetVRMode(bool on)
    {
        if (on)
        {
            foreach (Tab tab in tabs)
            {
                // Content is collapsed before the tab is deactivated, so it stays collapsed when
                // desktop mode returns.
                tab.ShowContent(false);
                tab.gameObject.SetActive(false);
            }
            toolbar.SetActive(false);
        }
        else
        {
            //show the tabs and reset state based on current mode
            SetTabDisplayForMode(CentralHandler.Mode);
        }
    }

    void SetTabDisplayForMode(GameMode mode)
    {
        // A mode change in VR is ignored. The desktop layout is rebuilt when VR is turned off.
        if (VRToggler.InVR)
        {
            return;
        }

        foreach (Tab tab in tabs)
        {
            tab.gameObject.SetActive(true);
        }
        toolbar.SetActive(true);

        //hide all tabs
        foreach (Tab tab in tabs)
        {
            tab.ShowContent(false);
        }

        //show the base tabs
        mapTab.ShowContent(true);
        mainTab.ShowContent(true);

        //hide the edit tab
        editTab.gameObject.SetActive(false);


        // A mode without a case keeps the previous label. Exploration and TourCreation share the
        // "Time Travel" label.
        switch (mode)
        {
            case GameMode.Tour:
                //switch the main label
                mainTabText.text = "Tour";
                break;
            case GameMode.Exhibition:
                //switch the main label
                mainTabText.text = "Exhibition";
                break;
            case GameMode.Exploration:
                //switch the main label
                mainTabText.text = "Time Travel";
                break;
            case GameMode.TourCreation:
                //show the edit tab
                editTab.gameObject.SetActive(true);
                editTab.ShowContent(true);

                //switch the main label
                mainTabText.text = "Time Travel";
                break;
        }

    }


}

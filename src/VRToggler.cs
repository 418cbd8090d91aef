using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.Interaction.Toolkit.UI;
using UnityEngine.XR.Management;

/// <summary>
/// Singleton that swaps between the XR rig and the desktop rig and raises onVRToggled once the swap
/// has finished.
/// </summary>
public class VRToggler : MonoBehaviour
{
    //Public variables
    public GameObject xrRig;                       // Assign the XR rig (XR Origin) in the Inspector
    public GameObject desktopRig;                  // Assign the desktop (classroom-style) rig in the Inspector
    public GameObject currentRig;
    public GameObject eventSystemObject;
    public delegate void VRToggleAction(bool on);
    public static event VRToggleAction onVRToggled;        // Event to get whether VR is on or off

    //private variables
    private bool isSwitchingXR = false;
    private XRUIInputModule xrUIInputModule;

    public static VRToggler Instance { get; private set; }

    private void Awake()
    {
        // The first instance to wake becomes Instance; any later copy destroys its own GameObject,
        // though the rest of this Awake still runs for it in that frame.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }

        }

        // eventSystemObject must carry an XRUIInputModule, since both StartVR and StopVR enable or
        // disable it without a null check.
        xrUIInputModule = eventSystemObject.GetComponent<XRUIInputModule>();
    }

    private void Start()
    {
        // Start always runs one of the two coroutines, so the rigs and InVR are put into a known
        // state even when starting on desktop.
        if (CentralHandler.StartInVR)
        {
            StartCoroutine(StartVR());
        }

        else
        {
            StartCoroutine(StopVR());
        }
    }

    public void ToggleVR()
    {
        if (!InVR)
        {
            StartCoroutine(StartVR());
        }

        else
        {
            StartCoroutine(StopVR());
        }
    }

    // Determines whether the app is currently in VR.
    public static bool InVR { get; private set; }

    // Coroutine to initialize XR, activate the XR rig, and disable the desktop rig.
    public IEnumerator StartVR()
    {
        // isSwitchingXR serialises StartVR and StopVR, so a request made during a switch waits for
        // it to finish instead of interleaving loader calls.
        while (isSwitchingXR)
        {
            yield return null;
        }

        // Checked only after the wait, because a switch that was already running may have turned
        // VR on in the meantime.
        if (InVR)
            yield break;   // already running

        isSwitchingXR = true;

        Debug.Log("[VRToggler] StartVR: coroutine started");

        // Short pause for any outstanding tracking/leftover frame activity.
        yield return new WaitForSeconds(1.0f);

        // Initialize the XR loader
        if (XRGeneralSettings.Instance.Manager.activeLoader == null)
        {
            Debug.Log("[VRToggler] Initializing XR...");
            yield return XRGeneralSettings.Instance.Manager.InitializeLoader();
            // Allow a couple frames for initialization to settle.
            yield return null;
            yield return null;
        }

        // A loader can still be null after InitializeLoader, for example with no headset; the
        // method then falls back to the desktop rig through StopVR.
        if (XRGeneralSettings.Instance.Manager.activeLoader == null)
        {
            Debug.LogError("[VRToggler] XR initialization failed.");
            // The flag has to be cleared before StopVR starts, or StopVR would wait on it forever.
            isSwitchingXR = false;
            StartCoroutine(StopVR());
            yield break;
        }

        // Start the XR subsystems
        Debug.Log("[VRToggler] Starting XR subsystems...");
        XRGeneralSettings.Instance.Manager.StartSubsystems();
        Debug.Log("[VRToggler] XR subsystems started");

        // Enable the XR rig and disable the desktop one
        desktopRig.SetActive(false);
        xrRig.SetActive(true);
        currentRig = xrRig;
        xrUIInputModule.enabled = true;
        Debug.Log($"[VRToggler] XR rig activated. xrRig.activeSelf={xrRig.activeSelf}, desktopRig.activeSelf={desktopRig.activeSelf}");

        // Wait a short moment for the XR rig and tracking to initialize.
        // This reduces the chance that some objects (menu, visualization) receive OnEnable before the
        // XR camera exists which would cause them to attach to the desktop camera.
        yield return null;
        yield return null;

        // InVR becomes true and the event fires only after the extra frames, so listeners see the
        // XR rig already active.
        InVR = true;
        Debug.Log("[VRToggler] InVR set to true, invoking onVRToggled");
        onVRToggled?.Invoke(true);

        isSwitchingXR = false;
    }

    public IEnumerator StopVR()
    {
        // StopVR has no early exit when already stopped, so it always reactivates the desktop rig
        // and raises onVRToggled(false).
        while (isSwitchingXR)
        {
            yield return null;
        }

        Debug.Log("[VRToggler] StopVR: coroutine started");

        isSwitchingXR = true;

        // Only attempt to deinitialize XR if there is an active loader.
        if (XRGeneralSettings.Instance.Manager.activeLoader != null)
        {
            Debug.Log("[VRToggler] Stopping XR subsystems...");
            XRGeneralSettings.Instance.Manager.StopSubsystems();
            Debug.Log("[VRToggler] XR subsystems stopped");

            Debug.Log("[VRToggler] Deinitializing XR loader...");
            XRGeneralSettings.Instance.Manager.DeinitializeLoader();
            Debug.Log("[VRToggler] XR loader deinitialized");

            // Allow a couple frames so systems can process the shutdown.
            yield return null;
            yield return null;
        }

        // Disable the XR rig and enable the desktop rig
        xrRig.SetActive(false);
        xrUIInputModule.enabled = false;
        desktopRig.SetActive(true);
        currentRig = desktopRig;
        Debug.Log($"[VRToggler] Desktop rig activated. xrRig.activeSelf={xrRig.activeSelf}, desktopRig.activeSelf={desktopRig.activeSelf}");

        // WaitForVRShutdownAndLoad polls InVR and isSwitchingXR, so both must be cleared only
        // after the rigs have been swapped.
        InVR = false;
        Debug.Log("[VRToggler] InVR set to false, invoking onVRToggled");
        onVRToggled?.Invoke(false);

        isSwitchingXR = false;
        Debug.Log("[VRToggler] StopVR: coroutine finished");
    }

    // This method should be attached to the Exit button so that the scene nav button returns to the intro scene.
    public void ExitToIntro()
    {
        Debug.Log("[VRToggler] ExitToIntro: started");

        // If we're currently in VR, or a switch is under way, ensure StopVR() completes first before
        // loading the intro scene; StopVR waits for the switch to finish.
        if (InVR || isSwitchingXR)
        {
            Debug.Log("[VRToggler] Currently in VR, stopping VR before loading intro scene...");

            // Runs in the same frame as the wait coroutine below; that wait keeps the scene load
            // from happening before this shutdown finishes.
            StartCoroutine(StopVR());
        }

        // Start a coroutine that waits until VR has been stopped and then loads the intro scene.
        StartCoroutine(WaitForVRShutdownAndLoad());
    }

    private IEnumerator WaitForVRShutdownAndLoad()
    {
        Debug.Log("[WaitForVRShutdownAndLoad] started, waiting for VR to shut down if necessary...");

        // Wait until VR is fully stopped before loading the scene.
        while (InVR || isSwitchingXR)
        {
            Debug.Log($"[WaitForVRShutdownAndLoad] Waiting for VR shutdown... InVR={InVR}, isSwitchingXR={isSwitchingXR}");
            yield return null;
        }

        // Give the XR shutdown one more frame to release any resources.
        yield return null;

        Debug.Log("[WaitForVRShutdownAndLoad] VR shutdown complete, loading intro scene...");
        SceneManager.LoadScene(GLOBAL_CONSTANTS.INTRO_SCENE_ID);
    }

    /// <summary>
    /// A coroutine started here gets only until its first yield before the application closes.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (InVR)
        {
            StartCoroutine(StopVR());
        }
    }
}

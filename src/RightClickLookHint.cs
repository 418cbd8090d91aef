using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// After a short delay in Exploration or Tour Creation mode, shows a one-time
/// desktop hint explaining right-click mouse look. The hint goes away as soon
/// as the user right-clicks to enter mouse-look mode.
/// </summary>
public class RightClickLookHint : MonoBehaviour
{
    /// <summary>
    /// Uses real time, so the delay still runs while timeScale is 0.
    /// </summary>
    private const float HintDelaySeconds = 10f;
    private const float HintDurationSeconds = 8f;
    private const string HintMessage = "Right-click and drag to look around, and use the WASD keys to move.";

    private bool rightClickSeen;
    private Coroutine hintRoutine;

    private void Update()
    {
        if (rightClickSeen)
        {
            return;
        }

        // Mouse.current is null when no mouse is connected.
        if (Mouse.current != null && Mouse.current.rightButton.wasPressedThisFrame)
        {
            rightClickSeen = true;

            if (hintRoutine != null)
            {
                StopCoroutine(hintRoutine);
                hintRoutine = null;
            }

            // Once the user has right-clicked, this component stops for the rest of its life.
            enabled = false;
        }
    }

    private void Start()
    {
        // The hint is desktop-only and only for modes that allow free movement.
        if (CentralHandler.StartInVR || !AllowsFreeMovement(CentralHandler.Mode))
        {
            enabled = false;
            return;
        }

        hintRoutine = StartCoroutine(ShowHintIfNeeded());
    }

    private static bool AllowsFreeMovement(GameMode mode)
    {
        return mode == GameMode.Exploration || mode == GameMode.TourCreation;
    }

    private IEnumerator ShowHintIfNeeded()
    {
        yield return new WaitForSecondsRealtime(HintDelaySeconds);

        // Checked again after the wait because the user may right-click during the delay.
        if (!rightClickSeen && NotificationManager.Instance != null)
        {
            NotificationManager.Instance.Notify(HintMessage, HintDurationSeconds);
        }

        hintRoutine = null;
        enabled = false;
    }
}

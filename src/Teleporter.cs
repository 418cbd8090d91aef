/*
 * Moves the player to a target transform. The static canTeleport flag blocks every request while
 * it is false. In VR, a TeleportRequest is queued on the XR Interaction Toolkit
 * TeleportationProvider, which Awake looks up if none is assigned. On desktop, the rig tagged
 * DesktopRig is placed directly on the target's position and rotation.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

public class Teleporter : MonoBehaviour
{
    public static event TeleportActions teleportActions;

    [SerializeField, Tooltip("The teleportation provider that this teleportation interactable will communicate teleport requests to. If no teleportation provider is configured, will attempt to find a teleportation provider during Awake.")]
    private TeleportationProvider m_TeleportationProvider;

    public TeleportationProvider teleportationProvider { get { return m_TeleportationProvider; } set { m_TeleportationProvider = value; } }

    [SerializeField, Tooltip("How to orient the rig after teleportation.\nSet to:\n\nWorld Space Up to stay oriented according to the world space up vector.\n\nSet to Target Up to orient according to the target BaseTeleportationInteractable Transform's up vector.\n\nSet to Target Up And Forward to orient according to the target BaseTeleportationInteractable Transform's rotation.\n\nSet to None to maintain the same orientation before and after teleporting.")]
    private MatchOrientation m_MatchOrientation = MatchOrientation.TargetUpAndForward;

    public MatchOrientation matchOrientation { get { return m_MatchOrientation; } set { m_MatchOrientation = value; } }

    [HideInInspector]
    public static bool canTeleport = true;

    GameObject desktopRig;
        

    void Awake()
    {
        // Find the locomotion provider in the system if not set
        if (m_TeleportationProvider == null)
        {
            // The fallback search finds only some provider in the loaded scene. If there is none,
            // the field stays null.
            m_TeleportationProvider = FindObjectOfType<TeleportationProvider>();
        }

        desktopRig = GameObject.FindGameObjectWithTag("DesktopRig");
    }

    public void SendTeleportRequest(Transform target)
    {if (!canTeleport)
        {
            return;
        }
        if (VRToggler.InVR)
        {

            TeleportRequest teleportRequest = new();
            // The VR destination is the target position with a fixed 1.36144 taken off y; the
            // desktop branch uses the target position unchanged.
            Vector3 destination = new(target.position.x, target.position.y - 1.36144f, target.position.z);
            Quaternion orientation;
            // The target's forward vector is flattened onto the horizontal plane so the rig stays
            // upright. A target facing straight up or down gives a zero heading.
            Vector3 headingVector = Vector3.ProjectOnPlane(target.rotation * Vector3.forward, Vector3.up);
            orientation = Quaternion.LookRotation(headingVector.normalized, Vector3.up);
            teleportRequest.destinationPosition = destination;
            teleportRequest.destinationRotation = orientation;

            // With the default TargetUpAndForward setting, the provider turns the rig to match the
            // rotation built above.
            teleportRequest.matchOrientation = m_MatchOrientation;
            teleportRequest.requestTime = Time.time;

            m_TeleportationProvider.QueueTeleportRequest(teleportRequest);
        }else{
            // On desktop the full target rotation, including pitch and roll, is copied onto the
            // rig.
            desktopRig.transform.position = target.position;
            desktopRig.transform.rotation = target.rotation;
        }

    }
}

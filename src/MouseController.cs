/*
 * Drives desktop mouse look and flight on the rig's CharacterController. OnRightClick switches
 * look mode on and off, locking and hiding the cursor. Update does nothing unless looking is on;
 * then it turns the rig from mouse movement and, if the mode or the free-movement toggle allows
 * flight, moves along the lateral and up/down inputs. Speed ramps from zero toward targetSpeed,
 * which the speed-up input sets, and onDesktopMovementChanged reports each start and stop of
 * movement.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class MouseController : MonoBehaviour
{
    public static UnityAction<bool> onDesktopMovementChanged;

    public float lookSpeed = 10;
    public float lookSmoothing = 0.01f;
    public float moveSpeed = 4f;
    public float fastMoveSpeed = 11f;
    public float acceleration = 0.03f;

    public InputActionReference lateralMoveAction;
    public InputActionReference upDownMoveAction;
    public InputActionReference speedupAction;

    public Transform rig;

    public static bool IsLooking { get; private set; }

    private bool allowFlight = true;

    private bool isMoving;
    private bool wasMoving;

    private float currentSpeed;
    private float targetSpeed;

    private bool spedUp;

    private bool cursorVisible = true;

    Vector2 velocity = Vector2.zero;

    CharacterController characterController;

    private void OnEnable()
    {
        CentralHandler.onChangeMode += SetMode;
        Actions.onToggleFreeMovement += ToggleFreeMovement;
        speedupAction.action.performed += SetTargetSpeed;

        // Applies the current mode at once, because the subscription only reports later changes.
        SetMode(CentralHandler.Mode);
    }

    private void OnDisable()
    {
        CentralHandler.onChangeMode -= SetMode;
        Actions.onToggleFreeMovement -= ToggleFreeMovement;
        speedupAction.action.performed -= SetTargetSpeed;
    }

    void Start()
    {
        if (rig == null)
        {
            rig = GameObject.FindGameObjectWithTag("DesktopRig").transform;
        }
        characterController = rig.GetComponentInChildren(typeof(CharacterController)) as CharacterController;

        targetSpeed = moveSpeed;
    }

    void Update()
    {
        if (IsLooking)
        {
            Vector3 currentDir = rig.localEulerAngles;
            Vector3 targetDir = currentDir;
            // Horizontal mouse motion yaws the rig. Vertical motion is subtracted from pitch
            // because a positive x rotation tilts the view down, so moving the mouse up looks up.
            targetDir.y += lookSpeed * Mouse.current.delta.x.ReadValue();
            targetDir.x -= lookSpeed * Mouse.current.delta.y.ReadValue();
            // Only the lookSmoothing fraction of the step is applied each frame: with lookSpeed 10
            // and lookSmoothing 0.01, a 5-pixel delta turns the rig 0.5 degrees.
            rig.rotation = Quaternion.Euler(Vector3.Lerp(currentDir, targetDir, lookSmoothing));

            if (allowFlight)
            {
                if (lateralMoveAction.action.IsPressed() || upDownMoveAction.action.IsPressed())
                {
                    isMoving = true;

                    // The x and z components come from the lateral vector and the y component
                    // comes from the up/down axis.
                    Vector3 direction = new Vector3(lateralMoveAction.action.ReadValue<Vector2>().x, upDownMoveAction.action.ReadValue<float>(), lateralMoveAction.action.ReadValue<Vector2>().y);
                    Move(direction);
                }
                else
                {
                    // The stop event fires once, on release. Clearing wasMoving makes the next
                    // press restart its ramp from zero.
                    if (isMoving)
                    {
                        isMoving = false;
                        wasMoving = false;
                        onDesktopMovementChanged?.Invoke(false);
                    }
                }
            }
        }
    }

    public void OnRightClick()
    {
        IsLooking = !IsLooking;
        cursorVisible = !cursorVisible;
        Cursor.visible = cursorVisible;
        Cursor.lockState = IsLooking ? CursorLockMode.Locked : CursorLockMode.None;
    }

    private void SetTargetSpeed(InputAction.CallbackContext callbackContext)
    {
        // A reading of at least 0.5 counts as held, so an analog input also selects the fast
        // speed.
        targetSpeed = speedupAction.action.ReadValue<float>() >= 0.5f ? fastMoveSpeed : moveSpeed;
        spedUp = targetSpeed == fastMoveSpeed;
    }

    private void Move(Vector3 direction)
    {
        // The first frame of a movement only resets the speed and announces the start; motion
        // begins on the next frame.
        if (!wasMoving)
        {
            currentSpeed = 0;
            wasMoving = true;
            onDesktopMovementChanged?.Invoke(true);
            return;
        }

        // While sped up, the speed jumps straight to fastMoveSpeed. Otherwise it rises by
        // acceleration each frame: from 0 in steps of 0.03, it passes 4 after 134 frames and is
        // then snapped back to 4. A speed above the target, as after letting go of sprint at 11,
        // snaps down at once.
        if (spedUp)
        {
            currentSpeed = targetSpeed;
        }

        if (!spedUp && currentSpeed < targetSpeed)
        {
            currentSpeed += acceleration;
        }
        else
        {
            currentSpeed = targetSpeed;
        }

        // The input is rotated by the rig's orientation, pitch included, so flying follows the
        // look direction.
        direction = Quaternion.Euler(rig.localEulerAngles) * direction;
        Vector3 velocity = direction * currentSpeed * Time.deltaTime;
        characterController.Move(velocity);
    }

    private void SetMode(GameMode mode)
    {
        // Flight is allowed only in Exploration and TourCreation until the free-movement toggle
        // says otherwise.
        if (mode == GameMode.Exploration || mode == GameMode.TourCreation)
        {
            allowFlight = true;
        }
        else
        {
            allowFlight = false;
        }
    }

    private void ToggleFreeMovement(bool on)
    {
        allowFlight = on;
    }
}

/*
 * Moves the XR rig's CharacterController through the air from a 2D move input, steering toward
 * wherever forwardSource faces, at walk or run speed. OnEnable subscribes to the speed-up input,
 * to mode changes and to the free-movement toggle. A mode change allows movement only in
 * Exploration, while the toggle sets it directly, so the event that fires last decides. Each frame
 * that movement is allowed and the controller's object is active, PositionController fits the
 * capsule to the camera and StartMove moves it, raising flightChange when motion starts or stops.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FlightMovementProvider : MonoBehaviour
{
    public static event MoveChange flightChange;
    public InputActionReference moveAction;
    public InputActionReference speedupAction;
    public float walkSpeed = 3.0f;
    public float runSpeed = 6.0f;

    public GameObject forwardSource;

    float speed;

    CharacterController characterController;

    bool allowMovement = true;
    bool spedUp = false;

    bool was_moving;

    private void OnEnable()
    {
        speedupAction.action.performed += SetSpeed;
        CentralHandler.onChangeMode += CheckIfMovementAllowed;
        Actions.onToggleFreeMovement += ToggleFreeMovement;
        // The subscription only catches later mode changes, so the current mode is applied right
        // away.
        CheckIfMovementAllowed(CentralHandler.Mode);
    }

    private void OnDisable()
    {
        speedupAction.action.performed -= SetSpeed;
        CentralHandler.onChangeMode -= CheckIfMovementAllowed;
        Actions.onToggleFreeMovement -= ToggleFreeMovement;
    }

    void Awake()
    {
        spedUp = false;
        speed = walkSpeed;
        characterController = GameObject.FindGameObjectWithTag("XRRig").GetComponentInChildren(typeof(CharacterController)) as CharacterController;
        PositionController();
    }

    // Update is called once per frame
    void Update()
    {
        if (allowMovement && characterController.gameObject.activeSelf)
        {
            PositionController();
            StartMove(moveAction.action.ReadValue<Vector2>());
        }
    }

    private void CheckIfMovementAllowed(GameMode mode)
    {
        allowMovement = mode == GameMode.Exploration;
    }

    private void ToggleFreeMovement(bool on)
    {
        allowMovement = on;
    }

    private void SetSpeed(InputAction.CallbackContext context)
    {
        // Only a value of exactly 1 selects runSpeed; any other value, including the release of
        // the input, falls back to walkSpeed.
        spedUp = context.ReadValue<float>() == 1;
        speed = spedUp ? runSpeed : walkSpeed;
    }

    private void PositionController()
    {
        // The capsule height follows the camera's local height, kept within 1 to 2: a camera at y
        // 0.6 gives 1, and one at 2.5 gives 2.
        float camHeight = Mathf.Clamp(forwardSource.transform.localPosition.y, 1, 2);

        characterController.height = camHeight;
        var center = Vector3.zero;
        // The centre sits at half the height plus the skin width, so the capsule's bottom stays
        // just above the rig origin: a height of 1.6 with a skin width of 0.08 gives a centre y of
        // 0.88.
        center.y = characterController.height / 2;
        center.y += characterController.skinWidth;

        // The capsule follows the camera's horizontal offset inside the rig, so collisions happen
        // where the head actually is.
        center.x = forwardSource.transform.localPosition.x;
        center.z = forwardSource.transform.localPosition.z;

        characterController.center = center;
    }

    void StartMove(Vector2 position)
    {
        Vector3 direction = new Vector3(position.x, 0, position.y);

        bool moving = position.x != 0 || position.y != 0;

        // flightChange is raised only on a change between moving and still, not on every frame.
        if(was_moving && !moving)
        {
            flightChange(false);
        }else if(!was_moving & moving)
        {
            flightChange(true);
        }

        was_moving = moving;
        if (!moving) { 
            return;
        }

        // The input is rotated by the camera's full rotation, pitch included, so looking up or
        // down while moving climbs or descends.
        direction = Quaternion.Euler(new Vector3(forwardSource.transform.eulerAngles.x, forwardSource.transform.eulerAngles.y, forwardSource.transform.eulerAngles.z)) * direction;

        Vector3 movement = direction * speed;
        // speed is in units per second, and scaling by deltaTime keeps it the same at any frame
        // rate.
        characterController.Move(movement * Time.deltaTime);
    }
}

using System.Collections;
using UnityEngine.InputSystem;

namespace UnityEngine.XR.Interaction.Toolkit
{
    /// <summary>
    /// A Rigidbody-enabled object based off of <see cref="XRBaseInteractable"/> that utilizes tooltip managers to display tooltips.
    /// There is a time waited in between hover and display.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(Highlighter))]
    [AddComponentMenu("XR/TooltipSubject3D")]
    public class TooltipSubject3D : XRBaseInteractable
    {
        [Tooltip("Text to display in tooltip")]
        [SerializeField] private string tip;
        [Tooltip("Time between beginning hover and tooltip display")]
        [SerializeField] private float waitTime = .5f;
        [Tooltip("Optionally use the ToString method of a selected component as tip")]
        [SerializeField] private MonoBehaviour componentToStringTip;

        [Tooltip("For VR tooltips, choose whether the tooltip should appear in front of the head or above the controller")]
        [SerializeField] bool isVRControllerTooltip;

        protected override void Awake()
        {
            base.Awake();
            // Note: this code assumes this game object only affects the 3D tooltip layer of the scene.
            gameObject.layer = LayerMask.NameToLayer("3D Tooltip");

            // Set rigidbody to not fall if anything tries to move it.
            Rigidbody rb = GetComponent<Rigidbody>();
            rb.useGravity = false;
            // Freezing all axes keeps physics from moving the object; the Rigidbody is needed by
            // the RequireComponent above.
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            DesktopSelectionManager.OnHoverEnter += OnHoverEnter;
            DesktopSelectionManager.OnHoverExit += OnHoverExit;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            DesktopSelectionManager.OnHoverEnter -= OnHoverEnter;
            DesktopSelectionManager.OnHoverExit -= OnHoverExit;
        }

        /// <summary>
        /// Triggered by the tooltip being hovered by the VR controller.
        /// </summary>
        /// <param name="args">Information about the hover event.</param>
        protected override void OnHoverEntered(HoverEnterEventArgs args)
        {
            base.OnHoverEntered(args);
            Debug.Log("Hover Entered");
            // Stopping pending timers first means rapid re-hovers never leave two tooltips waiting
            // to appear.
            StopAllCoroutines();
            StartCoroutine(StartVRTimer());
        }

        /// <summary>
        /// Triggered by the tooltip being unhovered by the VR controller.
        /// </summary>
        /// <param name="args">Information about the hover event.</param>
        protected override void OnHoverExited(HoverExitEventArgs args)
        {
            base.OnHoverExited(args);
            Debug.Log("Hover Exited");
            // Cancels a tooltip that has not appeared yet, so leaving before waitTime shows
            // nothing.
            StopAllCoroutines();
            if (isVRControllerTooltip)
            {
                VRControllerTooltipManager.Instance.HideTooltip();
            }
            else
            {
                VRTooltipManager.Instance.HideTooltip();
            }
        }

        private void OnHoverEnter(GameObject go, GameObject interactor)
        {

            // The desktop events fire for every hovered object, so each subject checks that the
            // event is about itself.
            if (go == gameObject)  // If this object is the hovered object.
            {
                StopAllCoroutines();
                StartCoroutine(StartDesktopTimer());
            }
        }

        private void OnHoverExit(GameObject go, GameObject interactor)
        {
            if (go == gameObject)
            {
                StopAllCoroutines();
                TooltipManager.OnHoverEnd();
            }
        }

        /// <summary>
        /// Gets message from ToString of attached MonoBehaviour, or just displays the 2D string field tip (in that order).
        /// </summary>
        /// <returns>The 2D string tip or the MonoBehaviour string tip.</returns>
        private string GetMessage()
        {
            if (componentToStringTip != null)
            {
                // A set component wins over the tip text, so the tip field is ignored whenever a
                // component is assigned.
                return componentToStringTip.ToString();
            }
            else
            {
                return tip;
            }      
        }

        /// <summary>
        /// Waits and displays the 2D TooltipManager desktop tooltip at the position of the cursor.
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartDesktopTimer()
        {
            yield return new WaitForSeconds(waitTime);
            // The cursor position is read after the wait, so the tooltip appears where the mouse
            // is at that moment, not where the hover began.
            TooltipManager.OnHoverStart(GetMessage(), Mouse.current.position.ReadValue());
        }

        /// <summary>
        /// Waits and displays the 3D TooltipManager or VRControllerTooltipManager, not both. Position and Tip is dependent on the 
        /// boolean "isVRControllerTooltip".
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartVRTimer()
        {
            yield return new WaitForSeconds(waitTime);
            if (isVRControllerTooltip)
            {
                VRControllerTooltipManager.Instance.ShowTooltip(GetMessage(), false);
            }
            else
            {
                VRTooltipManager.Instance.ShowTooltip(GetMessage(), false);
            }
        }
    }
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Drives hover and selection for the desktop view by raycasting from the pointer; the selection
/// manager calls TryRaycast each Update and TrySelect each LateUpdate.
/// </summary>
public class DesktopBaseInteractor : MonoBehaviour
{
	public InputActionReference pointAction;
	public InputActionReference selectAction;
	public float raycastDistance = 10f;
	protected LayerMask hoverMask;
	/// <summary>
	/// Bit 9 only, so only objects on layer 9 can be selected through the default Select.
	/// </summary>
	protected LayerMask selectMask = 1 << 9;
	protected GameObject hoveredObject;
	protected GameObject previouslyHoveredObject;
	protected GameObject selectedObject;
	protected Camera desktopCamera;
	public bool uiElementsBlockRaycasts = true;
	/// <summary>
	/// Cleared by subclasses to pause raycasting; TryDeselect turns it back on.
	/// </summary>
	protected bool active = true;

	// Cache the annotation occluder layer to avoid repeated lookups
	private static int annotationOccluderLayer = -1;

	void OnEnable()
	{
		// Until the switcher broadcasts, hoverMask stays empty and nothing is hit.
		LayerMaskSwitcher.onLayerMaskChanged += SetMask;
	}

	void OnDisable()
	{
		LayerMaskSwitcher.onLayerMaskChanged -= SetMask;
	}

	protected virtual void Awake()
	{
		// Look up the annotation occluder layer
		annotationOccluderLayer = LayerMask.NameToLayer("AnnotationOccluder");

		desktopCamera = GameObject.FindGameObjectWithTag("DesktopCamera")?.GetComponent<Camera>();

		if (desktopCamera == null)
		{
			Debug.LogError("Desktop camera not found. Make sure it exists in the scene and is properly tagged as DesktopCamera.");
		}

		active = true;
	}

	/// <summary>
	/// Only one exit and one enter event are sent per change of hovered object, so listeners see
	/// balanced pairs.
	/// </summary>
	public virtual void TryRaycast()
	{
		if (active && !MouseController.IsLooking)
		{
			// The occluder layer is in the hover mask so it can stop the ray before objects behind
			// it.
			if (Physics.Raycast(GetRay(), out RaycastHit hit, raycastDistance, hoverMask))
			{
				// Check if this hit is on the annotation occluder layer
				if (hit.transform.gameObject.layer == annotationOccluderLayer)
				{
					// Treat annotation occluder as empty space - exit hover on previous object
					if (previouslyHoveredObject != null)
					{
						DesktopSelectionManager.HoverExit(previouslyHoveredObject, this.gameObject);
						previouslyHoveredObject = null;
					}
					return; // Don't raycast objects behind the occluder
				}

				// Check if UI is blocking first
				if (EventSystem.current.IsPointerOverGameObject() && uiElementsBlockRaycasts)
				{
					// UI is blocking, don't process hover
					if (previouslyHoveredObject != null)
					{
						DesktopSelectionManager.HoverExit(previouslyHoveredObject, this.gameObject);
						previouslyHoveredObject = null;
					}
					return;
				}

				// No UI blocking, process normal hover
				if (!EventSystem.current.IsPointerOverGameObject() || !uiElementsBlockRaycasts)
				{
					// Reached only when UI is not blocking, since the branch above returns in that
					// case.
					hoveredObject = hit.transform.gameObject;

					if (previouslyHoveredObject != hoveredObject)
					{
						if (previouslyHoveredObject != null)
						{
							DesktopSelectionManager.HoverExit(previouslyHoveredObject, this.gameObject);
						}

						DesktopSelectionManager.HoverEnter(hoveredObject, this.gameObject);
						previouslyHoveredObject = hoveredObject;
					}
				}
			}
			else
			{
				if (previouslyHoveredObject != null)
				{
					DesktopSelectionManager.HoverExit(previouslyHoveredObject, this.gameObject);
					previouslyHoveredObject = null;
				}
			}
		}
	}

	public virtual void TrySelect()
	{
		// Selection acts on the last hovered object, so TryRaycast must have run earlier in the
		// same frame.
		if (active && !MouseController.IsLooking && selectAction.action.triggered)
		{
			if (previouslyHoveredObject != null)
			{
				Select(previouslyHoveredObject);
			}
		}
	}

	protected virtual void Select(GameObject go)
	{
		// Hovered objects outside selectMask are ignored here, even though they raise hover
		// events.
		if (((1 << go.layer) & selectMask) != 0)
		{
			selectedObject = go;
			DesktopSelectionManager.SelectEnter(selectedObject, this.gameObject);
		}
	}

	public virtual void TryDeselect()
	{
		if (selectedObject != null)
		{
			DesktopSelectionManager.SelectExit(selectedObject, this.gameObject);
			selectedObject = null;
			active = true;
		}
	}

	/// <summary>
	/// Needs desktopCamera; if Awake logged that the camera is missing, this call fails.
	/// </summary>
	protected virtual Ray GetRay()
	{
		Vector2 point = pointAction.action.ReadValue<Vector2>();
		return desktopCamera.ScreenPointToRay(point);
	}

	/// <summary>
	/// Sets a new layer mask
	/// </summary>
	/// <param name="mask">the mask to set to</param>
	void SetMask(LayerMask mask)
	{
		hoverMask = mask;
	}
}

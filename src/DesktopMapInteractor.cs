using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raycasts into the map camera's view through a UI rect, and only while the pointer is over the
/// map in exhibition mode.
/// </summary>
public class DesktopMapInteractor : DesktopBaseInteractor, IPointerEnterHandler, IPointerExitHandler
{
	RectTransform rectTransform;
	bool allowInteraction;

	void OnEnable()
	{
		CentralHandler.onChangeMode += SetMode;

		// Applies the current mode at once, since a mode change made while disabled was never
		// received.
		SetMode(CentralHandler.Mode);
	}

	void OnDisable()
	{
		CentralHandler.onChangeMode -= SetMode;
	}

	// Start is called before the first frame update
	protected override void Awake()
	{
		base.Awake();

		rectTransform = GetComponent<RectTransform>();
		// Stays off until the pointer enters the rect.
		active = false;

		LayerMask maskLayer = LayerMask.GetMask(new string[] { "Map Object" });
		// Both masks use the map layer only, so the mask broadcast by LayerMaskSwitcher is
		// replaced here until it next fires.
		hoverMask = maskLayer;
		selectMask = maskLayer;
	}

	protected override Ray GetRay()
	{
		Vector2 localPoint = new Vector2();

		// Converts the screen point to local rect space. This way the raycast can be correctly mapped to the map rather than the screen
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			rectTransform,
			pointAction.action.ReadValue<Vector2>(),
			null,
			out localPoint
		);

		// Conversion of local rect space to 0-1 space
		Vector2 normalizedPoint = new Vector2(
				localPoint.x / rectTransform.rect.width,
				localPoint.y / rectTransform.rect.height
		);

		// Send a ray from the map camera to the correctly mapped position
		return MapManager.mapCamera.ViewportPointToRay(new Vector3(normalizedPoint.x, normalizedPoint.y, 0));
	}

	/// <summary>
	/// Selection is a one-shot event here: selectedObject is cleared at once, so TryDeselect never
	/// sends SelectExit for map objects.
	/// </summary>
	protected override void Select(GameObject go)
	{
		selectedObject = go;
		DesktopSelectionManager.SelectEnter(selectedObject, this.gameObject);
		selectedObject = null;
	}

	public void OnPointerEnter(PointerEventData data)
	{
		// Allow interaction if the mode allows it
		if (allowInteraction)
		{
			active = true;
		}
	}

	public void OnPointerExit(PointerEventData data)
	{
		// Leaving the map ends the hover of the marker under the pointer.
		if (previouslyHoveredObject != null)
		{
			DesktopSelectionManager.HoverExit(previouslyHoveredObject, this.gameObject);
			previouslyHoveredObject = null;
		}
		// Clears even if interaction is not allowed, so leaving the map always stops raycasts.
		active = false;
	}

	private void SetMode(GameMode mode)
	{
		allowInteraction = (mode == GameMode.Exhibition);
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Shows emissive highlighting and sets the cursor for this object on desktop and XR events.
/// </summary>
public class Highlighter : MonoBehaviour
{
	// Local
	private Component[] renderers;
	/// <summary>
	/// Emission colour used when lit; Color.black with the keyword off restores the unlit look.
	/// </summary>
	private Color litColor = new Color(0.1f, 0.1f, 0.1f);
	XRBaseInteractable xrBaseInteractable;
	/// <summary>
	/// Same single layer as the desktop default, so XR selection of other layers leaves highlights
	/// alone.
	/// </summary>
	private LayerMask selectMask = 1 << 9;
	bool selected = false;

	void OnEnable()
	{
		DesktopSelectionManager.OnHoverEnter += OnHoverEnter;
		DesktopSelectionManager.OnHoverExit += OnHoverExit;
		DesktopSelectionManager.OnSelectEnter += OnSelectEnter;
		DesktopSelectionManager.OnSelectExit += OnSelectExit;
		XRSelectionManager.onXRSelectEntered?.AddListener(OnXRSelectEntered);
		Actions.onAnnotationChanged += TurnOffHighlightOnAnnotationClosed;
	}

	void OnDisable()
	{
		DesktopSelectionManager.OnHoverEnter -= OnHoverEnter;
		DesktopSelectionManager.OnHoverExit -= OnHoverExit;
		DesktopSelectionManager.OnSelectEnter -= OnSelectEnter;
		DesktopSelectionManager.OnSelectExit -= OnSelectExit;
		XRSelectionManager.onXRSelectEntered?.RemoveListener(OnXRSelectEntered);
		Actions.onAnnotationChanged -= TurnOffHighlightOnAnnotationClosed;
	}

	/// <summary>
	/// Caches all renderers in this game object.
	/// </summary>
	void Awake()
	{
		xrBaseInteractable = GetComponent<XRBaseInteractable>();

		// If the object has an attached XRBaseInteractable, setup the hover enter and exit actions
		if (xrBaseInteractable)
		{
			xrBaseInteractable.hoverEntered.AddListener(OnHoverEntered);
			xrBaseInteractable.lastHoverExited.AddListener(OnLastHoverExited);
		}

		// Cache all the renderers in this game object in the array
		renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
	}

	void OnHoverEnter(GameObject go, GameObject interactor)
	{
		// While selected, the cursor is left alone so hover does not override the selected state.
		if (go == transform.gameObject && !selected)
		{
			if (go.TryGetComponent<TooltipSubject3D>(out TooltipSubject3D tooltipSubject3D))
			{
				CursorManager.SetCursor(CursorOption.Info);
			}
			else
			{
				CursorManager.SetCursor(CursorOption.Clickable);
			}
		}
	}

	void OnHoverExit(GameObject go, GameObject interactor)
	{
		if (go == transform.gameObject && !selected)
		{
			CursorManager.SetCursor(CursorOption.Normal);
		}
	}

	void OnSelectEnter(GameObject go, GameObject interactor)
	{
		if (go == transform.gameObject)
		{
			Highlight(true);
			selected = true;
			CursorManager.SetCursor(CursorOption.Normal);
		}
		else
		{
			// Selecting any other object clears this one, so only one object stays highlighted.
			Highlight(false);
			selected = false;
		}
	}

	void OnSelectExit(GameObject go, GameObject interactor)
	{
		if (go == transform.gameObject)
		{
			Highlight(false);
			selected = false;
		}
	}

	// Called when a XRBaseInteractable has attached XRBaseInteractor's starts its hover with this object.
	void OnHoverEntered(HoverEnterEventArgs args)
	{
		Highlight(true);
	}

	// Called when the last XRBaseInteractor finishes hovering over this object.
	void OnLastHoverExited(HoverExitEventArgs args)
	{
		// Keeps the highlight while either the desktop or XR selection still holds this object.
		if (!selected && !xrBaseInteractable.isSelected)
		{
			Highlight(false);
		}
	}

	void OnXRSelectEntered(SelectEnterEventArgs args)
	{
		if (args.interactor.selectTarget == xrBaseInteractable)
		{
			if (((1 << gameObject.layer) & selectMask) != 0)
			{
				Highlight(true);
				selected = true;
			}
		}
		else
		{
			// Another object is selected; this highlight is cleared only when that target is on a
			// selectable layer.
			if (((1 << args.interactor.selectTarget.gameObject.layer) & selectMask) != 0)
			{
				Highlight(false);
				selected = false;
			}
		}
	}

	/// <summary>
	/// Turns on or off the highlighting of an object
	/// </summary>
	/// <param name="on">whether or not to turn highlighting on or off. When off, it returns to original color.</param>
	public void Highlight(bool on)
	{
		foreach (Renderer r in renderers)
		{
			// Sets off color for highlighting and if the color should be on or off
			Color color = on ? litColor : Color.black;

			// Set all of the materials in the object to have the highlight
			foreach (Material m in r.materials)
			{
				m.SetColor("_EmissionColor", color);

				if (on)
				{
					m.EnableKeyword("_EMISSION");
				}
				else
				{
					m.DisableKeyword("_EMISSION");
				}
			}
		}

	}

	private void TurnOffHighlightOnAnnotationClosed(bool on, Annotation a)
	{
		if (!on)
		{
			Highlight(false);
			selected = false;
		}
	}
}

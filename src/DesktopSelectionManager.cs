/*
 * Acts as the hub for desktop pointing. Each frame it drives every desktop interactor's hover
 * raycast, then its selection check. The interactors report hover and select changes back through
 * the static methods, which rebroadcast them as static events to listeners such as highlighters.
 * When an annotation closes, it tells all interactors to drop their selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class DesktopSelectionManager : MonoBehaviour
{
	List<DesktopBaseInteractor> desktopInteractors;
	public InputActionReference deselectAllAction;

	public delegate void SelectEnterAction(GameObject go, GameObject interactor);
	public static event SelectEnterAction OnSelectEnter;

	public delegate void SelectExitAction(GameObject go, GameObject interactor);
	public static event SelectExitAction OnSelectExit;

	public delegate void HoverEnterAction(GameObject go, GameObject interactor);
	public static event HoverEnterAction OnHoverEnter;

	public delegate void HoverExitAction(GameObject go, GameObject interactor);
	public static event HoverExitAction OnHoverExit;

	void OnEnable()
	{
		Actions.onAnnotationChanged += DeselectAll;
	}

	void OnDisable()
	{
		Actions.onAnnotationChanged -= DeselectAll;
	}

	private void Awake()
	{
		desktopInteractors = new List<DesktopBaseInteractor>();

		// The list is filled once here, so interactors created or activated later are never
		// ticked; FindObjectsOfType skips inactive objects by default.
		foreach (DesktopBaseInteractor d in FindObjectsOfType<DesktopBaseInteractor>())
		{
			desktopInteractors.Add(d);
		}
	}

	public static void HoverEnter(GameObject go, GameObject interactor)
	{
		// Broadcast the event to let other scripts know that an object is now hovered
		OnHoverEnter?.Invoke(go, interactor);
	}

	public static void HoverExit(GameObject go, GameObject interactor)
	{
		// Broadcast the event to let other scripts know that an object is no longer hovered
		OnHoverExit?.Invoke(go, interactor);
	}

	public static void SelectEnter(GameObject go, GameObject interactor)
	{
		OnSelectEnter?.Invoke(go, interactor);
	}

	public static void SelectExit(GameObject go, GameObject interactor)
	{
		OnSelectExit?.Invoke(go, interactor);
	}

	// Update is called once per frame
	void Update()
	{
		foreach (DesktopBaseInteractor d in desktopInteractors)
		{
			d.TryRaycast();
		}
	}

	/// <summary>
	/// Selection runs after every Update, so TrySelect acts on the object each interactor hovered
	/// during this frame's raycast.
	/// </summary>
	void LateUpdate()
	{
		foreach (DesktopBaseInteractor d in desktopInteractors)
		{
			d.TrySelect();
		}
	}

	public void DeselectAll(bool on, Annotation a)
	{
		// Only a closing annotation (on false) clears selections; opening one leaves them in
		// place.
		if (!on)
		{
			foreach (DesktopBaseInteractor d in desktopInteractors)
			{
				d.TryDeselect();
			}
		}
	}
}

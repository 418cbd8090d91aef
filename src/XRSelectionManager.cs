/*
 * Relays select events from the right-hand ray interactor to a static UnityEvent, so highlighters
 * can react to XR selection without holding a reference to this component or the controller.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit;

public class XRSelectionManager : MonoBehaviour
{
	XRRayInteractor rightHandRayInteractor;

	public static UnityEvent<SelectEnterEventArgs> onXRSelectEntered = new UnityEvent<SelectEnterEventArgs>();

	// Start is called before the first frame update
	void Awake()
	{
		// GameObject.Find skips inactive objects, so an inactive controller here means only a log
		// is written and the relay never fires.
		rightHandRayInteractor = GameObject.Find("RightHand Controller")?.GetComponent<XRRayInteractor>();

		if (rightHandRayInteractor)
		{
			rightHandRayInteractor.selectEntered.AddListener(OnXRSelectEntered);
		}
		else
		{
			Debug.Log("The right hand ray interactor was not found. Make sure there is an active object in the scene called \"RightHand Controller\"");
		}
	}

	void OnXRSelectEntered(SelectEnterEventArgs args)
	{
		onXRSelectEntered?.Invoke(args);
	}
}

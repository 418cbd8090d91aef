using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Applies the broadcast mask to a ray interactor, splitting what blocks the ray from what can be
/// interacted with.
/// </summary>
public class XRLayerMaskHandler : MonoBehaviour
{
	XRRayInteractor rayInteractor;

	// Annotation occluder layer (cached for performance improvements)
	private static int annotationOccluderLayer = -1;

	void Awake()
	{
		rayInteractor = gameObject.GetComponent<XRRayInteractor>();

		// Look up the annotation occluder layer
		annotationOccluderLayer = LayerMask.NameToLayer("AnnotationOccluder");
	}

	void OnEnable()
	{
		LayerMaskSwitcher.onLayerMaskChanged += SetMask;
	}

	void OnDisable()
	{
		LayerMaskSwitcher.onLayerMaskChanged -= SetMask;
	}

	/// <summary>
	/// Sets the raycast mask and the interactable mask of the ray interactor. Can be attached to any ray interactor. Also includes the AnnotationOccluder layer in raycastMask.
	/// </summary>
	/// <param name="mask">the layer mask to use for raycasting and select interactions</param>
	void SetMask(LayerMask mask)
	{
		// Add annotation occluder to the raycast mask
		int annotationOccluderMask = (annotationOccluderLayer >= 0) ? (1 << annotationOccluderLayer) : 0;

		// Combine the provided mask with AnnotationOccluder
		rayInteractor.raycastMask = mask | annotationOccluderMask;

		// Set the mask for interactions, without AnnotationOccluder
		rayInteractor.interactionLayerMask = mask & ~annotationOccluderMask;
	}
}

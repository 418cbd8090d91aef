using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;

/// <summary>
/// Decides which layers can be picked in each mode and broadcasts the resulting mask.
/// </summary>
public class LayerMaskSwitcher : MonoBehaviour
{
	// Delegate and event
	public delegate void LayerMaskAction(LayerMask mask);
	public static LayerMaskAction onLayerMaskChanged;

	// Local
	LayerMask currentMask;

	// AnnotationOccluder layer index (cached for performance)
	private static int annotationOccluderLayer = -1;

	void Awake()
	{
		// Look up the annotation occluder layer
		annotationOccluderLayer = LayerMask.NameToLayer("AnnotationOccluder");
	}

	void OnEnable()
	{
		CentralHandler.onChangeMode += SetLayerMaskBasedOnMode;
		Actions.onToggleAnnotationInteraction += ToggleAllowAnnotationInteraction;
		VRToggler.onVRToggled += RebroadcastForRig;

		// Rebroadcasts on enable so listeners get the mask for the current mode.
		SetLayerMaskBasedOnMode(CentralHandler.Mode);
	}

	void OnDisable()
	{
		CentralHandler.onChangeMode -= SetLayerMaskBasedOnMode;
		Actions.onToggleAnnotationInteraction -= ToggleAllowAnnotationInteraction;
		VRToggler.onVRToggled -= RebroadcastForRig;
	}

	/// <summary>
	/// Sets layer mask based on the mode provided (should be current game mode)
	/// </summary>
	/// <param name="mode">the game mode to base the mask off of</param>
	private void SetLayerMaskBasedOnMode(GameMode mode)
	{
		// Base layers
		int annotationOccluderMask = (annotationOccluderLayer >= 0) ? (1 << annotationOccluderLayer) : 0;

		// Set mask based on mode
		switch (mode)
		{
			// Exhibition mode includes the selectable layers and AnnotationOccluder
			case GameMode.Exhibition:
			// Layers 5, 9, 10 and 12 plus the occluder; with the occluder on layer 11 the mask is
			// 0x1E20.
			currentMask = (1 << 5) |
						  (1 << 9) |
						  (1 << 10) |
						  (1 << 12) |
						  annotationOccluderMask;
			break;
			// Exploration mode uses the same layers as exhibition mode
			case GameMode.Exploration:
			currentMask = (1 << 5) |
						  (1 << 9) |
						  (1 << 10) |
						  (1 << 12) |
						  annotationOccluderMask;
			break;
			// Tour mode leaves out the selectable layers and AnnotationOccluder
			case GameMode.Tour:
			// Leaves out layer 9, so nothing is selectable in this mode.
			currentMask = (1 << 5) |
						  (1 << 10);
			break;
		}

		// Broadcast that the mask has been changed
		onLayerMaskChanged?.Invoke(currentMask);
	}

	/// <summary>
	/// The interactors of the rig that comes on were not listening when the mask last changed.
	/// </summary>
	private void RebroadcastForRig(bool on)
	{
		onLayerMaskChanged?.Invoke(currentMask);
	}

	// Should only be used in exploration mode
	private void ToggleAllowAnnotationInteraction(bool on)
	{
		// Set mask based on mode
		if (on)
		{
			// The mode here only picks a mask and does not change CentralHandler.Mode.
			SetLayerMaskBasedOnMode(GameMode.Exploration);
		}
		else
		{
			SetLayerMaskBasedOnMode(GameMode.Tour);
		}

		// Broadcast that the mask has been changed
		onLayerMaskChanged?.Invoke(currentMask);
	}
}

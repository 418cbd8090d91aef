/*
 * Makes a 2D map marker respond to hover and select from two sources: static
 * DesktopSelectionManager events for desktop input, and the XR Interaction Toolkit's own hover and
 * select callbacks for a controller ray. Hover puts the tour stop's title on the map status line
 * and reveals a matching marker in the world. Select sends the user to that tour stop through
 * TourManager and hides the world marker.
 */
using UnityEngine;

namespace UnityEngine.XR.Interaction.Toolkit
{
	[SelectionBase]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Rigidbody))]
	public class MapMarkerInteractable : XRBaseInteractable
	{
		public GameObject worldSpaceTourStopMarker;
		public XRBaseInteractor mapRayInteractor;

		/// <summary>
		/// Hidden in the Inspector, so it is set from code, and DisplayInfo and both select paths
		/// read it.
		/// </summary>
		[HideInInspector]
		public TourStop tourStop;

		protected override void OnEnable()
		{
			base.OnEnable();
			// These static events are shared by every marker, so each handler checks that the
			// event's GameObject is this one.
			DesktopSelectionManager.OnHoverEnter += OnHoverEnter;
			DesktopSelectionManager.OnHoverExit += OnHoverExit;
			DesktopSelectionManager.OnSelectEnter += OnSelectEnter;
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			DesktopSelectionManager.OnHoverEnter -= OnHoverEnter;
			DesktopSelectionManager.OnHoverExit -= OnHoverExit;
			DesktopSelectionManager.OnSelectEnter -= OnSelectEnter;
		}

		protected override void Awake()
		{
			base.Awake();
			worldSpaceTourStopMarker.SetActive(false);

			if (mapRayInteractor == null)
				mapRayInteractor = GameObject.FindGameObjectWithTag("MapRayInteractorObject").GetComponent<XRBaseInteractor>();
		}


		// EVENTS =====================================================================
		// 2D MAP ========================
		private void OnHoverEnter(GameObject go, GameObject interactor)
		{
			if (go == gameObject)
			{
				DisplayInfo(true);
				worldSpaceTourStopMarker.SetActive(true);
			}
		}

		private void OnHoverExit(GameObject go, GameObject interactor)
		{
			if (go == gameObject)
			{
				DisplayInfo(false);
				worldSpaceTourStopMarker.SetActive(false);
			}
		}
		// SELECT
		private void OnSelectEnter(GameObject go, GameObject interactor)
		{
			if (go == gameObject)
			{
				TourManager.GoToTourStop(tourStop);
				worldSpaceTourStopMarker.SetActive(false);
			}
		}

		// XR CONTROLLER ===============================
		// VR HOVER (when using camera based map)
		protected override void OnHoverEntered(HoverEnterEventArgs args)
		{
			base.OnHoverEntered(args);
			DisplayInfo(true);
			worldSpaceTourStopMarker.SetActive(true);
		}

		protected override void OnHoverExited(HoverExitEventArgs args)
		{
			base.OnHoverExited(args);
			DisplayInfo(false);
			worldSpaceTourStopMarker.SetActive(false);
		}

		// VR SELECT (TELEPORT)
		protected override void OnSelectEntered(SelectEnterEventArgs args)
		{
			base.OnSelectEntered(args);
			TourManager.GoToTourStop(tourStop);
			worldSpaceTourStopMarker.SetActive(false);
		}



		void DisplayInfo(bool on)
		{
			if (on)
			{
				MapManager.SetStatusLine(true, tourStop.title);
				
			} else
			{
				MapManager.SetStatusLine(false, "");
			}
		}

		public void SetMaterial(Material m)
		{
			// Applies the material to every MeshRenderer under this marker's parent, inactive ones
			// included, and assigns the shared material rather than a per-renderer instance.
			MeshRenderer[] renderers = transform.parent.GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer mr in renderers) mr.sharedMaterial = m;
		}
	} // CLASS
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.XR.Interaction.Toolkit
{
    /// <summary>
    /// An interactable based off of <see cref="XRBaseInteractable"/> that lets users
    /// move around the map but only when hovering over the map. <br />
    /// Comes with the ability to zoom and move the map.
    /// </summary>
    [SelectionBase]
    [DisallowMultipleComponent]
    [AddComponentMenu("XR/XR Map Interactable")]
    public class XRMapInteractable : XRBaseInteractable
    {
        /// <summary>
        /// Only read in BeginDrag; when true, the dragging ray's masks are narrowed for the whole
        /// drag and put back in EndDrag.
        /// </summary>
        private bool overrideRayMasksDuringDrag = true;
        private XRRayInteractor mapRayInteractor;

        private XRBaseInteractor interactor;
        // Optional: the ray that owns the drag, allowing us to override its raycast mask
        private XRRayInteractor draggingRayInteractor;
        /// <summary>
        /// Hold the dragging ray's masks from before the override; EndDrag writes them back, so
        /// they must be saved before the override is applied.
        /// </summary>
        private LayerMask prevRaycastMask;
        private LayerMask prevInteractionLayerMask;
        /// <summary>
        /// Guards against saving the masks twice: a second BeginDrag without an EndDrag would
        /// otherwise record the XR Map mask as the "previous" one and lose the real masks.
        /// </summary>
        private bool rayMasksOverridden;

        private LayerMask xrMapOnlyMask;

        private Vector2 textureCoord;
        private Vector3 planeStartPosition;
        private Vector3 planeCurrentPosition;
        private Vector3 planePrevPosition;
        private Vector3 worldStartPosition;
        private Vector3 worldCurrentPosition;

        private int xrMapLayer = -1;

        /// <summary>Multiplier to convert distance moved on the plane of the map to distance moved in the world (when moving the map). Default = 1</summary>
        private float uiToWorldScaleFactor = 1f;
        /// <summary>Multiplier to apply to scroll input value. Does a (more-or-less linear) interpolation between zoomed-out level (1) and zoomed-in level (MaxZoom). Default = 0.04.</summary>
        public float zoomScaleFactor = 0.04f;

        /// <summary>
        /// Starts true, but SetMode runs in OnEnable and clears it in Exhibition mode; in
        /// Exhibition mode Update then sets it each frame from the hover list.
        /// </summary>
        private bool canDrag = true;

        /// <summary>
        /// Set by BeginDrag so the first dragged frame measures the plane-to-world scale before any
        /// move is applied.
        /// </summary>
        private bool isFirstDelta;

        public InputActionReference uiPressAction;
        public InputActionReference scrollAction;
        private bool isDragging;
        private bool isZooming;
        private bool toggleFreeMovementWhenZooming;

        /// <summary>
        /// The items which this object is hovering over at any moment.
        /// </summary>
        private List<XRBaseInteractable> hoverTargetList = new List<XRBaseInteractable>();

        protected override void OnEnable()
        {
            base.OnEnable();
            uiPressAction.action.performed += BeginDrag;
            uiPressAction.action.canceled += EndDrag;
            scrollAction.action.started += BeginZoom;
            scrollAction.action.canceled += EndZoom;

            CentralHandler.onChangeMode += SetMode;
            SetMode(CentralHandler.Mode);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            uiPressAction.action.performed -= BeginDrag;
            uiPressAction.action.canceled -= EndDrag;
            scrollAction.action.started -= BeginZoom;
            scrollAction.action.canceled -= EndZoom;

            // Removal occurs in case object is disabled.
            CentralHandler.onChangeMode -= SetMode;
            // The release would no longer be heard, so a drag under way ends here.
            EndDrag(default);
        }


        protected override void Awake()
        {
            base.Awake();
            GameObject mapRayInteractorObject = GameObject.FindGameObjectWithTag("MapRayInteractorObject");
            mapRayInteractor = mapRayInteractorObject != null ? mapRayInteractorObject.GetComponent<XRRayInteractor>() : null;

            if (mapRayInteractor == null)
            {
                Debug.Log("No map ray interactor object found! Check that the object exists in the scene, is tagged as MapRayInteractorObject, and has an XRRayInteractor component.");
                return;
            }

            // Aims the map ray straight down (90 degrees about X) so that, once placed over the
            // map in Update, it points onto what the user is pointing at.
            mapRayInteractor.gameObject.transform.eulerAngles = new Vector3(90, 0, 0);

            xrMapLayer = LayerMask.NameToLayer("XR Map");
            // NameToLayer returns -1 when no "XR Map" layer exists, which would make the shift
            // below meaningless.
            if (xrMapLayer < 0) xrMapLayer = 10; // fallback to default index of 10
            // A mask with only the map layer's bit set, e.g. layer 10 gives 1 << 10 = 1024.
            xrMapOnlyMask = 1 << xrMapLayer;
        }

        private void Update()
        {
            if (isHovered)
            {
                // Only the first hovering interactor is used; with two at once the second is
                // ignored. The field keeps the last value after hover ends, so a drag continues
                // with it.
                interactor = hoveringInteractors[0]; // Presumes only one interactor at a time.
                // Raycast
                // norm solution: https://forum.unity.com/threads/translate-poi-2d-position-from-worldmap-to-minimap-texture.1396786/
                XRRayInteractor interactorRay = interactor.GetComponent<XRRayInteractor>();
                if (interactorRay != null)
                {
                    if (interactorRay.TryGetCurrent3DRaycastHit(out RaycastHit currentHit))
                    {
                        // On a miss the previous texture coordinate is kept, so the pointer
                        // position stays at the last point that hit the map.
                        textureCoord = currentHit.textureCoord;
                    }
                    if (CentralHandler.Mode == GameMode.Exhibition && mapRayInteractor != null)
                    {
                        // Shows where on map the user is pointing
                        mapRayInteractor.gameObject.transform.position = MapManager.mapCamera.ViewportToWorldPoint(new Vector3(textureCoord.x, textureCoord.y, 0));
                        mapRayInteractor.GetHoverTargets(hoverTargetList);
                        // Any hover target under the map ray, such as a marker, blocks the next
                        // drag from starting; a drag already under way is not stopped.
                        canDrag = hoverTargetList.Count <= 0; // Safety to prevent the map from dragging if the user is hovering over anything and is in Exhibition mode.
                    }
                }

                // Zoom is applied every frame while the scroll action is held, and only while the
                // map is hovered.
                if (isZooming)
                {
                    // Only the vertical scroll axis is used. With the default factor, a y of 120
                    // gives a zoom step of 4.8 per frame.
                    MapManager.Zoom(scrollAction.action.ReadValue<Vector2>().y * zoomScaleFactor);
                }
            }

            if (isDragging)
            {
                Transform interactorTransform = interactor.transform;
                Plane plane = new Plane(transform.forward, transform.position);
                // If the ray is parallel to the map or points away, Raycast returns false and the
                // frame moves nothing.
                if (!plane.Raycast(new Ray(interactorTransform.position, interactorTransform.forward), out float nearestPlaneDistance))
                {
                    return;
                }
                
                planeCurrentPosition = new Ray(interactorTransform.position, interactorTransform.forward).GetPoint(nearestPlaneDistance);
                // Kept in the map's local space, so the delta stays the same however the map
                // object is placed in the scene.
                planeCurrentPosition = transform.InverseTransformPoint(planeCurrentPosition);

                if (isFirstDelta)
                {
                    worldCurrentPosition = MapManager.mapCamera.ViewportToWorldPoint(new Vector3(textureCoord.x, textureCoord.y, 0));
                    float uiDeltaDistance = Vector3.Distance(planeStartPosition, planeCurrentPosition);
                    float worldDeltaDistance = Vector3.Distance(worldStartPosition, worldCurrentPosition);
                    // World distance per unit of plane distance, measured once per drag, on the
                    // first frame the pointer has moved across the map. For example, a plane move
                    // of 0.2 with a world move of 50 gives a factor of 250.
                    if (uiDeltaDistance > 0 && worldDeltaDistance > 0)
                    {
                        uiToWorldScaleFactor = worldDeltaDistance / uiDeltaDistance;
                        isFirstDelta = false;
                    }
                }

                // Uses the change since the last frame, not since the start, so each frame moves
                // the map only by that frame's step.
                Vector3 planeDelta = planeCurrentPosition - planePrevPosition;
                MapManager.Move(GetOrientedAndScaledCameraDelta(planeDelta));

                // Updated after the move so the next frame's delta starts from this point.
                planePrevPosition = planeCurrentPosition;
            }
        }

        /// <summary>
        /// Initializes dragging interaction for the interactor only when the mouse is clicked over the UI element
        /// </summary>
        /// <param name="context"></param>
        private void BeginDrag(InputAction.CallbackContext context)
        {
            if (isHovered && canDrag)
            {
                // Set before any move so the MapManager knows the user is moving the map by hand.
                MapManager.SetManualOverride(true);
                isDragging = true;
                isFirstDelta = true;

                // Optionally override the current interactor's raycast mask so the ray only hits the XR Map
                if (overrideRayMasksDuringDrag)
                {
                    // Try to grab the XRRayInteractor from the interactor object
                    draggingRayInteractor = interactor != null ? interactor.GetComponent<XRRayInteractor>() : null;
                    if (draggingRayInteractor != null && !rayMasksOverridden)
                    {
                        prevRaycastMask = draggingRayInteractor.raycastMask;
                        prevInteractionLayerMask = draggingRayInteractor.interactionLayerMask;
                        draggingRayInteractor.raycastMask = xrMapOnlyMask;
                        draggingRayInteractor.interactionLayerMask = xrMapOnlyMask;
                        rayMasksOverridden = true;
                    }
                }

                // If the ray has no current hit, planeStartPosition keeps its value from the last
                // drag.
                if (interactor.GetComponent<XRRayInteractor>() && interactor.GetComponent<XRRayInteractor>().TryGetCurrent3DRaycastHit(out RaycastHit hit))
                {
                    planeStartPosition = hit.point;
                    planeStartPosition = transform.InverseTransformPoint(planeStartPosition);
                }

                planeCurrentPosition = planeStartPosition;
                planePrevPosition = planeStartPosition;
                // Pairs with planeStartPosition; the two are used on the first delta to calibrate
                // uiToWorldScaleFactor.
                worldStartPosition = MapManager.mapCamera.ViewportToWorldPoint(new Vector3(textureCoord.x, textureCoord.y, 0));
            }
        }

        /// <summary>
        /// Ends the dragging interaction when the mouse is released
        /// </summary>
        /// <param name="context"></param>
        private void EndDrag(InputAction.CallbackContext context)
        {
            if (isDragging)
            {
                isDragging = false;
            }
            // Restore ray mask if it was overridden during drag
            if (rayMasksOverridden)
            {
                if (draggingRayInteractor != null)
                {
                    draggingRayInteractor.raycastMask = prevRaycastMask;
                    draggingRayInteractor.interactionLayerMask = prevInteractionLayerMask;
                }
            }
            rayMasksOverridden = false;
            // Cleared so the next drag looks up the ray again instead of reusing this one.
            draggingRayInteractor = null;
        }

        /// <summary>
        /// Initializes zooming interaction for all interactors that are hovering over this object when the mouse movement scroll
        /// </summary>
        /// <param name="context"></param>
        private void BeginZoom(InputAction.CallbackContext context)
        {
            if (isHovered)
            {
                // In Exploration mode, free movement is turned off while zooming so scroll input
                // does not also move the user.
                if(toggleFreeMovementWhenZooming) Actions.onToggleFreeMovement?.Invoke(false);
                isZooming = true;
            }
        }

        /// <summary>
        /// Ends zooming interaction for all interactors that are hovering over this object when the mouse movement scroll
        /// </summary>
        /// <param name="context"></param>
        private void EndZoom(InputAction.CallbackContext context)
        {
            if (isZooming)
            {
                if (toggleFreeMovementWhenZooming) Actions.onToggleFreeMovement?.Invoke(true);
                isZooming = false;
            }
        }

        /// <summary>
        /// Converts a delta value from the XR Map's coordinate system to that of the MapCamera
        /// </summary>
        /// <param name="planeDelta"></param>
        /// <returns></returns>
        private Vector3 GetOrientedAndScaledCameraDelta(Vector3 planeDelta)
        {
            // Map plane X/Y become camera Z/X: plane y becomes camera x and plane x becomes camera
            // -z. For example, (1, 2, 0) with factor 10 gives (20, 0, -10).
            return new Vector3(planeDelta.y, 0, -planeDelta.x) * uiToWorldScaleFactor;
        }

        private void SetMode(GameMode mode)
        {
            // Exhibition mode turns dragging off here; after that, Update turns it back on only
            // when nothing is hovered.
            canDrag = mode != GameMode.Exhibition;
            toggleFreeMovementWhenZooming = mode == GameMode.Exploration;
        }
    }
}

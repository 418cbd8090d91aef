// Stand-in for the XR packages (UnityEngine.XR.Interaction.Toolkit, its .UI, UnityEngine.XR.Management,
// Unity.XR.CoreUtils): interactors and interactables with hover and select events, rays that hover
// what they hit each frame, teleportation that moves the rig it sits on, and a loader for a
// connected headset that initialises, starts and stops. No device is read: the host poses the
// tracked objects.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    #region Events
    public class HoverEnterEventArgs
    {
        public XRBaseInteractor interactor { get; internal set; }
        public XRBaseInteractable interactableObject { get; internal set; }
    }

    public class HoverExitEventArgs
    {
        public XRBaseInteractor interactor { get; internal set; }
        public XRBaseInteractable interactableObject { get; internal set; }
    }

    public class SelectEnterEventArgs
    {
        public XRBaseInteractor interactor { get; internal set; }
        public XRBaseInteractable interactableObject { get; internal set; }
    }

    public class SelectExitEventArgs
    {
        public XRBaseInteractor interactor { get; internal set; }
        public XRBaseInteractable interactableObject { get; internal set; }
    }

    public sealed class HoverEnterEvent : UnityEvent<HoverEnterEventArgs>
    {
    }

    public sealed class HoverExitEvent : UnityEvent<HoverExitEventArgs>
    {
    }

    public sealed class SelectEnterEvent : UnityEvent<SelectEnterEventArgs>
    {
    }

    public sealed class SelectExitEvent : UnityEvent<SelectExitEventArgs>
    {
    }
    #endregion

    public class XRBaseInteractable : MonoBehaviour
    {
        public HoverEnterEvent hoverEntered = new HoverEnterEvent();
        public HoverExitEvent hoverExited = new HoverExitEvent();
        public HoverExitEvent lastHoverExited = new HoverExitEvent();
        public SelectEnterEvent selectEntered = new SelectEnterEvent();
        public SelectExitEvent selectExited = new SelectExitEvent();

        public List<XRBaseInteractor> hoveringInteractors { get; } = new List<XRBaseInteractor>();
        public bool isHovered => hoveringInteractors.Count > 0;
        public bool isSelected => selectingInteractor != null;
        internal XRBaseInteractor selectingInteractor;

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        /// <summary>
        /// Ends the hovers and the selection on this object.
        /// </summary>
        protected virtual void OnDisable()
        {
            foreach (XRBaseInteractor interactor in hoveringInteractors.ToArray())
            {
                XRInteractionManager.HoverExit(interactor, this);
            }
            if (selectingInteractor != null)
            {
                XRInteractionManager.SelectExit(selectingInteractor, this);
            }
        }

        protected internal virtual void OnHoverEntered(HoverEnterEventArgs args)
        {
            hoverEntered.Invoke(args);
        }

        protected internal virtual void OnHoverExited(HoverExitEventArgs args)
        {
            hoverExited.Invoke(args);
            if (!isHovered)
            {
                lastHoverExited.Invoke(args);
            }
        }

        protected internal virtual void OnSelectEntered(SelectEnterEventArgs args)
        {
            selectEntered.Invoke(args);
        }

        protected internal virtual void OnSelectExited(SelectExitEventArgs args)
        {
            selectExited.Invoke(args);
        }
    }

    public class XRBaseInteractor : MonoBehaviour
    {
        internal static readonly List<XRBaseInteractor> enabledInteractors = new List<XRBaseInteractor>();
        internal readonly List<XRBaseInteractable> hoverTargets = new List<XRBaseInteractable>();

        public HoverEnterEvent hoverEntered = new HoverEnterEvent();
        public HoverExitEvent hoverExited = new HoverExitEvent();
        public SelectEnterEvent selectEntered = new SelectEnterEvent();
        public SelectExitEvent selectExited = new SelectExitEvent();

        public LayerMask interactionLayerMask = -1;

        public XRBaseInteractable selectTarget { get; internal set; }

        public void GetHoverTargets(List<XRBaseInteractable> targets)
        {
            targets.Clear();
            targets.AddRange(hoverTargets);
        }

        void OnEnable()
        {
            enabledInteractors.Add(this);
        }

        void OnDisable()
        {
            enabledInteractors.Remove(this);
            foreach (XRBaseInteractable target in hoverTargets.ToArray())
            {
                XRInteractionManager.HoverExit(this, target);
            }
            if (selectTarget != null)
            {
                XRInteractionManager.SelectExit(this, selectTarget);
            }
        }
    }

    /// <summary>
    /// Casts along its forward each frame and hovers the interactable it hits, if that sits on a
    /// layer of the interaction mask.
    /// </summary>
    public class XRRayInteractor : XRBaseInteractor
    {
        public LayerMask raycastMask = -1;
        public float maxRaycastDistance = 30f;

        public bool TryGetCurrent3DRaycastHit(out RaycastHit raycastHit) =>
            Physics.Raycast(new Ray(transform.position, transform.forward), out raycastHit, maxRaycastDistance, raycastMask);

        internal XRBaseInteractable ValidTarget()
        {
            if (!TryGetCurrent3DRaycastHit(out RaycastHit hit))
            {
                return null;
            }
            XRBaseInteractable target = hit.collider.GetComponentInParent<XRBaseInteractable>();
            return target != null && target.isActiveAndEnabled && (interactionLayerMask & (1 << target.gameObject.layer)) != 0 ? target : null;
        }
    }

    [RequireComponent(typeof(LineRenderer))]
    public class XRInteractorLineVisual : MonoBehaviour
    {
        /// <summary>
        /// This stub draws nothing and keeps only the gradient field. The toolkit's component
        /// renders the ray through its LineRenderer.
        /// </summary>
        public Gradient validColorGradient = new Gradient();
    }

    /// <summary>
    /// Updates the rays' hovers before the scripts' Update, and carries hover and select between
    /// interactors and interactables.
    /// </summary>
    [DefaultExecutionOrder(-105)]
    public class XRInteractionManager : MonoBehaviour
    {
        /// <summary>
        /// In this stub the manager only moves ray hovers. It never starts or ends a selection from
        /// controller input, as the toolkit does, so a selection here comes only from a call to
        /// SelectEnter.
        /// </summary>
        void Update()
        {
            foreach (XRBaseInteractor interactor in enabledRays())
            {
                XRBaseInteractable target = ((XRRayInteractor)interactor).ValidTarget();
                foreach (XRBaseInteractable old in interactor.hoverTargets.ToArray())
                {
                    if (old != target)
                    {
                        HoverExit(interactor, old);
                    }
                }
                if (target != null && !interactor.hoverTargets.Contains(target))
                {
                    HoverEnter(interactor, target);
                }
            }
        }

        static IEnumerable<XRBaseInteractor> enabledRays()
        {
            foreach (XRBaseInteractor interactor in XRBaseInteractor.enabledInteractors.ToArray())
            {
                if (interactor is XRRayInteractor && interactor.isActiveAndEnabled)
                {
                    yield return interactor;
                }
            }
        }

        public static void HoverEnter(XRBaseInteractor interactor, XRBaseInteractable interactable)
        {
            interactor.hoverTargets.Add(interactable);
            interactable.hoveringInteractors.Add(interactor);
            var args = new HoverEnterEventArgs { interactor = interactor, interactableObject = interactable };
            interactor.hoverEntered.Invoke(args);
            interactable.OnHoverEntered(args);
        }

        public static void HoverExit(XRBaseInteractor interactor, XRBaseInteractable interactable)
        {
            interactor.hoverTargets.Remove(interactable);
            interactable.hoveringInteractors.Remove(interactor);
            var args = new HoverExitEventArgs { interactor = interactor, interactableObject = interactable };
            interactor.hoverExited.Invoke(args);
            interactable.OnHoverExited(args);
        }

        public static void SelectEnter(XRBaseInteractor interactor, XRBaseInteractable interactable)
        {
            interactor.selectTarget = interactable;
            interactable.selectingInteractor = interactor;
            var args = new SelectEnterEventArgs { interactor = interactor, interactableObject = interactable };
            interactor.selectEntered.Invoke(args);
            interactable.OnSelectEntered(args);
        }

        public static void SelectExit(XRBaseInteractor interactor, XRBaseInteractable interactable)
        {
            interactor.selectTarget = null;
            interactable.selectingInteractor = null;
            var args = new SelectExitEventArgs { interactor = interactor, interactableObject = interactable };
            interactor.selectExited.Invoke(args);
            interactable.OnSelectExited(args);
        }
    }

    public enum MatchOrientation
    {
        WorldSpaceUp,
        TargetUp,
        TargetUpAndForward,
        None
    }

    public struct TeleportRequest
    {
        public Vector3 destinationPosition;
        public Quaternion destinationRotation;
        public float requestTime;
        public MatchOrientation matchOrientation;
    }

    /// <summary>
    /// Moves the object it sits on, the rig, to a queued request in its next Update.
    /// </summary>
    public class TeleportationProvider : MonoBehaviour
    {
        TeleportRequest? queued;

        public bool QueueTeleportRequest(TeleportRequest teleportRequest)
        {
            queued = teleportRequest;
            return true;
        }

        void Update()
        {
            if (queued == null)
            {
                return;
            }
            TeleportRequest request = queued.Value;
            queued = null;
            switch (request.matchOrientation)
            {
                case MatchOrientation.TargetUpAndForward:
                    transform.rotation = request.destinationRotation;
                    break;
                case MatchOrientation.WorldSpaceUp:
                // In this stub TargetUp is handled like WorldSpaceUp and keeps only the rig's yaw.
                // The toolkit instead aligns the rig's up with the destination's up for TargetUp.
                case MatchOrientation.TargetUp:
                    transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
                    break;
            }
            // In this stub the rig's own origin is put at the destination. The toolkit moves the
            // rig so that the point under its camera lands there.
            transform.position = request.destinationPosition;
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    /// <summary>
    /// The UI input of the XR rays; the host delivers their pointer events while it is enabled.
    /// </summary>
    public class XRUIInputModule : MonoBehaviour
    {
    }
}

namespace UnityEngine.XR.Management
{
    public abstract class XRLoader : ScriptableObject
    {
        public virtual bool Initialize() => true;
        public virtual bool Start() => true;
        public virtual bool Stop() => true;
        public virtual bool Deinitialize() => true;
    }

    /// <summary>
    /// Device stand-in: a loader for a headset that is always connected.
    /// </summary>
    public sealed class HeadsetLoader : XRLoader
    {
        public bool initialized { get; private set; }
        public bool running { get; private set; }

        public override bool Initialize() => initialized = true;

        public override bool Start()
        {
            running = initialized;
            return running;
        }

        public override bool Stop()
        {
            running = false;
            return true;
        }

        public override bool Deinitialize()
        {
            initialized = running = false;
            return true;
        }
    }

    public sealed class XRManagerSettings : ScriptableObject
    {
        /// <summary>
        /// Here a new settings object starts with one headset loader, so initialising succeeds
        /// unless TrySetLoaders replaces the list. The package's list holds only the loaders set up
        /// in the project.
        /// </summary>
        List<XRLoader> loaders = new List<XRLoader> { CreateInstance<HeadsetLoader>() };

        public XRLoader activeLoader { get; private set; }
        public bool isInitializationComplete => activeLoader != null;
        public IReadOnlyList<XRLoader> activeLoaders => loaders;

        public bool TrySetLoaders(List<XRLoader> reorderedLoadersList)
        {
            loaders = new List<XRLoader>(reorderedLoadersList);
            return true;
        }

        /// <summary>
        /// Takes the first loader that initialises; none leaves activeLoader null.
        /// </summary>
        public IEnumerator InitializeLoader()
        {
            foreach (XRLoader loader in loaders)
            {
                if (loader.Initialize())
                {
                    activeLoader = loader;
                    yield break;
                }
            }
            yield return null;
        }

        public void StartSubsystems()
        {
            activeLoader?.Start();
        }

        public void StopSubsystems()
        {
            activeLoader?.Stop();
        }

        public void DeinitializeLoader()
        {
            activeLoader?.Deinitialize();
            activeLoader = null;
        }
    }

    public sealed class XRGeneralSettings : ScriptableObject
    {
        static XRGeneralSettings instance;

        /// <summary>
        /// This stub creates the instance on first access. In XR Management it is loaded from the
        /// project's settings and can be null.
        /// </summary>
        public static XRGeneralSettings Instance => instance != null ? instance : instance = CreateManaged();

        public XRManagerSettings Manager { get; private set; }

        static XRGeneralSettings CreateManaged()
        {
            XRGeneralSettings settings = CreateInstance<XRGeneralSettings>();
            settings.Manager = CreateInstance<XRManagerSettings>();
            return settings;
        }
    }
}

namespace Unity.XR.CoreUtils
{
    /// <summary>
    /// Marks the root of the XR rig.
    /// </summary>
    public class XROrigin : UnityEngine.MonoBehaviour
    {
    }
}

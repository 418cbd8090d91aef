/*
 * Makes an object selectable for its annotation, through XR selection or a desktop selection
 * event, and on select broadcasts the annotation as opened.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

[SelectionBase]
[DisallowMultipleComponent]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Highlighter))]
[AddComponentMenu("XR/AnnotationInteractable")]
public class AnnotationInteractable : XRBaseInteractable
{
    public int annotationID;
    public Annotation annotation;

    void OnEnable()
    {
        base.OnEnable();
        DesktopSelectionManager.OnSelectEnter += OnSelectEnter;
    }

    void OnDisable()
    {
        base.OnDisable();
        DesktopSelectionManager.OnSelectEnter -= OnSelectEnter;
    }

    protected override void Awake()
    {
        base.Awake();

        // The layer is chosen once in Awake, so assigning an annotation later does not change it.
        if (annotation != null)
        {
            gameObject.layer = LayerMask.NameToLayer("Annotation");
        }
        else 
        {
            gameObject.layer = LayerMask.NameToLayer("Inactive Annotation");
        }

        Rigidbody rb = GetComponent<Rigidbody>();
        // Kinematic and gravity-free, so the required Rigidbody leaves the object where it is
        // placed.
        rb.isKinematic = true;
        rb.useGravity = false;
    }

    protected override void OnSelectEntered(SelectEnterEventArgs args)
    {
        base.OnSelectEntered(args);

        Actions.onAnnotationChanged?.Invoke(true, annotation);
    }

    private void OnSelectEnter(GameObject go, GameObject interactor)
    {
        // The static desktop event reaches every subscriber, so each instance compares the
        // selected object to itself.
        if (go == gameObject)
        {
            Actions.onAnnotationChanged?.Invoke(true, annotation);
        }
    }
}

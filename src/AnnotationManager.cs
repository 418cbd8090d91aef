using UnityEngine;

/// <summary>
/// Shows or hides the desktop or the XR annotation panel in answer to the annotation-changed event,
/// and remembers the open annotation for the panel's Close.
/// </summary>
public class AnnotationManager : MonoBehaviour, IVRSwitchable
{        
    private GameObject XRAnnotationPanelObject;
    private GameObject DesktopAnnotationPanelObject;
    private GameObject annotationPanelObject;
    private AnnotationPanel annotationPanel;

    // Declare an instance of this class for more accessible referencing.
    public static AnnotationManager Instance; 
    [HideInInspector] public Annotation currentAnnotation {get; private set;}

    public void OnEnable()
    {
        VRToggler.onVRToggled += SetVRMode;
        Actions.onAnnotationChanged += HandleAnnotation;
        // Picks a panel right away, because the VR state may already be set before this subscribes
        // and no toggle event would follow.
        SetVRMode(VRToggler.InVR);
    }

    public void OnDisable()
    {
        VRToggler.onVRToggled -= SetVRMode;
        Actions.onAnnotationChanged -= HandleAnnotation;
    }

    void Awake()
    {
        // If Instance is null (i.e. has not been declared), declare it to this.
        if (Instance == null)
            Instance = this;
            
        else if (Instance != this)
            Destroy(gameObject);

        // Both tagged panels must be active in the scene at Awake to be found, and are hidden
        // straight after.
        XRAnnotationPanelObject = GameObject.FindGameObjectWithTag("AnnotationPanelXR");
        DesktopAnnotationPanelObject = GameObject.FindGameObjectWithTag("AnnotationPanelDesktop");

        XRAnnotationPanelObject.SetActive(false);
        DesktopAnnotationPanelObject.SetActive(false);
    }

    public void SetVRMode(bool on)
    {
        // An open annotation moves from the old mode's panel to the new one's.
        if (annotationPanelObject != null)
            annotationPanelObject.SetActive(false);
        if (on)
        {
            annotationPanelObject = XRAnnotationPanelObject;
        }
        else 
        {
            annotationPanelObject = DesktopAnnotationPanelObject;
        }

        annotationPanel = annotationPanelObject.GetComponent<AnnotationPanel>();
        if (currentAnnotation != null)
            HandleAnnotation(true, currentAnnotation);
    }

    private void HandleAnnotation(bool on, Annotation a)
    {
        if (on)
        {
            currentAnnotation = a;

            // Set the annotation panel UI to on, if not already on.
            if (annotationPanelObject != null)
                annotationPanelObject.SetActive(true);

            // Runs after SetActive(true), so the panel's Awake has already cached its text and
            // image references before it is filled.
            annotationPanel.Create(currentAnnotation);
        }
        else 
        {
            currentAnnotation = null;

            // Set the annotation panel UI to off, if not already off.
            if (annotationPanelObject != null)
                annotationPanelObject.SetActive(false);
        }    
    }
}

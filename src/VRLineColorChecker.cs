using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// This component changes the appearance of the XRInteractorLineVisual effect for
/// a line it is attached to iff that line hovers over a Tooltip UI element
/// </summary>
public class VRLineColorChecker : MonoBehaviour
{
    // the color of the line if it's hovering over a TooltipUI element
    public Color grayColor = Color.HSVToRGB(0, 0, 0.25f);
    // the RayInteractorComponent of the line
    private XRRayInteractor _interactor;
    // the XRInteractorLineVisual component of the line
    private XRInteractorLineVisual _lineVisual;
    // the white gradient for the line
    private Gradient _whiteGradient;
    // the gray gradient for the line
    private Gradient _grayGradient;

    /// <summary>
    /// Obtains the XRRayInteractor and XRInteractorLineVisual components, 
    /// constructs the Gradient objects, and subscribes to the interactor
    /// </summary>
    private void Awake()
    {
        // Both components must sit on this same GameObject. If the interactor is missing, the
        // AddListener call below throws.
        _interactor = GetComponent<XRRayInteractor>();
        _lineVisual = GetComponent<XRInteractorLineVisual>();
        
        // construction of gradient copied from documentation
        _whiteGradient = new Gradient();
        _grayGradient = new Gradient();

        // Solid white from 0% to 100%
        var colorKey = new GradientColorKey[2];
        colorKey[0].color = Color.white;
        colorKey[0].time = 0.0f;
        colorKey[1].color = Color.white;
        colorKey[1].time = 1.0f;

        // Blend alpha from opaque at 0% to opaque at 100%
        var alphaKey = new GradientAlphaKey[2];
        alphaKey[0].alpha = 1.0f;
        alphaKey[0].time = 0.0f;
        alphaKey[1].alpha = 1.0f;
        alphaKey[1].time = 1.0f;

        _whiteGradient.SetKeys(colorKey, alphaKey);
        
        // Solid gray from 0% to 100%
        colorKey = new GradientColorKey[2];
        // grayColor is read only here, so changing it after Awake does not alter the line.
        // Inspector values are applied before Awake and do take effect.
        colorKey[0].color = grayColor;
        colorKey[0].time = 0.0f;
        colorKey[1].color = grayColor;
        colorKey[1].time = 1.0f;

        // Blend alpha from opaque at 0% to opaque at 100%
        alphaKey = new GradientAlphaKey[2];
        alphaKey[0].alpha = 1.0f;
        alphaKey[0].time = 0.0f;
        alphaKey[1].alpha = 1.0f;
        alphaKey[1].time = 1.0f;

        _grayGradient.SetKeys(colorKey, alphaKey);
        
        // Only hover-enter is handled. After leaving an object the line keeps its last gradient
        // until the next hover begins.
        _interactor.hoverEntered.AddListener(OnHoverEntered);
    }

    /// <summary>
    /// Sets the gradient of the interactor line based on if the interacted
    /// Object has a Tooltip component
    /// </summary>
    /// <param name="args">Event arguments containing the interacted Object on the line</param>
    private void OnHoverEntered(HoverEnterEventArgs args)
    {
        // Only the interactable's own transform is checked, not its parents or children.
        if (args.interactableObject.transform.GetComponent<TooltipSubject3D>() != null)
        {
            // validColorGradient is the gradient used while the ray has a valid target.
            _lineVisual.validColorGradient = _grayGradient;
        }
        else
        {
            _lineVisual.validColorGradient = _whiteGradient;
        }
    }
    
}

/*
 * Turns a controller's ray interactor, line visual and line renderer on or off together each time
 * Actions.onLaserToggle fires, and listens only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

public class LaserToggler : MonoBehaviour
{
    XRRayInteractor xRRayInteractor;
    XRInteractorLineVisual xRInteractorLineVisual;
    LineRenderer lineRenderer;
    /// <summary>
    /// Starts true, so the first toggle hides and disables the laser.
    /// </summary>
    bool laserOn = true;

    private void Awake()
    {
        xRRayInteractor = gameObject.GetComponent<XRRayInteractor>();
        xRInteractorLineVisual = gameObject.GetComponent<XRInteractorLineVisual>();
        lineRenderer = gameObject.GetComponent<LineRenderer>();
    }

    private void OnEnable()
    {
        Actions.onLaserToggle += LaserToggle;
    }

    private void OnDisable()
    {
        Actions.onLaserToggle -= LaserToggle;
    }

    void LaserToggle()
    {
        laserOn = !laserOn;

        xRRayInteractor.enabled = laserOn;
        xRInteractorLineVisual.enabled = laserOn;
        lineRenderer.enabled = laserOn;
    }
}

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Static event hub. Fields are plain delegates, so any code can invoke them or overwrite them, and
/// callers use ?.Invoke for the no-subscriber case.
/// </summary>
public class Actions
{
    /// <summary>
    /// called when the user requests the desktop mode selection menu appear or vanish through the Back button
    /// </summary>
    public static UnityAction onToggleDesktopModeSelectionMenu;
    /// <summary>
    /// called when the user wants to toggle their lasers in VR
    /// </summary>
    public static UnityAction onLaserToggle;
    /// <summary>
    /// called when users start a first-person screenshot preview
    /// </summary>
    public static UnityAction onStartScreenshotPreview;
    /// <summary>
    /// called to end the screenshot preview via pressing the Menu button again or toolbar changes or anything else that hides the preview
    /// </summary>
    public static UnityAction onStopScreenshotPreview;
    /// <summary>
    /// called when the user wants to save the current view
    /// </summary>
    public static UnityAction onTakeScreenshot;
    /// <summary>
    /// called when the map is opened up
    /// </summary>
    public static UnityAction onMapExpand;

    /// <summary>
    /// called when the user wants to change the uncertainty type or show or hide uncertainty
    /// </summary>
    public static UncertaintyAction onSetUncertainty;
    /// <summary>
    /// called to toggle on or off annotations when the user wants to, based on page (in the explore menu) or manually via the toggle in the Annotation Panel
    /// </summary>
    public static AnnotationChangeAction onAnnotationChanged;
    /// <summary>
    /// called to toggle free movement
    /// </summary>
    public static ToggleAction onToggleFreeMovement;
    /// <summary>
    /// called to toggle on or off the era-based menu that represents the timeline
    /// </summary>
    public static ToggleAction onToggleTimelineMenu;
    /// <summary>
    /// called to toggle on or off interactions with the annotations
    /// </summary>
    public static ToggleAction onToggleAnnotationInteraction;


    /// <summary>
    /// Shared by the free-movement, timeline-menu and annotation-interaction toggles; on is the
    /// requested state.
    /// </summary>
    public delegate void ToggleAction(bool on);

    /// <summary>
    /// Listeners in this file treat values 0, 1 and 2 as none, material and position.
    /// </summary>
    public delegate void UncertaintyAction(UncertaintyType ut);

    /// <summary>
    /// called whenever the user wants to toggle annotations
    /// </summary>
    /// <param name="on">whether to toggle on or off</param>
    /// <param name="a">the annotation in question</param>
    public delegate void AnnotationChangeAction(bool on, Annotation a);
}

using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Defines the mode camera is used in.
/// </summary>
public delegate void ChangeMode(GameMode newMode);

/// <summary>
/// Types of cursor options.
/// </summary>
public enum CursorOption { Normal = 0, Clickable, Info }
/// <summary>
/// Possible modes on from or in TourPresentationTarget's Any category. <br />
/// Tour = investigation overview tour mode.
/// Exhibition  = as presenter. Note: exhibition VR path has not been implemented.
/// Exploration = on the map itself, free movement.
/// TourCreation = deprecated.
/// </summary>
public enum GameMode { Tour, Exhibition, Exploration, TourCreation, TimelineOverlay, Standard }
/// <summary>
/// Any means a tour is shown on both desktop and VR.
/// </summary>
public enum TourPresentationTarget { Any, Desktop, VR }
public enum SEEventListenerAssignment { Annotation, Button, Timeline, MapExpand }
public enum SEEventSenderAssignment { FreeMovementToggle, TimelineMenuToggle, AnnotationInteractionToggle }

public enum Era
{
    /// <summary>
    /// Enum values are implicit and follow declaration order, so inserting an era changes the
    /// numbers of every later one and any stored value.
    /// </summary>
    [System.ComponentModel.Description("404CE")]  // = 0
    CE404,
    [System.ComponentModel.Description("461CE")]  // = 1, etc...
    CE461,
    [System.ComponentModel.Description("604CE")]
    CE604,
    [System.ComponentModel.Description("820CE")]
    CE820,
    [System.ComponentModel.Description("1560CE")]
    CE1560,
    [System.ComponentModel.Description("1600CE")]
    CE1600,
    [System.ComponentModel.Description("1823CE")]
    CE1823,
}
public enum UncertaintyType
{
    /// <summary>
    /// Both sits after Material and Position and is a separate value, not a combination of flags.
    /// </summary>
    None = 0,
    Material,
    Position,
    Both
}

/// <summary>
/// Implemented by components that behave differently in VR and desktop mode.
/// </summary>
public interface IVRSwitchable
{
    /// <summary>
    /// Switches the component between VR and desktop mode.
    /// </summary>
    /// <param name="on"></param>
    void SetVRMode(bool on);
}

/// <summary>
/// Called when a Tour finishes being loaded.
/// </summary>
/// <param name="t">The loaded tour.</param>
public delegate void LoadedTour(Tour t);
/// <summary>
/// Bool for if something is moving on/off.
/// </summary>
public delegate void MoveChange(bool movingNow);
/// *** Teleport-ish Actions. *** Used to disable direct interaction with the map, used to attempt to make direct movement smooth (didn't seem to work).  <br />
/// <param name="tp">A <see cref="TeleportationProvider"/>.</param> <param name="tr">A TeleportRequest to send to the provider.</param>
public delegate void TeleportActions(
    TeleportationProvider tp,
    TeleportRequest tr);

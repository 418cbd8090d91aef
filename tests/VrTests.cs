/*
 * Exercises VR mode through Session commands that pose the head and controllers, hover and select
 * with the XR ray, and press input actions. Running reports whether the active XR loader is a
 * running HeadsetLoader. Tests sample it before and after waits to see when VR has actually come
 * on. The cases cover swapping rigs, returning to the intro and quitting, locomotion speed and
 * vignette, wrist panels chosen by roll angle, ray masks and highlights, and tooltips.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Management;
using Xunit;

/// <summary>
/// VR on and off, leaving, movement, the left wrist, the rays and the VR tooltips.
/// </summary>
public class VrTests
{
    /// <summary>
    /// Hand is the right controller, which carries the ray and the controller tooltip. Wrist is the
    /// left controller, whose roll opens the map or the options.
    /// </summary>
    const string Hand = "XR Rig/Camera Offset/RightHand Controller";
    const string Wrist = "XR Rig/Camera Offset/LeftHand Controller";

    /// <summary>
    /// Returns false when there is no active loader or when it is of another type.
    /// </summary>
    static bool Running(Session s) => s.Get(() => XRGeneralSettings.Instance.Manager.activeLoader is HeadsetLoader h && h.running);

    [Fact]
    public void ToggleVrSwapsTheRigsAndTheirParts()
    {
        using (var s = new Session())
        {
            TourFiles.WriteThree(s.DataPath);
            s.Start("Desktop", "Exploration");
            // VR comes on with a delay: the headset is not running 0.5 s after the toggle, but it
            // is by 1.5 s.
            s.Run("press ToggleVR", "release ToggleVR", "wait 0.5");
            Assert.False(Running(s));
            s.Run("wait 1");
            Assert.True(Running(s));
            // In VR the XR UI input module is on and the desktop rig is gone. Main Camera owns the
            // only enabled listener and the narration source, and the map in use is the XR Map.
            Assert.True(s.Get(() => Object.FindObjectOfType<UnityEngine.XR.Interaction.Toolkit.UI.XRUIInputModule>().enabled));
            Assert.True(s.Get(() => VRToggler.InVR));
            Assert.DoesNotContain("Desktop Rig", s.Run("show"));
            Assert.Equal("Main Camera", s.Get(() => Object.FindObjectsOfType<AudioListener>(true).Single(l => l.enabled).name));
            Assert.Equal("Main Camera", s.Get(() => AudioOutputRouter.Instance.ActiveNarrationSource.transform.parent.name));
            Assert.Equal("XR Map", s.Get(() => ObjectManager.Map.name));
            string canvas = s.Run("show Desktop Canvas");
            Assert.DoesNotContain("Tabs/Main Tab", canvas);
            Assert.DoesNotContain("Toolbar", canvas);
            // A notification raised while in VR does not show on the desktop canvas.
            s.Get(() => { NotificationManager.Instance.Notify("hello"); return true; });
            Assert.DoesNotContain("hello", s.Run("show Desktop Canvas/Notification"));
            s.Run("xr select World/Mosaic");
            Assert.Contains("Apse Mosaic", s.Run("show XR Annotation Panel"));

            // Toggling back stops the loader and undoes initialization, and the desktop camera,
            // toolbar and tabs return without errors.
            s.Run("xr select XR Annotation Panel/Background/Close", "press ToggleVR", "release ToggleVR", "wait 0.5");
            Assert.False(Running(s));
            Assert.False(s.Get(() => XRGeneralSettings.Instance.Manager.isInitializationComplete));
            Assert.Equal("Desktop Camera", s.Get(() => Object.FindObjectsOfType<AudioListener>(true).Single(l => l.enabled).name));
            Assert.Contains("Toolbar", s.Run("show Desktop Canvas"));
            Assert.Equal("", s.Errors);

            // With no headset to load, VR falls back to the desktop.
            s.Get(() => XRGeneralSettings.Instance.Manager.TrySetLoaders(new List<XRLoader>()));
            s.Run("press ToggleVR", "release ToggleVR", "wait 2");
            Assert.False(s.Get(() => VRToggler.InVR));
            Assert.Contains("Desktop Rig", s.Run("show"));
            Assert.Contains("XR initialization failed", s.Errors);
        }
    }

    [Fact]
    public void TheIntroButtonsReturnToTheIntroAndTheExitsQuit()
    {
        using (var s = new Session())
        {
            s.Start("VR", "Exploration");
            // A roll of 60 shows the Options Panel. Its Intro button returns to scene 0 and leaves
            // VR.
            s.Run("pose " + Wrist + " -0.2 1.2 0.3 0 0 60", "wait 0.5", "xr select " + Wrist + "/Options Panel/Canvas/Intro", "wait 0.5");
            Assert.Equal(0, s.Get(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));
            Assert.False(s.Get(() => VRToggler.InVR));
            Assert.Contains("Canvas/StartTheExperience/Modes", s.Run("wait 0.1", "show Canvas"));

            s.Run("click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Exploration", "wait 3");
            s.Run("click Desktop Canvas/Toolbar/Intro", "wait 0.5");
            Assert.Equal(0, s.Get(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));
            // Leaving while VR is still coming on.
            s.Run("click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Exploration", "wait 3");
            // Pressing the toolbar Intro right after the toggle leaves while VR is still starting,
            // and the result is still scene 0 outside VR.
            s.Run("press ToggleVR", "release ToggleVR", "click Desktop Canvas/Toolbar/Intro", "wait 2");
            Assert.Equal(0, s.Get(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));
            Assert.False(s.Get(() => VRToggler.InVR));
            s.Run("click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Exploration", "wait 3");
            // Exit shows a quitting notification and sets QuitRequested, and the intro's Exit does
            // the same.
            Assert.Contains("Quitting the", s.Run("click Desktop Canvas/Toolbar/Exit", "show Desktop Canvas/Notification"));
            Assert.True(s.Get(() => PlayerLoop.QuitRequested));
            Assert.Equal("", s.Errors);
        }
        using (var s = new Session())
        {
            s.Run("wait 12", "click Canvas/StartTheExperience/Modes/Exit");
            Assert.True(s.Get(() => PlayerLoop.QuitRequested));
        }
    }

    [Fact]
    public void TheMoveActionFliesTheXrRigWhereTheHeadFaces()
    {
        using (var s = new Session())
        {
            s.Start("VR", "Exploration");
            // A stop before the vignette has begun leaves the next one gradual.
            Assert.Matches("vignette=0\\.[1-9]", s.Run("press Move 0,1", "release Move", "wait 0.1", "press Move 0,1", "wait 0.5", "show Global Volume"));
            s.Run("release Move", "wait 1.1");
            float X() => s.Get(() => GameObject.FindGameObjectWithTag("XRRig").transform.position.x);
            // The head is yawed 90 and the wrist rolled to 200 to open the map, where a click
            // turns on manual override. The wrist is then rolled back to 0.
            s.Run("pose XR Rig/Camera Offset/Main Camera 0 1.8 0 0 90 0", "pose " + Wrist + " -0.2 1.2 0.3 0 0 200", "wait 1",
                "xr hover " + Wrist + "/Map Panel/XR Map", "press UIPress", "release UIPress", "xr exit", "pose " + Wrist + " -0.2 1.2 0.3 0 0 0");
            // The character controller's height follows the 1.8 head height.
            Assert.Equal(1.8f, s.Get(() => GameObject.FindGameObjectWithTag("XRRig").GetComponent<CharacterController>().height), 3);
            Assert.True(s.Get(() => MapManager.ManualOverrideActive));
            // One second of Move covers about 3 units along +X, the way the head faces, and moving
            // clears the map's manual override.
            s.Run("press Move 0,1", "wait 1", "release Move");
            Assert.InRange(X(), 2.9f, 3.1f);
            Assert.False(s.Get(() => MapManager.ManualOverrideActive));
            // Holding Move for 1.1 s brings the vignette to full, and releasing for 1.1 s brings
            // it back to 0.
            Assert.Contains("vignette=1", s.Run("press Move 0,1", "wait 1.1", "show Global Volume"));
            Assert.Contains("vignette=0", s.Run("release Move", "wait 1.1", "show Global Volume"));

            float x = X();
            // With SpeedUp at 0.5, one second still covers about 3 units. At 1, the distance
            // doubles to about 6.
            s.Run("press SpeedUp 0.5", "press Move 0,1", "wait 1", "release Move");
            Assert.InRange(X() - x, 2.9f, 3.1f);
            x = X();
            s.Run("press SpeedUp 1", "press Move 0,1", "wait 1", "release Move");
            Assert.InRange(X() - x, 5.9f, 6.2f);
        }
    }

    [Fact]
    public void RollingTheLeftWristOpensTheMapOrTheOptions()
    {
        using (var s = new Session())
        {
            // The VR built-in tour waits for the map.
            s.Start("VR", "Guided Tours", "Tour Entry(Clone)#2");
            // A roll of 257.5 opens the Map Panel at half scale and plays the Map Opened clip on
            // the VR narration source. The options panel and wrist hint stay hidden.
            string shown = s.Run("pose " + Wrist + " -0.2 1.2 0.3 0 0 257.5", "wait 2", "show " + Wrist);
            Assert.Contains("Map Panel", shown);
            Assert.Contains("clip=Map Opened", s.Run("show XR Rig/Camera Offset/Main Camera/NarrationAudio_VR"));
            Assert.DoesNotContain("Options Panel", shown);
            Assert.DoesNotContain("Wrist Hint", shown);
            Assert.Equal(0.5f, s.Get(() => GameObject.Find("LeftHand Controller/Map Panel").transform.localScale.x), 2);
            // A roll of 10 shows only the Wrist Hint. A roll of 60 opens the Options Panel at full
            // scale.
            Assert.Contains("Wrist Hint", s.Run("pose " + Wrist + " -0.2 1.2 0.3 0 0 10", "wait 0.1", "show " + Wrist));
            shown = s.Run("pose " + Wrist + " -0.2 1.2 0.3 0 0 60", "wait 2", "show " + Wrist);
            Assert.Contains("Options Panel", shown);
            Assert.Equal(1f, s.Get(() => GameObject.Find("LeftHand Controller/Options Panel").transform.localScale.x), 2);
        }
    }

    [Fact]
    public void TheRaysHighlightSelectToggleAndTakeTheModesMask()
    {
        using (var s = new Session())
        {
            s.Start("VR", "Exploration");
            // Both masks of the right-hand ray must match these exact values in Exploration mode.
            Assert.Equal(0x1E20, s.Get(() => (int)GameObject.Find("RightHand Controller").GetComponent<XRRayInteractor>().raycastMask));
            Assert.Equal(0x1620, s.Get(() => (int)GameObject.Find("RightHand Controller").GetComponent<XRRayInteractor>().interactionLayerMask));

            // Hovering the Mosaic turns on its emission keyword, and the valid ray colour starts
            // with red 1. Leaving removes the keyword, and hovering the Inscription gives red
            // 0.25.
            Assert.Contains("keywords=_EMISSION", s.Run("xr hover World/Mosaic", "show World/Mosaic"));
            Assert.Equal(1f, s.Get(() => GameObject.Find("RightHand Controller").GetComponent<XRInteractorLineVisual>().validColorGradient.colorKeys[0].color.r));
            Assert.DoesNotContain("_EMISSION", s.Run("xr exit", "show World/Mosaic"));
            s.Run("xr hover World/Inscription");
            Assert.Equal(0.25f, s.Get(() => GameObject.Find("RightHand Controller").GetComponent<XRInteractorLineVisual>().validColorGradient.colorKeys[0].color.r), 2);

            // After a select, the emission stays on while the annotation panel is open, even once
            // the ray has left. Closing the panel turns it off.
            s.Run("xr select World/Mosaic", "xr exit");
            Assert.Contains("keywords=_EMISSION", s.Run("show World/Mosaic"));
            Assert.Contains("Apse Mosaic", s.Run("show XR Annotation Panel"));
            Assert.DoesNotContain("_EMISSION", s.Run("xr select XR Annotation Panel/Background/Close", "show World/Mosaic"));

            // LaserToggle turns the ray interactor, the line visual and the line renderer off
            // together, and a second press turns them back on.
            s.Run("press LaserToggle", "release LaserToggle");
            Assert.Equal("False False False", s.Get(() =>
            {
                GameObject hand = GameObject.Find("RightHand Controller");
                return hand.GetComponent<XRRayInteractor>().enabled + " " + hand.GetComponent<XRInteractorLineVisual>().enabled + " " + hand.GetComponent<LineRenderer>().enabled;
            }));
            s.Run("press LaserToggle", "release LaserToggle");
            Assert.True(s.Get(() => GameObject.Find("RightHand Controller").GetComponent<LineRenderer>().enabled));

            // A mode chosen on the desktop is taken up by the ray when VR comes on again.
            s.Run("press ToggleVR", "release ToggleVR", "wait 1", "press ToggleDesktopModeSelectionMenu", "release ToggleDesktopModeSelectionMenu",
                "click Desktop Canvas/Mode Selection Menu/Tour", "press ToggleVR", "release ToggleVR", "wait 3.5");
            // Choosing Tour on the desktop menu before VR returns sets the ray's interaction mask
            // to layers 5 and 10.
            Assert.Equal((1 << 5) | (1 << 10), s.Get(() => (int)GameObject.Find("RightHand Controller").GetComponent<XRRayInteractor>().interactionLayerMask));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void VrTooltipsShowOnTheControllerOrBeforeTheHead()
    {
        using (var s = new Session())
        {
            s.Start("VR", "Exploration");
            // wall is the tooltip canvas under the right hand. It is still absent 0.3 s into a
            // hover of the Inscription and is shown 0.3 s later.
            const string wall = Hand + "/Controller Tooltip/Canvas";
            Assert.DoesNotContain("Controller Tooltip/Canvas", s.Run("xr hover World/Inscription", "wait 0.3", "show " + Hand));
            string shown = s.Run("wait 0.3", "show " + wall);
            // The tooltip starts with only a Right button. Selecting it shows Left, hides Right
            // and moves the text to page 2.
            Assert.Contains("Right", shown);
            Assert.DoesNotContain("Left", shown);
            shown = s.Run("xr select " + wall + "/Right", "show " + wall);
            Assert.Contains("Left", shown);
            Assert.DoesNotContain(wall + "/Right", shown);
            Assert.Equal(2, s.Get(() => GameObject.Find("Controller Tooltip").GetComponent<VRControllerTooltipManager>().GetComponentInChildren<TMPro.TMP_Text>(true).pageToDisplay));
            Assert.DoesNotContain("Controller Tooltip/Canvas", s.Run("xr exit", "show " + Hand));

            // Hovering an options button for 0.6 s shows its tooltip before the head, and leaving
            // the button hides it.
            s.Run("pose " + Wrist + " -0.2 1.2 0.3 0 0 60", "wait 0.5", "xr hover " + Wrist + "/Options Panel/Canvas/Cycle Uncertainty", "wait 0.6");
            Assert.Contains("text=\"Cycles how uncertain parts are shown.\"", s.Run("show XR Rig/Camera Offset/Main Camera/Head Tooltip"));
            Assert.DoesNotContain("Head Tooltip/Canvas", s.Run("xr exit", "show XR Rig/Camera Offset/Main Camera"));
        }
    }
}

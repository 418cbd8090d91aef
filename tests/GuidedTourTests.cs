/*
 * Exercises guided tours, narration, scripted stop sequences and the exhibition mode through the
 * same command-driven Session. Most tests first write tour files into the session's data path with
 * TourFiles. StartTour then waits out the opening, picks a platform and a mode, finds the tour's
 * entry in the menu list and starts it. Rig positions are checked against the first line of show
 * output. Tour state is checked through the menu's Stop and Play Pause texts, the narration audio
 * sources and static managers read with Get.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Guided tours, narration, tour stop sequences and the exhibition.
/// </summary>
public class GuidedTourTests
{
    const string TourMenu = "Desktop Canvas/Menus/Tour Menu";

    static void StartTour(Session s, string platform, string mode, string title)
    {
        string list = s.Run("wait 12", "click Canvas/StartTheExperience/Platform/" + platform, "click Canvas/StartTheExperience/Modes/" + mode,
            "show Canvas/StartTheExperience/SelectATourMenu");
        // TourFiles.Entry finds the tour's path in the listed menu text by its title. The 4-second
        // wait after Start lets the first stop take effect before the caller checks it.
        s.Run("click " + TourFiles.Entry(list, title) + "/Start", "wait 4");
    }

    static string Pose(Session s, string path) => s.Run("show " + path).Split('\n')[0];

    [Fact]
    public void NextAndPreviousSkipInactiveStopsAndStopAtTheEnds()
    {
        using (var s = new Session())
        {
            TourFiles.WriteThree(s.DataPath);
            StartTour(s, "Desktop", "Guided Tours", "Walk Three");
            // The first stop, Door, sets both place and view, (3, 1.6, -9) with angles (20, 30,
            // 0), and switches the uncertainty view to Material.
            Assert.Contains("Desktop Rig: pos=(3.00, 1.60, -9.00) rot=(20.00, 30.00, 0.00)", Pose(s, "Desktop Rig"));
            Assert.Contains("text=\"WALK THREE\\nDoor\\nEra: CE1823 \\n\"", s.Run("show " + TourMenu + "/Stop"));
            Assert.Equal(UncertaintyType.Material, s.Get(() => UncertaintyViewManager.current));

            s.Run("click " + TourMenu + "/Next");
            // Right after Next the era still reads 6. Only after the 1.1-second wait does it read
            // the apse's era 2.
            Assert.Equal(6, s.Get(() => TimelineManager.CurrentEra));
            s.Run("wait 1.1");
            Assert.Equal(2, s.Get(() => TimelineManager.CurrentEra));
            Assert.Contains("Apse", s.Run("show " + TourMenu + "/Stop"));
            Assert.Contains("pos=(0.00, 1.60, 5.00)", s.Run("click " + TourMenu + "/Next", "wait 1.1", "show Desktop Rig"));
            Assert.Contains("Door", s.Run("click " + TourMenu + "/Previous", "wait 1.1", "show " + TourMenu + "/Stop"));
            // Previous at the first active stop keeps the tour on Door.
            Assert.Contains("Door", s.Run("click " + TourMenu + "/Previous", "wait 1.1", "show " + TourMenu + "/Stop"));

            s.Run("click " + TourMenu + "/Next", "wait 1.5");
            Assert.Contains("Apse", s.Run("show " + TourMenu + "/Stop"));
            // Two more seconds at the apse bring the closing text in its desktop wording. The VR
            // test checks the other wording.
            Assert.Contains("Return to the main menu", s.Run("wait 2", "show " + TourMenu + "/Stop"));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void PreviousAtAnInactiveFirstStopStaysThere()
    {
        using (var s = new Session())
        {
            // Gate comes first but is inactive and has three seconds of narration. Door has no
            // narration.
            TourFiles.Write(s.DataPath, "gated", "Gated", 0,
                new TourFiles.Stop { Id = "g1", Title = "Gate", Active = false, X = 4, NarrationSeconds = 3 },
                new TourFiles.Stop { Id = "g2", Title = "Door", Z = -9 });
            StartTour(s, "Desktop", "Guided Tours", "Gated");
            // Previous cannot go back past the first stop, even an inactive one, so the menu stays
            // on Gate.
            Assert.Contains("Gate", s.Run("click " + TourMenu + "/Previous", "wait 1.1", "show " + TourMenu + "/Stop"));
            // Leaving the narration for a stop without one shows Play.
            string door = s.Run("click " + TourMenu + "/Next", "wait 1.1", "show " + TourMenu);
            Assert.Contains("Door", door);
            Assert.Contains("Play Pause: image=Play", door);
        }
    }

    [Fact]
    public void InVrTheRigLandsLowerAndUprightAndTheEndIsWordedForVr()
    {
        using (var s = new Session())
        {
            TourFiles.WriteThree(s.DataPath);
            StartTour(s, "VR", "Guided Tours", "Walk Three");
            s.Run("wait 3");
            // In VR the rig keeps the stop's x, z and yaw of 30. It drops the pitch of 20 and
            // stands at height 0.24 instead of 1.6.
            Assert.Contains("XR Rig: pos=(3.00, 0.24, -9.00) rot=(0.00, 30.00, 0.00)", Pose(s, "XR Rig"));
            Assert.Contains("Rotate your left controller", s.Run("click XR Rig/VR Menus/Tour Menu/Next", "wait 4", "show XR Rig/VR Menus/Tour Menu/Stop"));
            Assert.Contains("pos=(0.00, 100.00, 5.00)", s.Run("show Map Camera"));
        }
    }

    [Fact]
    public void NarrationPausesRestartsFinishesAndMovesToTheXrRig()
    {
        using (var s = new Session())
        {
            TourFiles.WriteThree(s.DataPath);
            StartTour(s, "Desktop", "Guided Tours", "Walk Three");
            const string desktop = "Desktop Rig/Desktop Camera/NarrationAudio_Desktop";
            // Desktop narration plays from the source under the desktop camera, with clip d1 for
            // Door.
            Assert.Contains("audio=playing clip=d1", s.Run("show " + desktop));
            Assert.Contains("image=Pause", s.Run("show " + TourMenu + "/Play Pause"));

            string paused = s.Run("click " + TourMenu + "/Play Pause", "wait 1", "show " + desktop, "show " + TourMenu + "/Play Pause");
            Assert.Contains("audio=stopped", paused);
            Assert.Contains("image=Play", paused);
            Assert.Contains("audio=playing", s.Run("click " + TourMenu + "/Play Pause", "show " + desktop));

            s.Run("click " + TourMenu + "/Restart");
            // Restart rewinds the active narration to within 0.05 seconds of its start.
            Assert.InRange(s.Get(() => AudioOutputRouter.Instance.ActiveNarrationSource.time), 0f, 0.05f);
            Assert.Contains("image=Pause", s.Run("wait 1.6", "show " + TourMenu + "/Play Pause"));
            // The button still shows Pause at 1.6 seconds and shows Play by 2.1, so the clip ends
            // between the two and the button goes back to Play by itself.
            Assert.Contains("image=Play", s.Run("wait 0.5", "show " + TourMenu + "/Play Pause"));

            s.Run("click " + TourMenu + "/Restart", "press ToggleVR", "release ToggleVR", "wait 3.5");
            // After the switch to VR, the restarted narration plays from the VR camera's source
            // instead.
            Assert.Contains("audio=playing clip=d1", s.Run("show XR Rig/Camera Offset/Main Camera/NarrationAudio_VR"));
            Assert.Equal("", s.Errors);
        }
    }

    /// <summary>
    /// Where the desktop rig stands: the stops have their own places.
    /// </summary>
    static string StopText(Session s)
    {
        string pose = Pose(s, "Desktop Rig");
        // Any other pose is returned unchanged, so a failed Contains shows where the rig actually
        // was.
        return pose.Contains("(0.00, 1.60, -8.00)") ? "Nave" : pose.Contains("(5.00, -2.00, 5.00)") ? "Crypt" : pose;
    }

    [Fact]
    public void AStopSequenceRunsItsElementsInOrderAndStopsWhenLeft()
    {
        using (var s = new Session())
        {
            StartTour(s, "Desktop", "Guided Tours", "Highlights Tour");
            Assert.Contains("audio=playing clip=Welcome", s.Run("show Desktop Rig/Desktop Camera/NarrationAudio_Desktop"));
            // The Highlights Tour needs no written files and places three map markers.
            Assert.Equal(3, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>().Length));
            s.Run("wait 5.5");
            Assert.Contains("Nave", StopText(s));
            Assert.Contains("renderer=off", s.Run("show World/Scaffolding/Scaffold Poles"));
            // At the nave the scaffold poles are hidden, and the Tour Menu stays away while the
            // sequence runs.
            Assert.DoesNotContain("Tour Menu", s.Run("show Desktop Canvas/Menus"));

            s.Run("click Managers/Highlights Tour/Nave/Prompt/Continue", "wait 1.5");
            Assert.Contains("Nave", StopText(s));
            // Continue alone leaves the rig in the nave. Only after the mosaic's annotation has
            // been opened and closed does Continue move the rig to the crypt, where the poles show
            // again.
            s.Run("click World/Mosaic", "wait 0.1", "click Desktop Canvas/Annotation Panel/Background/Close", "click Managers/Highlights Tour/Nave/Prompt/Continue", "wait 1.5");
            Assert.Contains("Crypt", StopText(s));
            Assert.Contains("renderer=on", s.Run("show World/Scaffolding/Scaffold Poles"));

            // The crypt shows the timeline; era 0 gives free movement back.
            s.Run("set Desktop Canvas/Menus/Time Travel Menu/Timeline 0", "wait 1.5", "hover", "press RightClick", "release RightClick", "press Move 0,1", "wait 1", "release Move");
            // The rig ends below z 4.5, away from the crypt's z of 5, which shows movement is free
            // again.
            Assert.True(s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.z) < 4.5f);

            // The tour's markers stay across VR toggles. Choosing the tour mode again starts the tour
            // over; leaving the entrance early stops its pause from moving the tour on.
            s.Run("press RightClick", "release RightClick", "press ToggleVR", "release ToggleVR", "wait 3.5");
            Assert.Equal(3, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>().Length));
            s.Run("press ToggleVR", "release ToggleVR", "wait 2", "press ToggleDesktopModeSelectionMenu", "release ToggleDesktopModeSelectionMenu",
                "click Desktop Canvas/Mode Selection Menu/Tour", "wait 1.5");
            // Choosing Tour from the mode menu starts over at the Entrance stop.
            Assert.Contains("Entrance", s.Run("show " + TourMenu + "/Stop"));
            s.Run("click " + TourMenu + "/Next", "wait 6");
            Assert.Contains("Nave", StopText(s));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void ExhibitionShowsEveryTourOnTheMapAndPlaysTheChosenStop()
    {
        using (var s = new Session())
        {
            TourFiles.WriteThree(s.DataPath);
            s.Start("Desktop", "Exhibition");
            s.Run("wait 1");
            // The exhibition shows every tour's markers, six in all. They are coloured by tour,
            // giving two distinct colours.
            Assert.Equal(6, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>().Length));
            Assert.Equal(2, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>()
                .Select(m => m.GetComponent<MeshRenderer>().sharedMaterial.color).Distinct().Count()));
            const string dropdown = "Desktop Canvas/Desktop Map/Dropdown Panel/Tour Dropdown";
            Assert.Contains("[Show all tours, Highlights Tour, Walk Three]", s.Run("show " + dropdown));
            s.Run("set " + dropdown + " 2");
            // Dropdown index 2 is Walk Three, and its markers include the inactive Gate alongside
            // Apse and Door.
            Assert.Equal(new[] { "Apse", "Door", "Gate" }, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>()
                .Select(m => m.tourStop.title).OrderBy(t => t).ToArray()));
            s.Run("set " + dropdown + " 0");
            Assert.Equal(6, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>().Length));

            s.Run("click Door/Marker", "wait 1.5");
            Assert.Contains("pos=(3.00, 1.60, -9.00)", Pose(s, "Desktop Rig"));
            const string menu = "Desktop Canvas/Menus/Exhibition Menu";
            Assert.Contains("Door", s.Run("show " + menu + "/Stop"));
            // Arriving by a marker does not start narration. The first Play Pause click gives the
            // Pause image and a playing d1 clip.
            Assert.Contains("image=Pause", s.Run("click " + menu + "/Play Pause", "show " + menu + "/Play Pause"));
            Assert.Contains("audio=playing clip=d1", s.Run("show Desktop Rig/Desktop Camera/NarrationAudio_Desktop"));
            s.Run("click " + menu + "/Restart", "wait 2.5");
            // Restart plays the clip again, and after 2.5 seconds it has ended and the button
            // shows Play.
            Assert.Contains("image=Play", s.Run("show " + menu + "/Play Pause"));
            Assert.Contains("image=Play", s.Run("click " + menu + "/Play Pause", "wait 2.5", "show " + menu + "/Play Pause"));
            // Narration that plays when VR comes on goes on playing in the headset.
            Assert.Contains("audio=playing clip=d1", s.Run("click " + menu + "/Play Pause", "press ToggleVR", "release ToggleVR", "wait 1.1",
                "show XR Rig/Camera Offset/Main Camera/NarrationAudio_VR"));
            Assert.Equal("", s.Errors);
        }
    }
}

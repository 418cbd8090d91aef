/*
 * Checks time travel in the running game: the timeline slider fades the screen, switches the
 * visible era once it is dark, and updates labels and the map blueprint textures. It also covers
 * the uncertainty view cycle and the colour toggle, on desktop and in VR. State is read with Get
 * from managers and rendering components, and from the text dumps that Run returns. An era switch
 * comes about a second after a request, so the tests wait in steps and check state on both sides
 * of that moment.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Time travel between eras, the uncertainty views and colour.
/// </summary>
public class TimeTravelTests
{
    const string Timeline = "Desktop Canvas/Menus/Time Travel Menu/Timeline";

    /// <summary>
    /// Red channel of the volume's colour filter, used as screen brightness; Single requires
    /// exactly one colour adjustments override.
    /// </summary>
    static float Brightness(Session s) => s.Get(() => Object.FindObjectOfType<UnityEngine.Rendering.Volume>().profile.components
        .OfType<UnityEngine.Rendering.Universal.ColorAdjustments>().Single().colorFilter.value.r);

    [Fact]
    public void TheSliderChangesTheEraOnceTheScreenIsDark()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // Half a second after the request, the old era 6 is still shown while the fade is
            // midway.
            s.Run("set " + Timeline + " 2", "wait 0.5");
            Assert.Equal(6, s.Get(() => TimelineManager.CurrentEra));
            Assert.InRange(Brightness(s), 0.3f, 0.7f);
            s.Run("wait 0.6");
            // By 1.1 s the screen has been dark and era 2 is active.
            Assert.Equal(2, s.Get(() => TimelineManager.CurrentEra));
            // Era 2 swaps in the early church and the 1823 model, updates the menu labels and puts
            // the 1823 textures on the map background and overlay.
            string shown = s.Run("show World", "show Desktop Canvas/Menus/Time Travel Menu", "show Map Blueprint");
            Assert.Contains("World/Early Church/Early Walls", shown);
            Assert.DoesNotContain("World/Later Church/Later Walls", shown);
            Assert.Contains("World/1823 Model/1823 Facade", shown);
            Assert.DoesNotContain("World/404 Model/404 Facade", shown);
            Assert.Contains("Full Model:\\n<size=150%>1823\"", shown);
            Assert.Contains("Tomb Area:\\n<size=150%>604\"", shown);
            Assert.Contains("Map Background: pos=(0.00, -10.00, 0.00) rot=(0.00, 0.00, 0.00) renderer=on texture=1823 Background", shown);
            Assert.Contains("Map Overlay: pos=(0.00, -9.90, 0.00) rot=(0.00, 0.00, 0.00) renderer=on texture=Overlay 604CE", shown);
            s.Run("wait 1");
            // By 2.1 s the fade back has ended at full brightness.
            Assert.Equal(1f, Brightness(s), 2);

            // Era 0 shows the 404 model and turns the overlay renderer off.
            s.Run("set " + Timeline + " 0", "wait 1.1");
            shown = s.Run("show World", "show Desktop Canvas/Menus/Time Travel Menu", "show Map Blueprint");
            Assert.Contains("World/404 Model/404 Facade", shown);
            Assert.DoesNotContain("World/1823 Model/1823 Facade", shown);
            Assert.Contains("Full Model:\\n<size=150%>404\"", shown);
            Assert.Contains("texture=404 Background", shown);
            Assert.Contains("Map Overlay: pos=(0.00, -9.90, 0.00) rot=(0.00, 0.00, 0.00) renderer=off", shown);

            // Below this era's ground the map shows what lies beneath.
            s.Run("press RightClick", "release RightClick", "press UpDown -1", "wait 3", "release UpDown", "wait 0.5");
            // Flying down for 3 s takes the rig below y -1.5.
            Assert.True(s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.y) < -1.5f);
            shown = s.Run("show Map Blueprint");
            // Both map textures switch to their Below versions.
            Assert.Contains("texture=404 Background Below", shown);
            Assert.Contains("renderer=on texture=Overlay Below 404CE", shown);

            // Past the last era the slider comes back to it; a newer request replaces a waiting one.
            Assert.Contains("value=6", s.Run("set " + Timeline + " 7", "wait 1.1", "show " + Timeline));
            // A request for 7, past the last era, keeps era 6 and sets the slider back to 6.
            Assert.Equal(6, s.Get(() => TimelineManager.CurrentEra));
            // Request 3, then 5 half a second later: 1.1 s after the first, era 3 never came and
            // era 6 remains; 0.5 s later, 1.1 s after the second, era 5 is active.
            s.Run("set " + Timeline + " 3", "wait 0.5", "set " + Timeline + " 5", "wait 0.6");
            Assert.Equal(6, s.Get(() => TimelineManager.CurrentEra));
            s.Run("wait 0.5");
            Assert.Equal(5, s.Get(() => TimelineManager.CurrentEra));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void TheSliderFollowsEraChangesMadeElsewhere()
    {
        using (var s = new Session())
        {
            // Starts in tour creation with a tour entry open, whose stop entries each carry an era
            // control.
            s.Start("Desktop", "Tour Creation", "Tour Entry(Clone)");
            // Setting the second stop's era to 3 moves the timeline slider to 3 as well.
            s.Run("set Desktop Canvas/Edit Menu/Tour Creation Menu/Entries/Tour Stop Entry(Clone)#2/Era 3", "wait 1.1");
            Assert.Contains("value=3", s.Run("show " + Timeline));
        }
    }

    /// <summary>
    /// The keywords= token from the first line of an object's dump, or empty when there is none.
    /// </summary>
    static string Keywords(Session s, string path) =>
        s.Run("show " + path).Split('\n')[0].Split(' ').FirstOrDefault(p => p.StartsWith("keywords=")) ?? "";

    [Fact]
    public void TheUncertaintyViewCyclesFromEitherMenu()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            const string cycle = "Desktop Canvas/Toolbar/Cycle Uncertainty";
            // Column A starts with the certain keyword.
            Assert.Equal("keywords=_UNCERTAINTY_CERTAIN", Keywords(s, "World/Column A"));

            s.Run("click " + cycle);
            // First click: Material, applied to Column A and Keystone but not to Altar; the button
            // image and the notification follow.
            Assert.Equal("keywords=_UNCERTAINTY_MATERIAL", Keywords(s, "World/Column A"));
            Assert.Equal("keywords=_UNCERTAINTY_CERTAIN", Keywords(s, "World/Altar"));
            Assert.Equal("keywords=_UNCERTAINTY_MATERIAL", Keywords(s, "World/Arch/Keystone"));
            Assert.Contains("image=Uncertainty Material", s.Run("show " + cycle));
            Assert.Contains("Now viewing uncertainty type: Material.", s.Run("show Desktop Canvas/Notification"));

            s.Run("click " + cycle);
            // Second click: Position, on Altar and Arch, with Column A back to certain.
            Assert.Equal("keywords=_UNCERTAINTY_CERTAIN", Keywords(s, "World/Column A"));
            Assert.Equal("keywords=_UNCERTAINTY_POSITION", Keywords(s, "World/Altar"));
            Assert.Equal("keywords=_UNCERTAINTY_POSITION", Keywords(s, "World/Arch"));
            s.Run("click " + cycle);
            // Third click returns everything to certain and the button image to None.
            Assert.Equal("keywords=_UNCERTAINTY_CERTAIN", Keywords(s, "World/Arch"));
            Assert.Contains("image=Uncertainty None", s.Run("show " + cycle));

            // Objects of one group share their seeds; other objects draw their own.
            string[] seeds = s.Get(() => new[] { "Column A", "Column B", "Arch", "Arch/Keystone" }
                .Select(p => GameObject.Find("World/" + p).GetComponent<MeshRenderer>().sharedMaterial)
                .Select(m => m.GetVector("_MatBgColor") + " " + m.GetVector("RandomSeed")).ToArray());
            // Unity prints vectors with spaces, so Split keeps only the opening of the _MatBgColor
            // text: Columns A and B match there but differ overall, while Arch and Keystone are
            // identical.
            Assert.Equal(seeds[0].Split(' ')[0], seeds[1].Split(' ')[0]);
            Assert.NotEqual(seeds[0], seeds[1]);
            Assert.Equal(seeds[2], seeds[3]);

            // In VR the options on the left wrist cycle it, and name it.
            const string options = "XR Rig/Camera Offset/LeftHand Controller/Options Panel/Canvas";
            // After switching to VR, turning the left wrist to rotation 60 shows the options
            // panel, and its button cycles the view to Material.
            s.Run("press ToggleVR", "release ToggleVR", "wait 3.5", "pose XR Rig/Camera Offset/LeftHand Controller -0.2 1.2 0.3 0 0 60", "wait 0.5",
                "xr select " + options + "/Cycle Uncertainty");
            Assert.Equal("keywords=_UNCERTAINTY_MATERIAL", Keywords(s, "World/Column A"));
            string vr = s.Run("show " + options);
            Assert.Contains("Uncertainty Text: text=\"Uncertainty Mode:\\nMaterial\"", vr);
            Assert.Contains("Cycle Uncertainty: image=Uncertainty Material", vr);
            // Five seconds later, a second VR cycle leaves the desktop notification without the
            // Material message.
            Assert.DoesNotContain("Now viewing uncertainty type: Material.", s.Run("wait 5", "xr select " + options + "/Cycle Uncertainty", "show Desktop Canvas/Notification"));

            // A menu that was off shows the view the other one chose.
            Assert.Contains("image=Uncertainty Position", s.Run("press ToggleVR", "release ToggleVR", "wait 1", "show " + cycle));
            // Cycling to None on desktop, then turning the wrist away and back, reopens the VR
            // panel, which shows None.
            s.Run("click " + cycle, "press ToggleVR", "release ToggleVR", "wait 3.5", "pose XR Rig/Camera Offset/LeftHand Controller -0.2 1.2 0.3 0 0 0", "wait 0.5",
                "pose XR Rig/Camera Offset/LeftHand Controller -0.2 1.2 0.3 0 0 60", "wait 0.5");
            Assert.Contains("Uncertainty Mode:\\nNone", s.Run("show " + options));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void TheColourToggleTurnsSaturationOffAndOn()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // Colour off sets saturation to -100 and the button to Color Off; a second click sets
            // it back to 0.
            Assert.Contains("saturation=-100", s.Run("click Desktop Canvas/Toolbar/Color", "show Global Volume"));
            Assert.Contains("image=Color Off on=False", s.Run("show Desktop Canvas/Toolbar/Color"));
            Assert.Contains("saturation=0", s.Run("click Desktop Canvas/Toolbar/Color", "show Global Volume"));

            const string options = "XR Rig/Camera Offset/LeftHand Controller/Options Panel/Canvas";
            // In VR the options panel's Color button turns colour off again and says so in its
            // text and image.
            s.Run("press ToggleVR", "release ToggleVR", "wait 3.5", "pose XR Rig/Camera Offset/LeftHand Controller -0.2 1.2 0.3 0 0 60", "wait 0.5",
                "xr select " + options + "/Color");
            Assert.Contains("saturation=-100", s.Run("show Global Volume"));
            Assert.Contains("Color Text: text=\"Color: Off\"", s.Run("show " + options));
            Assert.Contains("image=Color Off", s.Run("show " + options + "/Color"));
        }
    }
}

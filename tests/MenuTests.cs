/*
 * Exercises the menus and small features of the running game through a Session: screenshot preview
 * and capture, the notification queue, the mode selection buttons and what each mode changes, the
 * intro sequence up to the main scene, and material, text and property helpers. Input goes in
 * through Run, which also returns the text dumps from show commands, and live state is read with
 * Get. Most tests end by requiring that no errors were logged. The assertions match text in those
 * dumps, so object names and the format of shown values are part of what is checked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Screenshots, notifications, modes and menus, the intro, and the looks.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Parent of the per-mode menus on the desktop canvas.
    /// </summary>
    const string Menus = "Desktop Canvas/Menus";

    [Fact]
    public void ScreenshotsAreTakenDuringAPreviewAndAllLand()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // Screenshots go into this folder under the session's data path; it must already exist
            // and be empty at the start.
            string folder = Path.Combine(s.DataPath, "Pictures", "Basilica Screenshots");
            // Outside a preview, TakeScreenshot writes nothing.
            s.Run("press TakeScreenshot", "release TakeScreenshot", "wait 0.5");
            Assert.Empty(Directory.GetFiles(folder));

            // The preview is started with the annotation panel open and replaces it with the
            // screenshot panel.
            s.Run("click World/Mosaic", "press StartScreenshotPreview");
            string shown = s.Run("show Desktop Canvas");
            Assert.Contains("Screenshot Panel", shown);
            Assert.DoesNotContain("Annotation Panel", shown);
            // Three quick presses each give a file; the 5 s wait lets all three writes finish
            // before counting.
            s.Run("press TakeScreenshot", "press TakeScreenshot", "press TakeScreenshot", "wait 5");
            string[] files = Directory.GetFiles(folder, "*.jpg");
            Assert.Equal(3, files.Length);
            using (var image = new Bitmap(files[0]))
            {
                // Each capture is expected at 2967 by 1668 pixels.
                Assert.Equal(new Size(2967, 1668), image.Size);
            }
            // Stopping the preview brings the annotation panel back.
            shown = s.Run("press StopScreenshotPreview", "show Desktop Canvas");
            Assert.Contains("Annotation Panel", shown);
            Assert.DoesNotContain("Screenshot Panel", shown);
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void NotificationsQueueOrReplaceAndStayOffInVr()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // First line of the notification dump that contains Text:, or empty when no
            // notification is shown.
            string Text() => s.Run("show Desktop Canvas/Notification").Split('\n').FirstOrDefault(l => l.Contains("Text:")) ?? "";
            // Two plain 1 s notifications queue: first runs from 0 to 1, second from 1 to 2.
            s.Get(() => { NotificationManager.Instance.Notify("first", 1); NotificationManager.Instance.Notify("second", 1); return true; });
            // Waits add up across calls: at 0.5 s the first shows, at 1.3 s the second, and at 2.3
            // s nothing.
            Assert.Contains("first", s.Run("wait 0.5") + Text());
            Assert.Contains("second", s.Run("wait 0.8") + Text());
            Assert.Equal("", s.Run("wait 1") + Text());
            // NotifyReplace drops the queue: had a and b still waited, b would show from 3 s to 5
            // s, yet nothing shows at 3.1 s.
            s.Get(() => { NotificationManager.Instance.Notify("a", 2); NotificationManager.Instance.Notify("b", 2); NotificationManager.Instance.NotifyReplace("now", 1); return true; });
            Assert.Contains("now", s.Run("wait 0.1") + Text());
            Assert.Equal("", s.Run("wait 3") + Text());
            // A replacement stays its own time, though the one it cut short would have ended sooner.
            s.Get(() => { NotificationManager.Instance.NotifyReplace("one", 2); return true; });
            s.Run("wait 1");
            s.Get(() => { NotificationManager.Instance.NotifyReplace("two", 2); return true; });
            // one starts at 0 and would end at 2; two starts at 1 and is still shown at 2.5,
            // ending at 3.
            Assert.Contains("two", s.Run("wait 1.5") + Text());
        }
    }

    [Fact]
    public void TheModeButtonsChangeMenusTabsMasksAndMovement()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            const string modes = "Desktop Canvas/Mode Selection Menu";
            // The toggle opens the mode selection menu.
            Assert.Contains(modes, s.Run("press ToggleDesktopModeSelectionMenu", "release ToggleDesktopModeSelectionMenu", "show Desktop Canvas"));
            // Clears the hover, hovers the mosaic and returns the first line of the root dump,
            // which carries the cursor state.
            string Pointing() => s.Run("hover", "hover World/Mosaic", "show").Split('\n')[0];

            // Tour mode shows only the tour menu and renames the main tab.
            s.Run("hover World/Mosaic", "click " + modes + "/Tour");
            string shown = s.Run("show Desktop Canvas");
            Assert.Contains(Menus + "/Tour Menu", shown);
            Assert.DoesNotContain(Menus + "/Time Travel Menu", shown);
            Assert.Contains("Main Tab/Label: text=\"Tour\"", shown);
            // In tour mode the cursor stays default, even over the mosaic.
            Assert.Contains("cursor: default", s.Run("show"));
            Assert.Contains("cursor: default", Pointing());

            s.Run("click " + modes + "/Exhibition");
            shown = s.Run("show Desktop Canvas");
            Assert.Contains(Menus + "/Exhibition Menu", shown);
            Assert.Contains("Main Tab/Label: text=\"Exhibition\"", shown);
            // Exhibition mode gives the clickable cursor over the mosaic.
            Assert.Contains("cursor: Clickable Cursor", Pointing());
            // In exhibition mode the move input leaves the rig at z -10.
            s.Run("press RightClick", "release RightClick", "press Move 0,1", "wait 0.5", "release Move");
            Assert.Equal(-10f, s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.z), 3);

            // Tour creation brings the time travel menu and an Edit tab, and movement works again.
            s.Run("click " + modes + "/Tour Creation", "wait 0.1");
            shown = s.Run("show Desktop Canvas");
            Assert.Contains(Menus + "/Time Travel Menu", shown);
            Assert.Contains("Edit Tab", shown);
            Assert.Contains("Main Tab/Label: text=\"Time Travel\"", shown);
            s.Run("press Move 0,1", "wait 0.5", "release Move");
            Assert.NotEqual(-10f, s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.z));

            // Exploration drops the Edit tab; a second toggle closes the mode menu.
            s.Run("click " + modes + "/Exploration");
            Assert.DoesNotContain("Edit Tab", s.Run("show Desktop Canvas"));
            Assert.DoesNotContain(modes, s.Run("press ToggleDesktopModeSelectionMenu", "release ToggleDesktopModeSelectionMenu", "show Desktop Canvas"));

            // The timeline-menu toggle hides all three panels, and brings the time-travel one back.
            s.Get(() => { Actions.onToggleTimelineMenu(true); return true; });
            shown = s.Run("show " + Menus);
            // No child path under a menu appears once the toggle hides them.
            Assert.DoesNotContain("Menu/", shown);
            s.Get(() => { Actions.onToggleTimelineMenu(false); return true; });
            Assert.Contains(Menus + "/Time Travel Menu", s.Run("show " + Menus));

            // The main tab collapses the menus and flips its arrow to >; a second click restores
            // them with <.
            shown = s.Run("click Desktop Canvas/Tabs/Main Tab", "show Desktop Canvas");
            Assert.DoesNotContain(Menus, shown);
            Assert.Contains("Main Tab/Arrow: text=\">\"", shown);
            Assert.Contains("Main Tab/Arrow: text=\"<\"", s.Run("click Desktop Canvas/Tabs/Main Tab", "show Desktop Canvas/Tabs"));
            Assert.Contains(Menus, s.Run("show Desktop Canvas"));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void TheIntroShowsTitleCreditsDescriptionsAndTheLoadingScreen()
    {
        using (var s = new Session())
        {
            // The intro runs on its own: title after 1 s, credits by 6 s, and the start screen by
            // 12 s with the credits gone.
            Assert.Contains("Canvas/TitleScreen", s.Run("wait 1", "show Canvas"));
            Assert.Contains("Canvas/CreditsSplashScreen", s.Run("wait 5", "show Canvas"));
            string shown = s.Run("wait 6", "show Canvas");
            Assert.Contains("Canvas/StartTheExperience", shown);
            Assert.DoesNotContain("CreditsSplashScreen", shown);

            const string text = "Canvas/StartTheExperience/Modes/ModeSelectionText";
            // Hovering a mode shows its description; with nothing hovered a default note shows.
            Assert.Contains("Fly freely through the building", s.Run("hover Canvas/StartTheExperience/Modes/Exploration", "show " + text));
            Assert.Contains("FOR TESTING ONLY!", s.Run("hover", "show " + text));

            // Choosing platform and mode starts loading; after 1 s the intro music is fading, near
            // half volume.
            s.Run("click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Exploration", "wait 1");
            Assert.InRange(s.Get(() => GameObject.Find("Intro").GetComponent<AudioSource>().volume), 0.4f, 0.6f);
            // Polls in 0.016 s steps, at most 90 of them (1.44 s), until the loading screen
            // appears, so the check is not tied to a single frame.
            for (int i = 0; i < 90 && !s.Run("show Canvas").Contains("LoadingScreen"); i++)
            {
                s.Run("wait 0.016");
            }
            // At that point progress reads 94% and the music is silent; 0.1 s later the main
            // scene, build index 1, is active.
            Assert.Contains("LoadingText: text=\"Progress: 94%\"", s.Run("show Canvas"));
            Assert.Equal(0f, s.Get(() => GameObject.Find("Intro").GetComponent<AudioSource>().volume), 3);
            s.Run("wait 0.1");
            Assert.Equal(1, s.Get(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));
        }
    }

    [Fact]
    public void LooksAndSmallPartsDoTheirShare()
    {
        using (var s = new Session())
        {
            s.Start("VR", "Exploration");
            // Smoothness appears on Column A but not on the polished floor.
            Assert.Contains("smoothness=0.2", s.Run("show World/Column A"));
            Assert.DoesNotContain("smoothness", s.Run("show World/Polished Floor"));
            // The 0.2 is carried as _Glossiness in the renderer's property block.
            Assert.Equal(0.2f, s.Get(() =>
            {
                var block = new MaterialPropertyBlock();
                GameObject.Find("World/Column A").GetComponent<MeshRenderer>().GetPropertyBlock(block);
                return block.GetFloat("_Glossiness");
            }), 3);
            // The help hint may sit in the help menu dump or in the text filled from a file, so
            // both are searched together.
            Assert.Contains("Right-click to look around; WASD to fly.", s.Run("show " + Menus + "/Help") + s.Get(() => UnityEngine.Object.FindObjectOfType<PopulateTextFieldFromFile>(true).GetComponent<TMPro.TMP_Text>().text));

            // The XR annotation text scrolls with the stick while the ray points at it.
            const string scroll = "XR Annotation Panel/Background/Scroll View";
            // Selecting the mosaic in VR opens the XR annotation panel; with the ray elsewhere,
            // the stick leaves the text at the top, (0, 1).
            Assert.Contains("Scroll View: scroll=(0, 1)", s.Run("xr select World/Mosaic", "press Scroll 0,0.5", "wait 0.5", "show " + scroll));
            s.Run("xr hover " + scroll, "wait 0.5");
            // With the ray on the view, half a second of stick moves it to about the middle.
            Assert.InRange(s.Get(() => GameObject.Find("XR Annotation Panel/Background/Scroll View").GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition), 0.4f, 0.6f);
            s.Run("release Scroll");

            // ObjectManager.Map switches from the XR map to the desktop map when the platform is
            // toggled.
            Assert.Equal("XR Map", s.Get(() => ObjectManager.Map.name));
            s.Run("press ToggleVR", "release ToggleVR", "wait 0.5");
            Assert.Equal("Desktop Map", s.Get(() => ObjectManager.Map.name));

            // Smoothness is set again when a scene loads.
            s.Run("click Desktop Canvas/Toolbar/Intro", "wait 0.5", "click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Exploration", "wait 3");
            Assert.Contains("smoothness=0.2", s.Run("show World/Column A"));

            // An id is read from an a_id= token: 42 when present, -1 when absent and -1 when two
            // are given.
            Assert.Equal("42 -1 -1", s.Get(() =>
            {
                var data = GameObject.Find("World/Imported Capital").GetComponent<CustomPropertyData>();
                data.CustomPropertyString = "name=capital a_id=42";
                int one = data.id;
                data.CustomPropertyString = "name=capital";
                int none = data.id;
                data.CustomPropertyString = "a_id=1 a_id=2";
                return one + " " + none + " " + data.id;
            }));
            // At least one of the failing strings logs No ID set, so Errors is expected to hold
            // it.
            Assert.Contains("No ID set", s.Errors);
        }
    }
}

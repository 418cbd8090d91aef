/*
 * Drives the desktop platform through a command-driven Session. Each test starts the experience,
 * sends text commands such as hover, click, scroll, press, look and wait through Run, and checks
 * either the text Run returns or values read from the scene through Get. Together the tests cover
 * the cursor over annotated objects, the annotation panel and its image viewer, image zoom on the
 * desktop and XR panels, right-click look and flying, the look hint and tooltips. Each test owns
 * its Session in a using block, and several end by requiring Errors to be empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Annotations, pointing, image zoom, movement and tooltips on the desktop.
/// </summary>
public class DesktopTests
{
    const string Panel = "Desktop Canvas/Annotation Panel";
    const string Viewer = Panel + "/Background/ImageContainer/Image Viewer";

    /// <summary>
    /// The cursor state is the first line of a bare show, which the assertions expect to hold
    /// entries such as "cursor: default" or "visible=False, lock=Locked".
    /// </summary>
    static string Cursor(Session s) => s.Run("show").Split('\n')[0];

    [Fact]
    public void PointingAndClickingAnAnnotatedObjectOpensItsAnnotation()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // Each hover result is joined with the cursor line, so the name may appear in either.
            // The mosaic gives the clickable cursor, the inscription gives the info cursor and the
            // fresco gives none.
            Assert.Contains("cursor: Clickable Cursor", s.Run("hover World/Mosaic") + Cursor(s));
            Assert.Contains("cursor: Info Cursor", s.Run("hover World/Inscription") + Cursor(s));
            Assert.Contains("cursor: default", s.Run("hover World/Fresco") + Cursor(s));
            s.Run("hover World/Mosaic");
            // Moving from an annotated object onto a toolbar button puts the default cursor back.
            Assert.Contains("cursor: default", s.Run("hover Desktop Canvas/Toolbar/Intro") + Cursor(s));

            s.Run("click World/Mosaic");
            string panel = s.Run("show " + Panel);
            // The panel text is built from an uppercase title, the body, and then Bibliography,
            // Certainty and Chronology sections, each under an uppercase heading and separated by
            // blank lines.
            Assert.Contains("Content: text=\"<uppercase>Apse Mosaic</uppercase>\\n\\nA mosaic of glass tesserae in the apse.\\n\\nIt was restored twice, in 1600 and in 1823." +
                "\\n\\n<uppercase>Bibliography</uppercase>\\nSurvey of the Apse, 1901.\\n\\n<uppercase>Certainty</uppercase>\\nThe lower band is a reconstruction." +
                "\\n\\n<uppercase>Chronology</uppercase>\\nLaid about 604; restored 1600 and 1823.\"", panel);
            Assert.Contains("Caption: text=\"Fig. 1 of 2: The whole apse\"", panel);
            Assert.Contains("AnnotationImage: image=Mosaic Whole", panel);
            Assert.Contains("keywords=_EMISSION", s.Run("show World/Mosaic"));
            // The two images wrap around: Next from the second goes back to the first, and
            // Previous from the first goes to the second.
            Assert.Contains("Fig. 2 of 2: A detail of the border", s.Run("click " + Viewer + "/Next", "show " + Viewer + "/Caption"));
            Assert.Contains("Fig. 1 of 2", s.Run("click " + Viewer + "/Next", "show " + Viewer + "/Caption"));
            Assert.Contains("Fig. 2 of 2", s.Run("click " + Viewer + "/Previous", "show " + Viewer + "/Caption"));

            s.Run("click " + Panel + "/Background/Close");
            Assert.DoesNotContain(Panel, s.Run("show Desktop Canvas"));
            Assert.DoesNotContain("_EMISSION", s.Run("show World/Mosaic"));
            // Closing must also clear the manager's current annotation, not just hide the panel,
            // and it removes the mosaic's emission keyword.
            Assert.False(s.Get(() => Object.FindObjectOfType<AnnotationManager>().currentAnnotation != null));

            // Seen from the side, past its glass, the fresco's short annotation leaves out the blank
            // sections and the image area.
            s.Run("pose Desktop Rig 2.5 1.6 -3 0 -90 0", "click World/Fresco");
            panel = s.Run("show " + Panel);
            Assert.Contains("Content: text=\"<uppercase>Fresco</uppercase>\\n\\nA fresco behind protective glass.\"", panel);
            Assert.DoesNotContain("ImageContainer", panel);
            s.Run("click " + Panel + "/Background/Close");

            // Objects with no Annotation sit on a layer no mode's mask holds; selected, they tell so.
            s.Get(() => { DesktopSelectionManager.SelectEnter(GameObject.Find("World/Plain Stone"), null); return true; });
            // SelectEnter is called directly with a null second argument because a click cannot
            // reach the stone. The fallback text then shows with no image area.
            Assert.Contains("No annotation has been assigned to this object.", s.Run("show " + Panel));
            Assert.DoesNotContain("ImageContainer", s.Run("show " + Panel));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void InTourModeNothingIsSelectable()
    {
        using (var s = new Session())
        {
            TourFiles.WriteThree(s.DataPath);
            string list = s.Run("wait 12", "click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Guided Tours",
                "show Canvas/StartTheExperience/SelectATourMenu");
            // A right-click locks the cursor, the look turns the view, and a second right-click
            // frees the pointer before the mosaic is hovered and clicked.
            s.Run("click " + TourFiles.Entry(list, "Walk Three") + "/Start", "wait 4", "press RightClick", "release RightClick", "look -300 0", "press RightClick", "release RightClick");
            s.Run("hover World/Mosaic", "click World/Mosaic");
            // In a guided tour, clicking an annotated object neither opens the panel nor changes
            // the cursor.
            Assert.DoesNotContain(Panel, s.Run("show Desktop Canvas"));
            Assert.Contains("cursor: default", Cursor(s));
        }
    }

    [Fact]
    public void TheAnnotationImagesZoomWithinTheirLimits()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            s.Run("click World/Mosaic");
            const string image = Viewer + "/Viewport/AnnotationImage";
            float Scale() => s.Get(() => GameObject.Find("Desktop Canvas/Annotation Panel/Background/ImageContainer/Image Viewer/Viewport/AnnotationImage").transform.localScale.x);
            s.Run("scroll " + image + " 120", "wait 1");
            // Zoom is read through the image's local x scale after a one-second wait. One notch of
            // 120 takes it from 1 to 2.2, and 1200 would go far past that, so the scale stops at
            // 5.
            Assert.Equal(2.2f, Scale(), 2);
            s.Run("scroll " + image + " 1200", "wait 1");
            Assert.Equal(5f, Scale(), 2);
            s.Run("click " + Viewer + "/Next");
            // Changing image resets the zoom to 1, and scrolling out from 1 stays at 1, so 1 is
            // the floor.
            Assert.Equal(1f, Scale(), 2);
            s.Run("scroll " + image + " -120", "wait 1");
            Assert.Equal(1f, Scale(), 2);
            // Notches in quick succession add up.
            s.Run("scroll " + image + " 120", "scroll " + image + " 120", "wait 1");
            // Two quick notches add up: 1 + 2 × 1.2 = 3.4.
            Assert.Equal(3.4f, Scale(), 2);

            // The XR panel's image pans with a drag and zooms about the pointer, back to rest at the bottom.
            s.Run("click " + Panel + "/Background/Close", "press ToggleVR", "release ToggleVR", "wait 3.5", "xr select World/Mosaic");
            const string content = "XR Annotation Panel/Background/ImageContainer/Image Viewer/Image Content";
            string Pose() => s.Get(() => { Transform t = GameObject.Find("XR Annotation Panel/Background/ImageContainer/Image Viewer/Image Content").transform; return t.localPosition + " " + t.localScale; });
            string rest = Pose();
            s.Run("drag " + content + " 10 0");
            // Pose joins local position and local scale into one string, so Contains can match
            // either. Here a drag of 10 by 0 leaves the content at x 3.
            Assert.Contains("(3.00, 0.00, 0.00)", Pose());
            s.Run("scroll " + content + " 20", "scroll " + content + " 20");
            Assert.Contains("(2.60, 2.60, 2.60)", Pose());
            for (int i = 0; i < 10; i++)
            {
                s.Run("scroll " + content + " 100");
            }
            // Ten scrolls of 100 would pass any low limit, so this checks that the XR zoom has a
            // ceiling below 6.
            Assert.True(s.Get(() => GameObject.Find("XR Annotation Panel/Background/ImageContainer/Image Viewer/Image Content").transform.localScale.x) < 6f);
            s.Run("scroll " + content + " -100", "scroll " + content + " -100");
            Assert.Contains("(1.00, 1.55, 1.00)", Pose());
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void RightClickLooksAndTheMovementActionsFly()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            float Z() => s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.z);
            // The rig starts at z -10, and Move changes nothing until a right-click has locked the
            // cursor.
            Assert.Equal(-10f, Z(), 2);
            s.Run("press Move 0,1", "wait 0.5", "release Move");
            Assert.Equal(-10f, Z(), 2);

            Assert.Contains("visible=False, lock=Locked", s.Run("press RightClick", "release RightClick") + Cursor(s));
            s.Run("look 0 -100");
            Assert.True(s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.eulerAngles.x) > 5f);
            s.Run("look 0 100");
            s.Run("press Move 0,1", "wait 0.5");
            // Adding 10 turns z into distance flown. The second half-second must cover more than
            // the first, which shows the speed builds up.
            float slow = Z() + 10;
            s.Run("wait 0.5", "release Move");
            float slowEnd = Z() + 10;
            Assert.True(slowEnd - slow > slow, "speeds up gradually");
            s.Run("press SpeedUp", "release SpeedUp", "press Move 0,1", "wait 0.5", "release Move");
            // With speed-up on, half a second alone covers more than 4 units.
            Assert.True(Z() + 10 - slowEnd > 4f, "at once with speed-up");

            // Starting to move gives the map back to following.
            s.Run("drag Desktop Canvas/Desktop Map 50 0");
            // Dragging the map sets the static ManualOverrideActive flag. A bare hover takes the
            // pointer off the map, and Move then clears the flag.
            Assert.True(s.Get(() => MapManager.ManualOverrideActive));
            s.Run("hover", "press Move 0,1", "wait 0.1");
            Assert.False(s.Get(() => MapManager.ManualOverrideActive));
            s.Run("release Move");

            // Pointing at the map stops flying; leaving it resumes.
            float before = Z();
            s.Run("hover Desktop Canvas/Desktop Map", "press Move 0,1", "wait 0.5", "release Move");
            // With the pointer over the map, Move leaves z unchanged to three decimals.
            Assert.Equal(before, Z(), 3);
            s.Run("hover", "press Move 0,1", "wait 0.5", "release Move");
            Assert.NotEqual(before, Z());
            Assert.Contains("visible=True, lock=None", s.Run("press RightClick", "release RightClick") + Cursor(s));
        }
    }

    [Fact]
    public void WithoutARightClickTheLookHintShows()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // The two cases use separate sessions: with no right-click the hint appears within ten
            // seconds, and with one it never does.
            Assert.Contains("Right-click and drag to look around", s.Run("wait 10", "show Desktop Canvas/Notification"));
        }
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            Assert.DoesNotContain("Right-click", s.Run("press RightClick", "release RightClick", "wait 10", "show Desktop Canvas/Notification"));
        }
    }

    [Fact]
    public void TooltipsShowByThePointerAfterTheirWait()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            const string tip = "Desktop Canvas/Tooltip";
            s.Run("hover Desktop Canvas/Toolbar/Cycle Uncertainty", "wait 0.3");
            // The tip is absent at 0.3 seconds and present by 0.6, so its delay lies between the
            // two. Hovering off removes it without waiting.
            Assert.DoesNotContain(tip, s.Run("show Desktop Canvas"));
            Assert.Contains("text=\"Cycle the uncertainty view\"", s.Run("wait 0.3", "show " + tip));
            Assert.Equal("(780.00, 1040.00, 0.00)", s.Get(() => GameObject.Find("Desktop Canvas/Tooltip").transform.position.ToString()));
            Assert.DoesNotContain(tip, s.Run("hover", "show Desktop Canvas"));

            s.Run("hover Desktop Canvas/Desktop Map/Recenter", "wait 0.6");
            // The Recenter tip's x plus its width must not pass Screen.width, so the tip stays
            // inside the screen.
            Assert.True(s.Get(() => GameObject.Find("Desktop Canvas/Tooltip").transform.position.x + ((RectTransform)GameObject.Find("Desktop Canvas/Tooltip").transform).sizeDelta.x) <= Screen.width);

            // World objects carry tooltips too. Moving onto the mosaic hides the inscription's tip
            // at once.
            Assert.Contains("An inscription from the founding", s.Run("hover World/Inscription", "wait 0.6", "show " + tip));
            Assert.DoesNotContain(tip, s.Run("hover World/Mosaic", "show Desktop Canvas"));
        }
    }
}

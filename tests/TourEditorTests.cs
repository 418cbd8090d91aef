/*
 * Drives the running program through Session command strings such as click, type, set, press, wait
 * and show. With them it builds a tour stop by stop, moves, toggles, deletes and relocates rows,
 * saves the tour and plays it back in a second session. It also edits a saved tour and records,
 * trims and deletes narration. Titles reads the editor's rows and TourOrder reads the tour's own
 * stop list, so a test can check that a move made in the menu reaches the model. The waits after
 * timeline, teleport and save actions give those actions time to finish before the next assertion
 * reads state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Creating and editing tours, and recording narration.
/// </summary>
public class TourEditorTests
{
    /// <summary>
    /// Editor prefixes every tour-editor control path. Row addresses the first cloned stop entry,
    /// and a "#2" suffix addresses the second, as the reordering assertions below show.
    /// </summary>
    const string Editor = "Desktop Canvas/Edit Menu/Tour Creation Menu";
    const string Row = Editor + "/Entries/Tour Stop Entry(Clone)";
    const string Audio = "Desktop Canvas/Edit Menu/Audio Creation Menu";

    /// <summary>
    /// Starts from any one entry and collects all entries under its parent in hierarchy order,
    /// which is the order the rows appear in the editor.
    /// </summary>
    static string[] Titles(Session s) => s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().transform.parent.GetComponentsInChildren<TourCreationMenuEntry>()
        .Select(e => e.tourStop.title).ToArray());

    /// <summary>
    /// Reads the order from the tour's tourStops list instead of the rows, so it reflects the model
    /// and not only the menu.
    /// </summary>
    static string[] TourOrder(Session s) => s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.tour.tourStops.Select(t => t.title).ToArray());

    /// <summary>
    /// Holds the Move action at 0,1 for the given seconds and then releases it, so the rig ends at
    /// a different position.
    /// </summary>
    static void Fly(Session s, float seconds) => s.Run("press Move 0,1", "wait " + seconds, "release Move");

    /// <summary>
    /// Waits for the intro, picks Desktop and Tour Creation, and presses Create. After a 3.5 s load
    /// it clicks the right mouse button once before any editor control is used.
    /// </summary>
    static void OpenNewTour(Session s) =>
        s.Run("wait 12", "click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Tour Creation",
            "click Canvas/StartTheExperience/SelectATourMenu/Create", "wait 3.5", "press RightClick", "release RightClick");

    /// <summary>
    /// The session's data path is kept in data outside the first using block, so the second Session
    /// can reopen the same folder and find the saved tour.
    /// </summary>
    [Fact]
    public void ANewTourIsBuiltStopByStopSavedAndPlayedInItsOrder()
    {
        string data;
        using (var s = new Session())
        {
            data = s.DataPath;
            OpenNewTour(s);
            // A freshly created tour starts with the title "New Tour".
            Assert.Contains("field=\"New Tour\"", s.Run("show " + Editor + "/Title"));
            // The title, era 2 and one uncertainty cycle are set before the first Create Stop.
            // Stop #1 therefore records era 2 (shown as option=2), Material uncertainty and the
            // rig position read next.
            s.Run("type " + Editor + "/Title My Walk", "set Desktop Canvas/Menus/Time Travel Menu/Timeline 2", "wait 1.2",
                "click Desktop Canvas/Toolbar/Cycle Uncertainty", "click " + Editor + "/Create Stop");
            string first = s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.ToString());
            Fly(s, 1);
            s.Run("set Desktop Canvas/Menus/Time Travel Menu/Timeline 4", "wait 1.2", "click " + Editor + "/Create Stop");
            Fly(s, 1);
            s.Run("click " + Editor + "/Create Stop", "wait 0.1");
            // Default titles number the stops in order of creation, and each stop adds one map
            // marker, three in all.
            Assert.Equal(new[] { "Stop #1", "Stop #2", "Stop #3" }, Titles(s));
            Assert.Contains("option=2 of", s.Run("show " + Row + "/Era"));
            Assert.Equal(first, s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.transform.position.ToString()));
            Assert.Equal(UncertaintyType.Material, s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.uncertaintyType));
            Assert.Equal(3, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>().Length));

            // Rows: title, up and down, active, delete, era, set location, teleport.
            s.Run("type " + Row + "#2/Title Altar", "click " + Row + "#2/Buttons/Up", "wait 0.1");
            // Moving the second row up swaps it with the first, and the tour's list follows, so
            // the menu and the model agree.
            Assert.Equal(new[] { "Altar", "Stop #1", "Stop #3" }, Titles(s));
            Assert.Equal(Titles(s), TourOrder(s));
            // The plain Row is now Altar, and Down returns it to second place. Active then toggles
            // the new first row, Stop #1, so tourStops[0] becomes inactive.
            s.Run("click " + Row + "/Buttons/Down", "click " + Row + "/Active", "wait 0.1");
            Assert.Equal(new[] { "Stop #1", "Altar", "Stop #3" }, TourOrder(s));
            Assert.False(s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.tour.tourStops[0].active));
            // Delete on the first row removes Stop #1 from both the rows and the tour.
            s.Run("click " + Row + "/Buttons/Delete", "wait 0.1");
            Assert.Equal(new[] { "Altar", "Stop #3" }, Titles(s));
            Assert.Equal(Titles(s), TourOrder(s));

            // Changing a row's era drop-down moves the timeline to era 5. Go To Era on row 2, Stop
            // #3, which was created at era 4, brings it back to 4.
            s.Run("set " + Row + "/Era 5", "wait 1.2");
            Assert.Equal(5, s.Get(() => TimelineManager.CurrentEra));
            s.Run("click " + Row + "#2/Buttons/Go To Era", "wait 1.2");
            Assert.Equal(4, s.Get(() => TimelineManager.CurrentEra));
            // Set Location first shows a Confirm prompt. No closes it without changes, and Yes
            // stores the current era 4 and position, which also updates the drop-down.
            Assert.Contains("Confirm", s.Run("click " + Row + "/Buttons/Set Location", "show " + Row));
            Assert.DoesNotContain("Confirm", s.Run("click " + Row + "/Confirm/No", "show " + Row));
            s.Run("click " + Row + "/Buttons/Set Location", "click " + Row + "/Confirm/Yes");
            Assert.Equal(4, s.Get(() => (int)Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.era));
            Assert.Contains("option=4 of", s.Run("show " + Row + "/Era"));
            // The rig has not moved since Set Location, so here is the stored stop position.
            // Flying away and then pressing Teleport must land exactly on it.
            string here = s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.ToString());
            Fly(s, 1);
            Assert.NotEqual(here, s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.ToString()));
            s.Run("click " + Row + "/Buttons/Teleport", "wait 1.2");
            Assert.Equal(here, s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.ToString()));

            // Save creates exactly one folder under tours, and its tour.json holds the typed
            // title. The assertions also require the rows to be unchanged and the folder name to
            // differ from the in-memory tour id.
            s.Run("click " + Editor + "/Save", "wait 0.1");
            string folder = Directory.GetDirectories(Path.Combine(data, "tours")).Single();
            Assert.Contains("\"title\":\"My Walk\"", File.ReadAllText(Path.Combine(folder, "tour.json")));
            Assert.Equal(new[] { "Altar", "Stop #3" }, Titles(s));
            Assert.NotEqual(Path.GetFileName(folder), s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.tour.id));
        }
        // In Guided Tours the saved tour is listed by title, and TourFiles.Entry turns that title
        // into the entry's path for clicking Start.
        using (var s = new Session(data))
        {
            string list = s.Run("wait 12", "click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Guided Tours",
                "show Canvas/StartTheExperience/SelectATourMenu");
            s.Run("click " + TourFiles.Entry(list, "My Walk") + "/Start", "wait 4");
            // The Stop panel shows the upper-cased tour title, a newline and then the first active
            // stop; "\\n" matches the escaped newline in the shown text. Next moves on to Stop #3.
            Assert.Contains("MY WALK\\nAltar", s.Run("show Desktop Canvas/Menus/Tour Menu/Stop"));
            Assert.Contains("Stop #3", s.Run("click Desktop Canvas/Menus/Tour Menu/Next", "wait 1.2", "show Desktop Canvas/Menus/Tour Menu/Stop"));
        }
    }

    [Fact]
    public void EditingASavedTourReplacesItsFolderOnSave()
    {
        using (var s = new Session())
        {
            // Walk Three is written with Door, an inactive Gate and Apse, and Door and Apse have
            // narration files.
            TourFiles.WriteThree(s.DataPath);
            string list = s.Run("wait 12", "click Canvas/StartTheExperience/Platform/Desktop", "click Canvas/StartTheExperience/Modes/Tour Creation",
                "show Canvas/StartTheExperience/SelectATourMenu");
            // In Tour Creation mode, Start opens the saved tour in the editor, and its rows keep
            // the file order.
            s.Run("click " + TourFiles.Entry(list, "Walk Three") + "/Start", "wait 3.5");
            Assert.Equal(new[] { "Door", "Gate", "Apse" }, Titles(s));
            Assert.Contains("on=False", s.Run("show " + Row + "#2/Active"));
            // Only markers belonging to the opened tour are counted, so markers from any other
            // tour cannot change the count of three.
            Assert.Equal(3, s.Get(() => Object.FindObjectsOfType<UnityEngine.XR.Interaction.Toolkit.MapMarkerInteractable>()
                .Count(m => m.tourStop.tour == Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.tour)));
            // The saved narration seeks, each time the recording menu opens.
            s.Run("click " + Row + "/Buttons/Audio", "set " + Audio + "/Playback 0.5");
            // The time is compared to two decimal places. Reopening the menu and seeking to 1
            // shows that the seek works on every opening, not only the first.
            Assert.Equal(0.5f, s.Get(() => Object.FindObjectOfType<AudioCreationMenu>().GetComponent<AudioSource>().time), 2);
            s.Run("click " + Audio + "/Quit", "click " + Row + "/Buttons/Audio", "set " + Audio + "/Playback 1");
            Assert.Equal(1f, s.Get(() => Object.FindObjectOfType<AudioCreationMenu>().GetComponent<AudioSource>().time), 2);
            s.Run("click " + Audio + "/Quit");
            // Renaming and saving removes the old walk3 folder and leaves a single new folder.
            // That folder holds both narrations, from Door and Apse.
            s.Run("type " + Editor + "/Title Walk Four", "click " + Editor + "/Save", "wait 0.1");
            Assert.False(Directory.Exists(Path.Combine(s.DataPath, "tours", "walk3")));
            string folder = Directory.GetDirectories(Path.Combine(s.DataPath, "tours")).Single();
            Assert.Contains("Walk Four", File.ReadAllText(Path.Combine(folder, "tour.json")));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "narrations")).Length);
            // The loaded tours are expected in this key order: the two built-in tours, then the
            // new folder's name, which is also the tour's key.
            Assert.Equal(new[] { "built-in-highlights", "built-in-wrist-map", Path.GetFileName(folder) }, s.Get(() => CentralHandler.tours.Keys.ToArray()));
        }
    }

    [Fact]
    public void NarrationIsRecordedTrimmedPlayedAndSavedWithTheTour()
    {
        string data;
        using (var s = new Session())
        {
            data = s.DataPath;
            OpenNewTour(s);
            // Opening Audio on a row hides the tour editor from the Edit Menu until the recording
            // menu closes.
            s.Run("click " + Editor + "/Create Stop", "wait 0.1", "click " + Row + "/Buttons/Audio");
            Assert.DoesNotContain(Editor, s.Run("show Desktop Canvas/Edit Menu"));
            // While recording, the Record button shows the Stop Recording image. Pressing it again
            // after 2 s ends the take.
            Assert.Contains("image=Stop Recording", s.Run("click " + Audio + "/Record", "wait 2", "show " + Audio + "/Record"));
            s.Run("click " + Audio + "/Record", "wait 0.1");
            // The new take reports a total of 0:02, and the playback slider starts at 0.
            string shown = s.Run("show " + Audio);
            Assert.Contains("Total Time: text=\"0:02\"", shown);
            Assert.Contains("Playback: value=0", shown);

            // A new take seeks before its first play, and plays from there.
            s.Run("set " + Audio + "/Playback 0.5", "click " + Audio + "/Play Pause", "wait 1.2");
            // Playback values are in seconds. Seeking to 0.5 and playing for 1.2 s gives 0.5 + 1.2
            // = 1.7, which lies within 1.6–1.8 and shows as 0:01. The slider cannot be used while
            // playing.
            Assert.Contains("Current Time: text=\"0:01\"", s.Run("show " + Audio));
            Assert.InRange(s.Get(() => Object.FindObjectOfType<AudioCreationMenu>().GetComponent<AudioSource>().time), 1.6f, 1.8f);
            Assert.Contains("interactable=False", s.Run("show " + Audio + "/Playback"));
            // After pausing, the slider works again and seeks exactly to 0.5.
            s.Run("click " + Audio + "/Play Pause", "set " + Audio + "/Playback 0.5");
            Assert.Equal(0.5f, s.Get(() => Object.FindObjectOfType<AudioCreationMenu>().GetComponent<AudioSource>().time), 2);

            // Save And Quit brings the tour editor back and stores the take on the stop. Its
            // length is about 2 s, taken from the 2 s recording.
            s.Run("click " + Audio + "/Save And Quit", "wait 0.1");
            Assert.Contains(Editor, s.Run("show Desktop Canvas/Edit Menu"));
            float length = s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.narration.length);
            Assert.InRange(length, 2f, 2.1f);

            // Recording over the saved take does not seek with the recording's progress.
            Assert.DoesNotContain("clip=Microphone", s.Run("click " + Row + "/Buttons/Audio", "click " + Audio + "/Record", "wait 1", "show " + Audio));
            s.Run("click " + Audio + "/Record", "click " + Audio + "/Quit", "wait 0.1");
            Assert.Equal(length, s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.narration.length));
            // The tour is saved while the narration still exists. Delete And Quit then clears it
            // in memory only, so the wav file stays on disk.
            s.Run("click " + Editor + "/Save", "wait 0.1");
            s.Run("click " + Row + "/Buttons/Audio", "click " + Audio + "/Delete And Quit", "wait 0.1");
            Assert.Null(s.Get(() => Object.FindObjectOfType<TourCreationMenuEntry>().tourStop.narration));

            // Exactly one narration file exists in the single saved tour folder, and it is a .wav.
            string wav = Directory.GetFiles(Path.Combine(Directory.GetDirectories(Path.Combine(data, "tours")).Single(), "narrations")).Single();
            Assert.Equal(".wav", Path.GetExtension(wav));
            using (var s2 = new Session(data))
            {
                s2.Run("wait 0.1");
                // A new session on the same data loads the only non-hardcoded tour, and its first
                // stop's narration length matches the saved one to three decimals.
                Assert.Equal(length, s2.Get(() => CentralHandler.tours.Values.Single(t => !t.hardcoded).tourStops[0].narration.length), 3);
            }
        }
    }
}

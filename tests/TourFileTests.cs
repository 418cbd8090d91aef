/*
 * Checks tours kept on disk through the intro's tour list. It covers loading at start, filtering
 * by mode and platform, renaming, deleting behind a question, sharing as a zip, importing archives
 * and hardcoding. Fixtures come from TourFiles. File panels are replaced by AnswerBrowser through
 * StandaloneFileBrowser.PlatformWrapper, so Share and Import receive a fixed path without any
 * dialog. Each test checks both the shown menu text and the files or CentralHandler.tours behind
 * it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SFB;
using Xunit;

/// <summary>
/// Tours on disk and the intro's tour list.
/// </summary>
public class TourFileTests
{
    const string Menu = "Canvas/StartTheExperience/SelectATourMenu";
    const string Modes = "Canvas/StartTheExperience/Modes/";

    /// <summary>
    /// Waits for the intro, picks the platform and mode, and returns the tour menu's shown text,
    /// which TourFiles.Entry and Entries then parse.
    /// </summary>
    static string OpenList(Session s, string platform, string mode) =>
        s.Run("wait 12", "click Canvas/StartTheExperience/Platform/" + platform, "click " + Modes + mode, "show " + Menu);

    /// <summary>
    /// Answers every file panel with the path it was given; an empty path is a cancelled panel.
    /// </summary>
    sealed class AnswerBrowser : IStandaloneFileBrowser
    {
        /// <summary>
        /// The path that every panel returns, fixed when the browser is built.
        /// </summary>
        readonly string answer;

        public AnswerBrowser(string answer)
        {
            this.answer = answer;
        }

        /// <summary>
        /// An empty answer gives a zero-length array, as a cancelled open panel would. Any other
        /// answer gives one path, and multiselect is ignored.
        /// </summary>
        public string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect) =>
            answer == "" ? new string[0] : new[] { answer };

        /// <summary>
        /// Returns the answer as it is, so an empty string stands for a cancelled save panel.
        /// </summary>
        public string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions) => answer;

        /// <summary>
        /// The other panel kinds throw, so if the program uses one, the test fails loudly instead
        /// of getting an answer.
        /// </summary>
        public string[] OpenFolderPanel(string title, string directory, bool multiselect) => throw new NotSupportedException();
        public void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb) => throw new NotSupportedException();
        public void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb) => throw new NotSupportedException();
        public void SaveFilePanelAsync(string title, string directory, string defaultName, ExtensionFilter[] extensions, Action<string> cb) => throw new NotSupportedException();
    }

    /// <summary>
    /// Installs the browser inside the program, passing path as Get's argument. The true is only a
    /// value for Get to return.
    /// </summary>
    static void Answer(Session s, string path) =>
        s.Get(p => { StandaloneFileBrowser.PlatformWrapper = new AnswerBrowser(p); return true; }, path);

    [Fact]
    public void SavedToursLoadAtStartWithTheirNarrations()
    {
        using (var s = new Session())
        {
            TourFiles.WriteTwo(s.DataPath);
            string list = OpenList(s, "VR", "Guided Tours");
            // The VR list holds both disk tours and two built-in ones. Both sides are sorted, so
            // the order in which the list shows them is not checked.
            Assert.Equal(new[] { "Highlights Tour", "Walk", "Headset Walk", "Wrist Map Tour" }.OrderBy(t => t), TourFiles.Entries(list).OrderBy(t => t));
            // Stop w1 carries its 1.5 s fixture narration and w2, written without one, has none.
            // No errors are logged while loading.
            Assert.Equal(1.5f, s.Get(() => CentralHandler.tours["walk"].tourStops.First(t => t.id == "w1").narration.length), 3);
            Assert.Null(s.Get(() => CentralHandler.tours["walk"].tourStops.First(t => t.id == "w2").narration));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void TheListFitsModeAndPlatform()
    {
        using (var s = new Session())
        {
            TourFiles.WriteTwo(s.DataPath);
            string guided = OpenList(s, "Desktop", "Guided Tours");
            // On Desktop, the tour written with presentation target 2 is left out. Guided mode
            // shows the Select A Tour heading, no Create button and Play images.
            Assert.Equal(new[] { "Highlights Tour", "Walk" }, TourFiles.Entries(guided).OrderBy(t => t));
            Assert.Contains("Select A Tour", guided);
            Assert.DoesNotContain(Menu + "/Create", guided);
            Assert.Contains("/Start: image=Play", guided);
            // The open list follows a change of platform.
            Assert.Contains("Headset Walk", s.Run("click Canvas/StartTheExperience/Platform/VR", "show " + Menu));
            Assert.DoesNotContain("Headset Walk", s.Run("click Canvas/StartTheExperience/Platform/Desktop", "show " + Menu));

            // Tour Creation mode shows Edit A Tour, a Create button and Edit images. The built-in
            // title cannot be edited, and only the one disk tour shown on Desktop gets Delete and
            // Share.
            string editing = s.Run("click " + Menu + "/Back", "click " + Modes + "Tour Creation", "show " + Menu);
            Assert.Contains("Edit A Tour", editing);
            Assert.Contains(Menu + "/Create:", editing);
            Assert.Contains("/Start: image=Edit", editing);
            Assert.Contains("field=\"Highlights Tour\" interactable=False", editing);
            Assert.Equal(1, editing.Split('\n').Count(l => l.Contains("/Delete: ")));
            Assert.Equal(1, editing.Split('\n').Count(l => l.Contains("/Share: ")));

            // The entry path is the text before "/Title". Start opens Walk as CentralHandler.tour
            // and loads the scene with build index 1.
            string entry = editing.Split('\n').First(l => l.Contains("field=\"Walk\"")).Split(new[] { "/Title" }, StringSplitOptions.None)[0];
            s.Run("click " + entry + "/Start", "wait 4");
            Assert.Equal("Walk", s.Get(() => CentralHandler.tour.title));
            Assert.Equal(1, s.Get(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex));
        }
    }

    [Fact]
    public void RenamingWritesTheTitleThatARestartReads()
    {
        string data;
        using (var s = new Session())
        {
            data = s.DataPath;
            TourFiles.WriteTwo(data);
            string list = OpenList(s, "Desktop", "Guided Tours");
            // Cutting at ": " keeps the whole Title field path. Typing into it renames the tour
            // and writes tour.json at once, without any separate save.
            string entry = list.Split('\n').First(l => l.Contains("field=\"Walk\"")).Split(new[] { ": " }, StringSplitOptions.None)[0];
            s.Run("type " + entry + " Evening Walk");
            Assert.Contains("\"title\":\"Evening Walk\"", File.ReadAllText(Path.Combine(data, "tours", "walk", "tour.json")));
        }
        using (var s = new Session(data))
        {
            // A fresh session on the same data reads the new title from disk.
            Assert.Contains("Evening Walk", TourFiles.Entries(OpenList(s, "Desktop", "Guided Tours")));
        }
    }

    [Fact]
    public void DeleteAsksFirstThenRemovesTheFolder()
    {
        using (var s = new Session())
        {
            TourFiles.WriteTwo(s.DataPath);
            string list = OpenList(s, "Desktop", "Tour Creation");
            string entry = list.Split('\n').First(l => l.Contains("field=\"Walk\"")).Split(new[] { "/Title" }, StringSplitOptions.None)[0];
            // Delete replaces the tour list with the DeleteTourQuestion. Keep brings the list back
            // and leaves the folder alone.
            string asked = s.Run("click " + entry + "/Delete", "show Canvas/StartTheExperience");
            Assert.Contains("DeleteTourQuestion/Question", asked);
            Assert.DoesNotContain("SelectATourMenu", asked);

            Assert.Contains("Walk", TourFiles.Entries(s.Run("click Canvas/StartTheExperience/DeleteTourQuestion/Keep", "show " + Menu)));
            Assert.True(Directory.Exists(Path.Combine(s.DataPath, "tours", "walk")));

            // The entry path is read again from a fresh show before the second Delete, which is
            // confirmed this time.
            list = s.Run("show " + Menu);
            entry = list.Split('\n').First(l => l.Contains("field=\"Walk\"")).Split(new[] { "/Title" }, StringSplitOptions.None)[0];
            string after = s.Run("click " + entry + "/Delete", "click Canvas/StartTheExperience/DeleteTourQuestion/Delete", "show " + Menu);
            // A confirmed delete removes the tour from the list, from the disk and from
            // CentralHandler.tours.
            Assert.DoesNotContain("Walk", TourFiles.Entries(after));
            Assert.False(Directory.Exists(Path.Combine(s.DataPath, "tours", "walk")));
            Assert.False(s.Get(() => CentralHandler.tours.ContainsKey("walk")));
        }
    }

    [Fact]
    public void ShareZipsTheFolderWhereThePanelSaysAndNotWhenCancelled()
    {
        using (var s = new Session())
        {
            TourFiles.WriteTwo(s.DataPath);
            string list = OpenList(s, "Desktop", "Tour Creation");
            string entry = list.Split('\n').First(l => l.Contains("field=\"Walk\"")).Split(new[] { "/Title" }, StringSplitOptions.None)[0];
            // The target sits in an out folder that does not exist yet. A cancelled share must not
            // create that folder.
            string target = Path.Combine(s.DataPath, "out", "walk.basilica");

            Answer(s, "");
            s.Run("click " + entry + "/Share");
            Assert.False(Directory.Exists(Path.Combine(s.DataPath, "out")));

            Answer(s, target);
            s.Run("click " + entry + "/Share");
            // The zip holds tour.json at its root and the w1 narration. Separators are normalised
            // because the entry names may use backslashes.
            using (ZipArchive zip = ZipFile.OpenRead(target))
            {
                Assert.Contains(zip.Entries, e => e.FullName == "tour.json");
                Assert.Contains(zip.Entries, e => e.FullName.Replace('\\', '/') == "narrations/w1.wav");
            }
        }
    }

    [Fact]
    public void ImportKeepsAPlainFreeIdAndRenewsOthers()
    {
        using (var s = new Session())
        {
            // Both archives are built under source. The odd one's tour.json carries the id "..",
            // which is not a plain folder name.
            string source = Path.Combine(s.DataPath, "source");
            string archive = Path.Combine(s.DataPath, "import.basilica");
            string odd = Path.Combine(s.DataPath, "odd.basilica");
            ZipFile.CreateFromDirectory(TourFiles.Write(source, "shared-walk", "Shared Walk", 0,
                new TourFiles.Stop { Id = "s1", Title = "Font", NarrationSeconds = 1 }), archive);
            ZipFile.CreateFromDirectory(TourFiles.Write(source, "..", "Odd Walk", 0, new TourFiles.Stop { Id = "o1", Title = "Tower" }), odd);
            OpenList(s, "Desktop", "Tour Creation");
            Answer(s, archive);

            // The same archive is imported twice. The first import keeps the free, plain id
            // shared-walk and its narration file. The second must get a new id, which is written
            // into its own tour.json and folder, and its 1 s narration still loads.
            string list = s.Run("click " + Menu + "/Import", "wait 0.1", "click " + Menu + "/Import", "wait 0.1", "show " + Menu);
            Assert.Equal(2, TourFiles.Entries(list).Count(t => t == "Shared Walk"));
            Assert.True(File.Exists(Path.Combine(s.DataPath, "tours", "shared-walk", "narrations", "s1.wav")));
            string renewed = s.Get(() => CentralHandler.tours.Values.Single(t => t.title == "Shared Walk" && t.id != "shared-walk").id);
            Assert.Contains("\"id\":\"" + renewed + "\"", File.ReadAllText(Path.Combine(s.DataPath, "tours", renewed, "tour.json")));
            Assert.Equal(1f, s.Get(i => CentralHandler.tours[i].tourStops[0].narration.length, renewed), 3);

            Answer(s, odd);
            // The odd archive imports under its title, but with an id other than "..", and no
            // errors are logged.
            Assert.Contains("Odd Walk", TourFiles.Entries(s.Run("click " + Menu + "/Import", "wait 0.1", "show " + Menu)));
            Assert.NotEqual("..", s.Get(() => CentralHandler.tours.Values.Single(t => t.title == "Odd Walk").id));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void AHardcodedTourLeavesTheDiskAndIsNoLongerSaved()
    {
        using (var s = new Session())
        {
            TourFiles.WriteTwo(s.DataPath);
            OpenList(s, "Desktop", "Tour Creation");
            // Both calls run inside the program. Hardcoding Walk and then saving it removes its
            // folder, instead of writing one.
            s.Get(() =>
            {
                Tour walk = CentralHandler.tours["walk"];
                TourDataManager.Instance.HardcodeTour(walk);
                TourDataManager.Instance.Save(walk);
                return true;
            });
            Assert.False(Directory.Exists(Path.Combine(s.DataPath, "tours", "walk")));
            // Once hardcoded, the tour is listed with a read-only title and without any Delete
            // button.
            string list = s.Run("click " + Menu + "/Back", "click " + Modes + "Tour Creation", "show " + Menu);
            Assert.Contains("field=\"Walk\" interactable=False", list);
            Assert.Equal(0, list.Split('\n').Count(l => l.Contains("/Delete: ")));
        }
    }
}

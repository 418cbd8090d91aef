/*
 * Builds tour fixtures by formatting JSON text by hand and writing silent WAV files with NAudio,
 * so a test can seed a data folder before the program reads it. Write is the general form.
 * WriteTwo and WriteThree are fixed sets whose ids and titles the tests depend on. Entry and
 * Entries parse the text a session shows for a tour list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NAudio.Wave;

/// <summary>
/// Tours written on disk as the program keeps them: tours/&lt;id&gt;/tour.json,
/// tourStops/&lt;stop id&gt;.json and narrations/&lt;stop id&gt;.wav.
/// </summary>
public static class TourFiles
{
    /// <summary>
    /// The defaults are era 6, uncertainty 0, active, Y 1.6, no rotation and no narration, so a
    /// fixture sets only the fields that differ.
    /// </summary>
    public sealed class Stop
    {
        public string Id;
        public string Title;
        public int Era = 6;
        public int Uncertainty;
        public bool Active = true;
        public float X, Y = 1.6f, Z;
        public float Pitch, Yaw;
        public float NarrationSeconds;
    }

    /// <summary>
    /// Returns the tour folder so a caller can zip it. Ids and titles are placed into the JSON
    /// unescaped, so they must contain no quote or backslash.
    /// </summary>
    public static string Write(string dataPath, string id, string title, int target, params Stop[] stops)
    {
        string folder = Path.Combine(dataPath, "tours", id);
        Directory.CreateDirectory(Path.Combine(folder, "tourStops"));
        Directory.CreateDirectory(Path.Combine(folder, "narrations"));
        string ids = string.Join(",", stops.Select(s => "\"" + s.Id + "\""));
        File.WriteAllText(Path.Combine(folder, "tour.json"), $"{{\"id\":\"{id}\",\"title\":\"{title}\",\"tourStopIds\":[{ids}],\"presentationTarget\":{target}}}");
        foreach (Stop s in stops)
        {
            // The rotation is stored as a quaternion built from pitch and yaw; for example, Yaw
            // 180 gives y ≈ 1 and w ≈ 0. InvariantCulture keeps a dot as the decimal separator on
            // every machine culture.
            UnityEngine.Quaternion q = UnityEngine.Quaternion.Euler(s.Pitch, s.Yaw, 0);
            File.WriteAllText(Path.Combine(folder, "tourStops", s.Id + ".json"), string.Format(CultureInfo.InvariantCulture,
                "{{\"id\":\"{0}\",\"title\":\"{1}\",\"xPosition\":{2},\"yPosition\":{3},\"zPosition\":{4},\"xRotation\":{5},\"yRotation\":{6},\"zRotation\":{7},\"wRotation\":{8},\"active\":{9},\"era\":{10},\"uncertaintyType\":{11}}}",
                s.Id, s.Title, s.X, s.Y, s.Z, q.x, q.y, q.z, q.w, s.Active ? "true" : "false", s.Era, s.Uncertainty));
            // A narration file is written only for positive seconds. A stop with 0 has no wav, so
            // it loads with a null narration.
            if (s.NarrationSeconds > 0)
            {
                WriteWav(Path.Combine(folder, "narrations", s.Id + ".wav"), s.NarrationSeconds);
            }
        }
        return folder;
    }

    /// <summary>
    /// Writes silent 8000 Hz, 16-bit mono audio with seconds × 8000 samples; for example, 1.5 s
    /// gives 12000 samples, and the cast drops any fraction.
    /// </summary>
    public static void WriteWav(string file, float seconds)
    {
        using (var writer = new WaveFileWriter(file, new WaveFormat(8000, 16, 1)))
        {
            writer.WriteSamples(new float[(int)(seconds * 8000)], 0, (int)(seconds * 8000));
        }
    }

    /// <summary>
    /// The usual pair: one for any platform with narration on its first stop, one for VR only.
    /// </summary>
    public static void WriteTwo(string dataPath)
    {
        // Walk has target 0 and Headset Walk has target 2. The tests expect only Walk on Desktop
        // and both in VR.
        Write(dataPath, "walk", "Walk", 0,
            new Stop { Id = "w1", Title = "Door", NarrationSeconds = 1.5f },
            new Stop { Id = "w2", Title = "Apse", Era = 2, Z = 5 });
        Write(dataPath, "vr-only", "Headset Walk", 2, new Stop { Id = "v1", Title = "Crossing" });
    }

    /// <summary>
    /// Three stops, the middle one inactive, the others with narration.
    /// </summary>
    public static void WriteThree(string dataPath)
    {
        // Door has position, rotation, uncertainty 1 and 1.5 s of narration. Gate is inactive, and
        // Apse has era 2 and 1 s of narration.
        Write(dataPath, "walk3", "Walk Three", 0,
            new Stop { Id = "d1", Title = "Door", X = 3, Z = -9, Pitch = 20, Yaw = 30, Uncertainty = 1, NarrationSeconds = 1.5f },
            new Stop { Id = "d2", Title = "Gate", Active = false, Era = 3, X = 4 },
            new Stop { Id = "d3", Title = "Apse", Era = 2, Z = 5, Yaw = 180, NarrationSeconds = 1f });
    }

    /// <summary>
    /// The path of the entry in a shown tour list whose title is given.
    /// </summary>
    public static string Entry(string shown, string title) =>
        shown.Split('\n').First(l => l.Contains("/Title: field=\"" + title + "\"")).Split(new[] { "/Title" }, System.StringSplitOptions.None)[0];

    /// <summary>
    /// Keeps only lines under /Entries/ that have a title field. It takes the text after field=" (7
    /// characters) up to the next quote, so a title containing a quote would be cut short.
    /// </summary>
    public static List<string> Entries(string shown) =>
        shown.Split('\n').Where(l => l.Contains("/Entries/") && l.Contains("/Title: field=")).Select(l => l.Substring(l.IndexOf("field=") + 7).Split('"')[0]).ToList();
}

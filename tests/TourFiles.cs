using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;

/// <summary>
/// Tours written on disk as the program keeps them: tours/&lt;id&gt;/tour.json,
/// tourStops/&lt;stop id&gt;.json and narrations/&lt;stop id&gt;.wav.
/// </summary>
public static class TourFiles
{
    public sealed class Stop
    {
        public string Id;
        public string Title;
        public int Era = 6;
        public bool Active = true;
        public float X, Y = 1.6f, Z;
        public float NarrationSeconds;
    }

    public static string Write(string dataPath, string id, string title, int target, params Stop[] stops)
    {
        string folder = Path.Combine(dataPath, "tours", id);
        Directory.CreateDirectory(Path.Combine(folder, "tourStops"));
        Directory.CreateDirectory(Path.Combine(folder, "narrations"));
        string ids = string.Join(",", stops.Select(s => "\"" + s.Id + "\""));
        File.WriteAllText(Path.Combine(folder, "tour.json"), $"{{\"id\":\"{id}\",\"title\":\"{title}\",\"tourStopIds\":[{ids}],\"presentationTarget\":{target}}}");
        foreach (Stop s in stops)
        {
            File.WriteAllText(Path.Combine(folder, "tourStops", s.Id + ".json"),
                $"{{\"id\":\"{s.Id}\",\"title\":\"{s.Title}\",\"xPosition\":{s.X},\"yPosition\":{s.Y},\"zPosition\":{s.Z}," +
                $"\"xRotation\":0,\"yRotation\":0,\"zRotation\":0,\"wRotation\":1,\"active\":{(s.Active ? "true" : "false")},\"era\":{s.Era},\"uncertaintyType\":0}}");
            if (s.NarrationSeconds > 0)
            {
                WriteWav(Path.Combine(folder, "narrations", s.Id + ".wav"), s.NarrationSeconds);
            }
        }
        return folder;
    }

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
        Write(dataPath, "walk", "Walk", 0,
            new Stop { Id = "w1", Title = "Door", NarrationSeconds = 1.5f },
            new Stop { Id = "w2", Title = "Apse", Era = 2, Z = 5 });
        Write(dataPath, "vr-only", "Headset Walk", 2, new Stop { Id = "v1", Title = "Crossing" });
    }

    public static List<string> Entries(string shown) =>
        shown.Split('\n').Where(l => l.Contains("/Entries/") && l.Contains("/Title: field=")).Select(l => l.Substring(l.IndexOf("field=") + 7).Split('"')[0]).ToList();
}

// Replacement for SavWav, the outside script that saves an AudioClip as a WAV file; the writing is
// handed on to NAudio.
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class SavWav
{
    /// <summary>
    /// Writes the clip as 16-bit PCM to filename, with ".wav" added when it lacks it.
    /// </summary>
    public static bool Save(string filename, AudioClip clip)
    {
        if (!filename.ToLowerInvariant().EndsWith(".wav"))
        {
            filename += ".wav";
        }
        Directory.CreateDirectory(Path.GetDirectoryName(filename));
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        using (var writer = new WaveFileWriter(filename, new WaveFormat(clip.frequency, 16, clip.channels)))
        {
            writer.WriteSamples(samples, 0, samples.Length);
        }
        return true;
    }
}

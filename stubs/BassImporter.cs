// Replacement for BassImporter, the outside component that decodes an audio file into an AudioClip;
// the decoding is handed on to NAudio.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public class BassImporter : MonoBehaviour
{
    public event Action<AudioClip> Loaded;

    /// <summary>
    /// Decodes the file and raises Loaded with a clip named after it.
    /// </summary>
    public void Import(string path)
    {
        using (var reader = new WaveFileReader(path))
        {
            ISampleProvider provider = reader.ToSampleProvider();
            int channels = provider.WaveFormat.Channels;
            var samples = new List<float>();
            float[] buffer = new float[provider.WaveFormat.SampleRate * channels];
            int read;
            while ((read = provider.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    samples.Add(buffer[i]);
                }
            }
            AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), samples.Count / channels, channels, provider.WaveFormat.SampleRate, false);
            clip.SetData(samples.ToArray(), 0);
            Loaded?.Invoke(clip);
        }
    }
}

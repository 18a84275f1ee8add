// Replacement for the public SavWav script: writes an AudioClip as a 16-bit PCM WAV file.
using System;
using System.IO;
using UnityEngine;

public static class SavWav {
    public static bool Save(string folder, string filename, AudioClip clip) {
        if (!filename.ToLower().EndsWith(".wav")) { filename += ".wav"; }
        Directory.CreateDirectory(folder);
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(folder, filename)))) {
            w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + samples.Length * 2);
            w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)clip.channels);
            w.Write(clip.frequency);
            w.Write(clip.frequency * clip.channels * 2);
            w.Write((short)(clip.channels * 2));
            w.Write((short)16);
            w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
            w.Write(samples.Length * 2);
            foreach (float s in samples) { w.Write((short)(Math.Clamp(s, -1f, 1f) * 32767)); }
        }
        return true;
    }
}

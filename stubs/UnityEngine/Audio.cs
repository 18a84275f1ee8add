// Stand-in for Unity's audio: clips, sources that play with game time, the output mix handed to
// OnAudioFilterRead, and the microphone (a device: a plain stand-in that records silence).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum AudioSpeakerMode { Mono, Stereo }
    public enum AudioType { WAV, MPEG }

    public static class AudioSettings {
        public static int outputSampleRate = 44100;
        public static AudioSpeakerMode speakerMode = AudioSpeakerMode.Stereo;
    }

    public class AudioClip : Object {
        internal float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return samples / (float)frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples) {
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples) {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        // A 16-bit PCM WAV file.
        internal static AudioClip FromWav(string name, byte[] bytes) {
            int channels = 1, frequency = 44100, pos = 12;
            while (pos + 8 <= bytes.Length) {
                string id = System.Text.Encoding.ASCII.GetString(bytes, pos, 4);
                int size = BitConverter.ToInt32(bytes, pos + 4);
                if (id == "fmt ") {
                    channels = BitConverter.ToInt16(bytes, pos + 10);
                    frequency = BitConverter.ToInt32(bytes, pos + 12);
                } else if (id == "data") {
                    size = Math.Min(size, bytes.Length - pos - 8);
                    AudioClip clip = Create(name, size / 2 / channels, channels, frequency, false, false);
                    for (int i = 0; i < clip.data.Length; i++) { clip.data[i] = BitConverter.ToInt16(bytes, pos + 8 + i * 2) / 32768f; }
                    return clip;
                }
                pos += 8 + size + (size & 1);
            }
            return null;
        }
    }

    public class AudioSource : Behaviour {
        class Voice { public AudioClip clip; public double time; }

        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        Voice main = new Voice();
        List<Voice> shots = new List<Voice>();

        public bool isPlaying { get; private set; }

        public float time {
            get { return (float)main.time; }
            set { main.time = value; }
        }

        public void Play() { isPlaying = clip != null; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; main.time = 0; shots.Clear(); }
        public void PlayOneShot(AudioClip clip) { shots.Add(new Voice { clip = clip }); }

        // Sums this frame's samples of every playing sound into stereo frames at the output rate,
        // hands them to each OnAudioFilterRead, and moves the sounds on by the frame's time.
        static double owed;
        internal static void Mix() {
            owed += Time.deltaTime * AudioSettings.outputSampleRate;
            int frames = (int)owed;
            owed -= frames;
            float[] data = new float[frames * 2];
            List<Behaviour> live = Engine.Live().ToList();
            foreach (AudioSource s in live.OfType<AudioSource>()) {
                if (s.isPlaying) {
                    s.Add(data, frames, s.main, s.clip);
                    if (s.main.time >= s.clip.length) { s.isPlaying = false; s.main.time = 0; }
                }
                foreach (Voice v in s.shots.ToArray()) {
                    s.Add(data, frames, v, v.clip);
                    if (v.time >= v.clip.length) { s.shots.Remove(v); }
                }
            }
            // Unity calls OnAudioFilterRead on its audio thread, and only on scripts sharing a
            // GameObject with an AudioSource or AudioListener. Here every live MonoBehaviour with
            // the method gets the whole two-channel mix on the frame's thread.
            foreach (MonoBehaviour b in live.OfType<MonoBehaviour>()) {
                System.Reflection.MethodInfo m = Engine.Method(b.GetType(), "OnAudioFilterRead");
                if (m != null) { Engine.Invoke(b, m, new object[] { data, 2 }); }
            }
        }

        void Add(float[] data, int frames, Voice voice, AudioClip clip) {
            float gain = mute ? 0f : volume;
            for (int f = 0; f < frames; f++) {
                int i = (int)((voice.time + f / (double)AudioSettings.outputSampleRate) * clip.frequency);
                if (i >= clip.samples) { break; }
                for (int ch = 0; ch < 2; ch++) { data[f * 2 + ch] += clip.data[i * clip.channels + Math.Min(ch, clip.channels - 1)] * gain; }
            }
            voice.time += frames / (double)AudioSettings.outputSampleRate;
        }
    }

    public static class Microphone {
        /// <summary>
        /// A fixed single name in this stub; Unity lists the devices actually attached.
        /// </summary>
        public static string[] devices = { "Stand-in microphone" };

        /// <summary>
        /// Unlike Unity, which fills the clip from the device, this stub returns a silent clip and
        /// ignores deviceName and loop.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) {
            return AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
        }

        /// <summary>
        /// Unity stops the device's recording here; in this stub the call does nothing.
        /// </summary>
        public static void End(string deviceName) { }
    }
}

// Stand-in for Unity's Resources, TextAsset, WWW (local files only) and PlayerPrefs (kept in memory
// for the run). Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public class TextAsset : Object {
        public string text;
    }

    public static class Resources {
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The file whose name without extension is path, in the folder Resources beside the program.
        public static Object Load(string path, Type type) {
            string key = type.Name + ":" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset)) { return asset; }
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file == null) { return null; }
            // Only .txt text and .wav clips load here. Unity also imports other formats, such as
            // .mp3 clips, which give null in this stub.
            if (type == typeof(TextAsset) && file.EndsWith(".txt")) {
                asset = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            } else if (type == typeof(AudioClip) && file.EndsWith(".wav")) {
                asset = AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file));
            }
            loaded[key] = asset;
            return asset;
        }

        public static void UnloadUnusedAssets() { loaded.Clear(); }
    }

    public class WWW {
        public string error;
        public float progress;
        byte[] bytes;

        // Reads a local file: "file://" followed by its path.
        public WWW(string url) {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : null;
            if (path == null) {
                error = "Unsupported URL " + url;
            } else if (!File.Exists(path)) {
                error = "Couldn't open file " + path;
            } else {
                // The file is read inside the constructor, so progress is already 1 when it
                // returns; Unity's WWW loads in the background.
                bytes = File.ReadAllBytes(path);
                progress = 1f;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) {
            if (audioType == AudioType.MPEG) {
                Debug.Log("MPEG audio can't be decoded here");
                return null;
            }
            return AudioClip.FromWav(string.Empty, bytes);
        }
    }

    public static class PlayerPrefs {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) { object v; return prefs.TryGetValue(key, out v) ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static string GetString(string key, string defaultValue) { object v; return prefs.TryGetValue(key, out v) ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void DeleteAll() { prefs.Clear(); }
    }
}

/*
 * Base class for every test: Build resets the static song list, stored preferences and the data
 * folder, then makes a new Scene, and Start runs it and by default clicks away the first tutorial
 * page. The helpers find scene objects by slash path and send command strings to the scene in
 * order. Parallel runs are turned off because the tests share this static state.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scene, started as the program starts it, driven by the example's commands.
public abstract class Piano {
    protected Scene s;

    protected void Start(bool closeFirstPage = true) {
        Build();
        s.Start();
        if (closeFirstPage) { s.Do("click Tutorial/background"); }
    }

    protected void Build() {
        // The list is static and tests add songs to it, so without clearing a test would see the
        // songs of the ones before it.
        MidiGlobals.ListOfMidiFile.Clear();
        PlayerPrefs.DeleteAll();
        // A fresh temporary folder per build, so record files left by an earlier test never show
        // in the player list.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        s = new Scene();
    }

    protected GameObject Go(string path) { return s.Find(path); }
    protected T Get<T>(string path) { return s.Find(path).GetComponent<T>(); }
    protected string Text(string path) { return Get<UILabel>(path).text; }
    protected string Clip(string path) { return Go(path).audio.clip.name; }
    protected UIButtonColor.State State(string path) { return Get<UIButton>(path).state; }
    protected void Do(params string[] commands) { foreach (string c in commands) { s.Do(c); } }

    protected void Record(string button, float seconds) {
        // Start, close the tutorial page the first click can open, let time run, then click the
        // same button again to stop.
        Do("click Recorder/" + button, "click Tutorial/background", "wait " + seconds, "click Recorder/" + button);
    }

    // A song file beside the program, as the scripts load them.
    protected static string Song(string name, string text) {
        // Written next to the test binaries and left there after the test; the bare name is
        // returned because parse_midi and ListOfMidiFile take names without the extension.
        string dir = Path.Combine(System.AppContext.BaseDirectory, "Resources", "midi");
        File.WriteAllText(Path.Combine(dir, name + ".txt"), text);
        return name;
    }
}

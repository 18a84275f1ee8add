/*
 * Each fact starts a fresh scene through Piano, drives it with commands and then checks labels,
 * button states, widget depths, files and static flags. Songs are written as text files just
 * before use, and records are made with the recorder so their files can be deleted to reach the
 * failing loads. One fact captures console output to tell which interstitial path the exit dialog
 * took.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : Piano {
    [Fact]
    public void ParseMidiPairsScalesSortsAndFoldsNotes() {
        Start();
        Song("_pairs", "96 0 60 0\n" +
            "96 On ch=2 n=90 v=80\n" +
            "0 On ch=1 n=24 v=70\n" +
            "48 On ch=1 n=24 v=0\n" +
            "10 On ch=1 n=60 v=60\n" +
            "192 Off ch=2 n=90 v=0\n" +
            "20 On ch=1 n=62 v=50\n" +
            "240 Off ch=1 n=24 v=0\n");
        // Called directly on the component; the result lands in the static MidiGlobals.midi_list.
        Go("Piano").GetComponent<Core_midi>().parse_midi("_pairs");
        // 96 clocks a beat at 60 bpm: one clock is 1/96 s. n=60 and n=62 are never ended; an On with
        // v=0 only ends a note.
        Assert.Equal(new[] { 0, 42 }, MidiGlobals.midi_list.Select(n => n.note));
        // n=24 starts at clock 0 and the v=0 On at 48 ends it: 48 / 96 = 0.5 s. The later Off at
        // 240 finds no open n=24.
        Assert.Equal(0.5f, MidiGlobals.midi_list[0].duration, 4);
        // n=90 starts at clock 96, so 96 / 96 = 1 s, and it sorts after n=24 even though it is
        // listed first.
        Assert.Equal(1f, MidiGlobals.midi_list[1].start_time, 4);
        Assert.Equal(2, MidiGlobals.midi_list[1].channel);
        Assert.Equal(70, MidiGlobals.midi_list[0].velocity);
    }

    [Fact]
    public void OctavesAndPresetsWrapAndAnEarlyReleaseCancels() {
        Start();
        Do("click Piano/PrevOctave");
        Assert.Equal("2", Text("Piano/DisplayOctave"));
        // A hold of 0.5 s, released early, leaves the preset where it was.
        Do("press Piano/ToNextPreset", "wait 0.5", "release Piano/ToNextPreset", "wait 1");
        Assert.Equal("Classic", Text("Piano/PresetNameLabel"));
        // Six holds long enough to switch are expected to come back round to the same preset.
        for (int i = 0; i < 6; i++) { Do("press Piano/ToNextPreset", "wait 1.1", "release Piano/ToNextPreset", "wait 1.1"); }
        Assert.Equal("Classic", Text("Piano/PresetNameLabel"));
    }

    [Fact]
    public void LearningGroupsTakeOneBlockAndNoNoteTwiceUntilTheSongEnds() {
        Start();
        // ids 24 and 26 (second block), 24 again, 2 (first block), then three more.
        MidiGlobals.ListOfMidiFile.Add(Song("_groups", "96 0 120 0\n0 On ch=1 n=60 v=90\n0 On ch=1 n=62 v=90\n0 On ch=1 n=60 v=90\n" +
            "0 On ch=1 n=38 v=90\n48 Off ch=1 n=60 v=0\n48 Off ch=1 n=62 v=0\n96 Off ch=1 n=38 v=0\n" +
            "96 On ch=1 n=40 v=90\n144 Off ch=1 n=40 v=0\n144 On ch=1 n=41 v=90\n192 Off ch=1 n=41 v=0\n" +
            "192 On ch=1 n=43 v=90\n240 Off ch=1 n=43 v=0\n"));
        Do("click Piano/ToLearning", "click Tutorial/background", "click Piano/ScrollView/Grid/midi 51", "click Piano/Play", "wait 0.1");
        // Lit keys of the first row show as Hover.
        string[] lit = Enumerable.Range(0, 12).Where(k => State("Piano/KeysStore/Row0/key" + k) == UIButtonColor.State.Hover).Select(k => "key" + k).ToArray();
        Assert.Equal(new[] { "key0", "key2" }, lit);
        Assert.Equal("2", Text("Piano/DisplayOctave"));
        // key0 stays lit because note 60 is in the group twice; key2 is done and shows Pressed.
        Do("press Piano/KeysStore/Row0/key0", "press Piano/KeysStore/Row0/key2", "wait 0.1");
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row0/key0"));
        Assert.Equal(UIButtonColor.State.Pressed, State("Piano/KeysStore/Row0/key2"));
        // The second press of key0 ends the group; the next one is n=38 in the first block, so the
        // display moves to octave 1 and key2 lights.
        Do("press Piano/KeysStore/Row0/key0", "wait 0.1");
        Assert.Equal("1", Text("Piano/DisplayOctave"));
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row0/key2"));
        // Notes 40, 41 and 43 fall on key4, key5 and key7.
        Do("press Piano/KeysStore/Row0/key2", "wait 0.6", "press Piano/KeysStore/Row0/key4", "wait 0.3", "press Piano/KeysStore/Row0/key5", "wait 0.3");
        // The last group waits to be pressed like any other.
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row0/key7"));
        Assert.Equal(UIButtonColor.State.Pressed, State("Piano/Play"));
        Do("press Piano/KeysStore/Row0/key7", "wait 0.1");
        // Once the last group is pressed the song ends: Play goes back to Normal and the note list
        // is emptied.
        Assert.Equal(UIButtonColor.State.Normal, State("Piano/Play"));
        Assert.Empty(MidiGlobals.midi_list);
    }

    [Fact]
    public void LeavingLearningStoresTheLessonAndComingBackResumesIt() {
        Start();
        Do("click Piano/ToLearning", "click Tutorial/background", "click Piano/ScrollView/Grid/midi 6", "click Piano/Play", "wait 0.1");
        Do("click Piano/ToPlayer");
        // Leaving for the player puts the lit key back to Normal and resets its second func to
        // "key".
        Assert.Equal(UIButtonColor.State.Normal, State("Piano/KeysStore/Row1/key4"));
        Assert.Equal("key", Get<Core_button>("Piano/KeysStore/Row1/key4").funcs[1]);
        Do("click Piano/ToLearning");
        // Coming back lights the stored key and shows Play as Pressed again, with no new Play
        // click.
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row1/key4"));
        Assert.Equal(UIButtonColor.State.Pressed, State("Piano/Play"));
        Do("press Piano/KeysStore/Row1/key4", "release Piano/KeysStore/Row1/key4", "wait 0.3");
        // Pressing the lit key moves the lesson on to the next note, on key3.
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row1/key3"));
    }

    [Fact]
    public void ThePlayerListsNumberedRecordsAndSkipsMissingFiles() {
        Start();
        Record("RecButton", 0.2f);
        Record("RecButton", 0.2f);
        // Two saved records take the counter to 3.
        Assert.Equal(3, PlayerPrefs.GetInt("rec_number", 1));
        File.Delete(Path.Combine(Application.persistentDataPath, "performance_record_1.wav"));
        Do("click Piano/ToLearning", "click Tutorial/background", "click Piano/ToPlayer");
        // The list is rebuilt on entering the player, and the record whose file is gone is left
        // out, so only Record 2 remains, as item "playlist 1".
        Assert.Equal(1, Go("Piano/ScrollView/Grid").transform.childCount);
        Assert.Equal("Record 2", Text("Piano/ScrollView/Grid/playlist 1/Label"));
        // A file gone after the list was built: the load fails and Play and the item take clicks again.
        File.Delete(Path.Combine(Application.persistentDataPath, "performance_record_2.wav"));
        Do("click Piano/ScrollView/Grid/playlist 1", "click Piano/Play", "wait 0.3");
        Assert.True(Go("Piano/Play").GetComponent<BoxCollider>().enabled);
        Assert.True(Go("Piano/ScrollView/Grid/playlist 1").GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void OnlyThePlayingRecordKeepsAnEndTimer() {
        Start();
        Record("RecButton", 0.5f);
        Record("RecButton", 1.5f);
        AudioSource audio = Go("Piano").audio;
        // Record 1's end comes while record 2 plays.
        Do("click Piano/ScrollView/Grid/playlist 0", "click Piano/Play", "wait 0.3", "click Piano/ScrollView/Grid/playlist 1", "click Piano/Play", "wait 0.6");
        // Record 2 is still the loaded clip and still playing after record 1's end time has
        // passed.
        Assert.Equal("Record2", audio.clip.name);
        Assert.True(audio.isPlaying);
        // The thumb held and let go while paused: the time left would run out soon after resuming.
        Do("click Piano/Play", "press Piano/_Slider/_SliderThumb", "release Piano/_Slider/_SliderThumb", "wait 1", "click Piano/Play", "wait 0.5");
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void PathVisualIgnoresTheFirstSaveRecClickAndGoesAtTheNextStopOrWhenFaded() {
        Start();
        Record("RecButton", 0.2f);
        // The first record leaves one path visual under the widget.
        GameObject first = Go("Recorder/PathWidget/PrefabPathVisual(Clone)");
        Do("click Recorder/RecButton");
        // The first click after the record leaves the visual in place; the Unity object still
        // tests true.
        Assert.True(first);
        Do("click Recorder/RecButton");
        // The next click destroys it, and a destroyed Unity object tests false.
        Assert.False(first);
        Assert.Equal(1, Go("Recorder/PathWidget").transform.childCount);
        // The new visual goes once it has faded, a little over five seconds later.
        Do("wait 5.1");
        Assert.Equal(0, Go("Recorder/PathWidget").transform.childCount);
    }

    [Fact]
    public void ExitDialogShowsTheAdOnlyWithTheOfferOn() {
        Start();
        StringWriter log = new StringWriter();
        // Console output is captured so the interstitial messages can be checked.
        System.Console.SetOut(log);
        Do("escape");
        // ShowOffer flips the flag, so this makes sure the offer starts on.
        if (!MExitWrap.showOffer) { Do("click ExitDialog(Clone)/ShowOffer"); }
        // No closes the dialog, escape opens it again and ShowOffer turns the offer off.
        Do("click ExitDialog(Clone)/No", "wait 0.5", "escape", "click ExitDialog(Clone)/ShowOffer");
        Assert.Contains("no interstitial", log.ToString());
        Assert.False(MExitWrap.showOffer);
        Do("click ExitDialog(Clone)/Yes");
        Do("click ExitDialog(Clone)/ShowOffer");
        Assert.True(Engine.quitting);
        Assert.DoesNotContain("exit interstitial", log.ToString());
        // Reset so the next Yes can be seen to quit again, now with the offer on.
        Engine.quitting = false;
        Do("click ExitDialog(Clone)/Yes");
        // Standard output is put back before the last asserts so a failure cannot leave later
        // tests writing into this writer.
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.True(Engine.quitting);
        Assert.Contains("no exit interstitial", log.ToString());
    }

    [Fact]
    public void WithoutAnExitDialogBackQuits() {
        Build();
        // Cleared before Start, so the scene has no exit dialog to show.
        s.interstitial.exitDialogPrefab = null;
        s.Start();
        // The first escape only closes the open tutorial page; with no dialog the second one
        // quits.
        Do("escape", "wait 0.5");
        Assert.False(Go("Tutorial/background").activeSelf);
        Assert.False(Engine.quitting);
        Do("escape");
        Assert.True(Engine.quitting);
    }

    [Fact]
    public void BackGoesToTheTutorialPageThenTheOpenPanelThenTheDefault() {
        Start();
        // The panel opens and its tutorial board shows; escape hides the board but leaves the
        // panel open.
        Do("click Panels/OpenTop", "wait 0.6", "escape", "wait 0.5");
        Assert.False(Go("Tutorial/TopPanelOpenedBoard").activeSelf);
        Assert.Equal(UIButtonColor.State.Pressed, State("Panels/OpenTop"));
        Do("escape", "wait 0.6");
        Assert.Equal(UIButtonColor.State.Normal, State("Panels/OpenTop"));
        Assert.Null(Go("ExitDialog(Clone)"));
        // With nothing left to close, escape opens the exit dialog.
        Do("escape");
        Assert.NotNull(Go("ExitDialog(Clone)"));
    }

    [Fact]
    public void TutorialRaisesChildrenOneAboveAnotherAndRestoresTheirDepths() {
        Start();
        // Set before the tutorial so the restore can be seen to bring back 3 and not a default.
        Get<UIWidget>("Piano/Play").depth = 3;
        Do("click Piano/ToLearning");
        // While the tutorial page is shown its children are raised above one another.
        Assert.Equal(38, Get<UIWidget>("Piano/_Slider/_SliderThumb").depth);
        Assert.Equal(35, Get<UIWidget>("Piano/Play").depth);
        Do("click Tutorial/background");
        Assert.Equal(3, Get<UIWidget>("Piano/Play").depth);
        Assert.Equal(0, Get<UIWidget>("Piano/ToLearning").depth);
        Assert.Equal(0, Get<UIWidget>("Piano/_Slider/_SliderThumb").depth);
    }

    [Fact]
    public void LanguageListKeepsItsItemsWithoutALanguageTable() {
        string table = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization.txt");
        // The table is moved aside and put back in finally, and unloading makes sure no cached
        // copy stands in for the missing file.
        File.Move(table, table + ".off");
        try {
            Resources.UnloadUnusedAssets();
            Build();
            // Added before Start, so the check shows the item survives start-up with no table.
            Get<UIPopupList>("Panels/TopPanel/Language").items.Add("English");
            s.Start();
            Assert.Equal(new[] { "English" }, Get<UIPopupList>("Panels/TopPanel/Language").items);
            Assert.Null(Get<UIPopupList>("Panels/TopPanel/Language").value);
        } finally {
            File.Move(table + ".off", table);
            Resources.UnloadUnusedAssets();
        }
    }

    [Fact]
    public void ASharedButtonReachesEachCoreByNumber() {
        Start();
        Do("click Recorder/RecButton");
        // The first click starts a record and shows its tutorial page.
        Assert.Equal(UIButtonColor.State.Pressed, State("Recorder/RecButton"));
        Assert.True(Go("Tutorial/RecStartBoard").activeSelf);
        // After the page is closed, the record is stopped and started again; this time no page
        // opens.
        Do("click Tutorial/background", "click Recorder/RecButton", "click Recorder/RecButton");
        Assert.False(Go("Tutorial/background").activeSelf);
        Assert.Equal(UIButtonColor.State.Pressed, State("Recorder/RecButton"));
    }
}

/*
 * Drives the piano scene end to end through the Piano base. Each test calls Start, issues text
 * commands through Do (press, release, over, out, click, dclick, slide, choose, escape, update,
 * wait) and then reads objects by path with Go, Get, Text, Clip and State. Time here is the stub's
 * Time.time, stepped in 0.02 s frames, so every wait and duration is simulated, not real. Some
 * state outlives a scene: the stub's static PlayerPrefs, files under
 * Application.persistentDataPath, and static members such as MidiGlobals.midi_list,
 * MExitWrap.showOffer and Localization.language.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of ../shared/DESIGN.md.
public class JobTests : Piano {
    /// <summary>
    /// At octave 1 these keys play c2 and c#2. The asserts below bear out that keyN lies N
    /// semitones above key0 of its row.
    /// </summary>
    const string Key0 = "Piano/KeysStore/Row0/key0", Key1 = "Piano/KeysStore/Row0/key1";

    [Fact]
    public void KeyPlaysItsClipThroughANoteThatFades() {
        Start();
        Do("press " + Key0);
        // Single fetches the one note the press spawned and fails if there are none or several.
        // The note hangs under the scene root, not under the key.
        GameObject note = Get<Core_button>(Key0).Notes.Single();
        Assert.Equal(s.root.transform, note.transform.parent);
        Assert.Equal("c2", note.audio.clip.name);
        Assert.True(note.audio.isPlaying);
        Assert.Equal(UIButtonColor.State.Pressed, State(Key0));
        Do("release " + Key0);
        // Release doesn't cut the note: a volume below 1 shows its fade has begun.
        Assert.True(note.audio.volume < 1f);
        // Moving over Key1 plays it as well, c#2 being one semitone above c2. Moving out starts
        // that note's fade, seen through isFade.
        Do("over " + Key1);
        Assert.Equal("c#2", Get<Core_button>(Key1).Notes.Single().audio.clip.name);
        Do("out " + Key1);
        Assert.True(Get<Core_button>(Key1).Notes.Single().GetComponent<PlayDestroyRealTime>().isFade);
        // After 0.6 s, 30 frames, Key0's faded note is gone from its key's list.
        Do("wait 0.6");
        Assert.Empty(Get<Core_button>(Key0).Notes);
    }

    [Fact]
    public void OctavesSwitchTheSamples() {
        Start();
        // One click shows 2 and moves Key0 from c2 to c4. Row1 sits an octave above Row0, so its
        // key11 plays b5. A second click shows 1 and c2 again, so the switch cycles.
        Do("click Piano/NextOctave");
        Assert.Equal("2", Text("Piano/DisplayOctave"));
        Assert.Equal("c4", Clip(Key0));
        Assert.Equal("b5", Clip("Piano/KeysStore/Row1/key11"));
        Do("click Piano/NextOctave");
        Assert.Equal("1", Text("Piano/DisplayOctave"));
        Assert.Equal("c2", Clip(Key0));
    }

    [Fact]
    public void HoldingToNextPresetLoadsTheNextPreset() {
        Start();
        // before holds the clip object itself. After a 1.1 s hold, 55 frames, Key0 has a new clip
        // object that still carries the name c2.
        AudioClip before = Go(Key0).audio.clip;
        Do("press Piano/ToNextPreset", "wait 1.1", "release Piano/ToNextPreset");
        Assert.Equal("Chorus", Text("Piano/PresetNameLabel"));
        Assert.NotSame(before, Go(Key0).audio.clip);
        Assert.Equal("c2", Clip(Key0));
    }

    [Fact]
    public void TwoRowsTakeOctavesByCurrentLineAndRotate() {
        Start();
        // x2 swaps the one-row keyboard for KeysStore_x2, whose rows run up to Row3.
        Do("click Piano/x2");
        Assert.False(Go("Piano/KeysStore/Row0").activeSelf);
        Assert.True(Go("Piano/KeysStore_x2/Row3").activeSelf);
        // NextOctave moves only the current line: Row0 goes to c4 while Row2 stays at c2. After
        // ChangeCurrentLine the display shows the other line's octave, 1, and the next click moves
        // Row2.
        Do("click Piano/NextOctave");
        Assert.Equal("c4", Clip("Piano/KeysStore_x2/Row0/key0"));
        Assert.Equal("c2", Clip("Piano/KeysStore_x2/Row2/key0"));
        Do("click Piano/CurrentLineRegion/ChangeCurrentLine");
        Assert.Equal("1", Text("Piano/DisplayOctave"));
        Do("click Piano/NextOctave");
        Assert.Equal("c4", Clip("Piano/KeysStore_x2/Row2/key0"));
        // After 1.1 s Row0 is turned half round, z 180, and the shadow sprite is at half alpha.
        Do("click Piano/rotate", "wait 1.1");
        Assert.Equal(180f, Go("Piano/KeysStore_x2/Row0").transform.localEulerAngles.z);
        Assert.Equal(0.5f, Get<UISprite>("Piano/shadow").alpha);
    }

    [Fact]
    public void ModesRefillTheListAndRebindPlay() {
        Start();
        // Each mode refills Grid: 50 songs in learning, 14 chords in accord mode, and none in
        // player mode, since this run has no records. funcs[1] is the name bound to Play, empty in
        // accord mode.
        Do("click Piano/ToLearning");
        Assert.Equal(50, Go("Piano/ScrollView/Grid").transform.childCount);
        Assert.Equal("6. Fur Elise Beethoven", Text("Piano/ScrollView/Grid/midi 6/Label"));
        Assert.Equal("LearnButton", Get<Core_button>("Piano/Play").funcs[1]);
        Do("click Piano/ToAccord");
        Assert.Equal(14, Go("Piano/ScrollView/Grid").transform.childCount);
        Assert.Equal("", Get<Core_button>("Piano/Play").funcs[1]);
        Assert.Equal(UIButtonColor.State.Pressed, State("Piano/ToAccord"));
        Assert.Equal(UIButtonColor.State.Normal, State("Piano/ToLearning"));
        Do("click Piano/ToPlayer");
        Assert.Equal(0, Go("Piano/ScrollView/Grid").transform.childCount);
        Assert.Equal("PlayButton", Get<Core_button>("Piano/Play").funcs[1]);
    }

    [Fact]
    public void PlayerPlaysPausesSeeksAndRewindsARecord() {
        Start();
        // Record leaves one record, listed as playlist 0 and played through Piano's own
        // AudioSource.
        Record("RecButton", 1f);
        AudioSource audio = Go("Piano").audio;
        Do("click Piano/ScrollView/Grid/playlist 0", "click Piano/Play", "wait 0.3");
        Assert.Equal("Record1", audio.clip.name);
        Assert.True(audio.isPlaying);
        Assert.Equal(UIButtonColor.State.Pressed, State("Piano/Play"));
        // The second click pauses, so time stays fixed across the 0.2 s wait.
        Do("click Piano/Play");
        float paused = audio.time;
        Do("wait 0.2");
        Assert.False(audio.isPlaying);
        Assert.Equal(paused, audio.time);
        // While the thumb is held, playback is muted. Sliding to 0.5 seeks to half the clip, and
        // at most 0.05 s beyond that is allowed after the 0.1 s wait.
        Do("click Piano/Play", "press Piano/_Slider/_SliderThumb", "slide Piano/_Slider 0.5", "wait 0.1");
        Assert.True(audio.mute);
        Assert.InRange(audio.time, audio.clip.length / 2, audio.clip.length / 2 + 0.05f);
        // The rest of the clip must end within 0.7 s of release: playback stops, rewinds to 0 and
        // unmutes, and Play drops back to Normal.
        Do("release Piano/_Slider/_SliderThumb", "wait 0.7");
        Assert.False(audio.mute);
        Assert.False(audio.isPlaying);
        Assert.Equal(0f, audio.time);
        Assert.Equal(UIButtonColor.State.Normal, State("Piano/Play"));
        // A double click on a list item plays it without Play and marks the item Pressed; Play
        // then stops it.
        Do("click Piano/ToAccord", "click Piano/ToPlayer", "dclick Piano/ScrollView/Grid/playlist 0", "wait 0.3");
        Assert.True(audio.isPlaying);
        Assert.Equal(UIButtonColor.State.Pressed, State("Piano/ScrollView/Grid/playlist 0"));
        Do("click Piano/Play", "wait 0.3");
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void LearningHighlightsGroupsAndGoesOnOncePressed() {
        Start();
        // The background click dismisses the learning page the tutorial opens; song 6 is then
        // chosen and started.
        Do("click Piano/ToLearning", "click Tutorial/background", "click Piano/ScrollView/Grid/midi 6", "click Piano/Play", "wait 0.1");
        // Fur Elise opens with e5 (id 40: second block, key 16) then d#5.
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row1/key4"));
        // The song sets octave 2 and locks the octave buttons, so s.Do returns the refusal text
        // instead of acting.
        Assert.Equal("2", Text("Piano/DisplayOctave"));
        Assert.Equal("Piano/NextOctave can't be touched now\n", s.Do("click Piano/NextOctave"));
        // The song waits for the player: 0.5 s later d#5, key3, is still unlit because e5 hasn't
        // been pressed.
        Do("wait 0.5");
        Assert.Equal(UIButtonColor.State.Normal, State("Piano/KeysStore/Row1/key3"));
        Do("press Piano/KeysStore/Row1/key4");
        Assert.NotNull(s.Find("NotePrefab(Clone)").GetComponent<PlayAndDestroyNote>());
        // Once e5 is released, d#5 lights within 0.3 s and the slider shows progress.
        Do("release Piano/KeysStore/Row1/key4", "wait 0.3");
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row1/key3"));
        Assert.True(Get<UISlider>("Piano/_Slider").value > 0f);
        // Halfway through its 13 notes the slider lights note 6 (d5); once it is pressed, note 7 (c5) follows.
        Do("press Piano/_Slider/_SliderThumb", "slide Piano/_Slider 0.5", "wait 0.1", "release Piano/_Slider/_SliderThumb");
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row1/key2"));
        Do("press Piano/KeysStore/Row1/key2", "release Piano/KeysStore/Row1/key2", "wait 1");
        Assert.Equal(UIButtonColor.State.Hover, State("Piano/KeysStore/Row1/key0"));
    }

    [Fact]
    public void ChordsSwapTheSpritesOfTheirKeys() {
        Start();
        Do("click Piano/ToAccord", "click Piano/ScrollView/Grid/accord 10");
        Assert.Equal("F", Text("Piano/ScrollView/Grid/accord 10/path"));
        // accord 10, labelled F, lights F, A and C: key5, key9 and Row1/key0, the C above. The
        // keys in g are G, B and D.
        string[] f = { "Row0/key5", "Row0/key9", "Row1/key0" }, g = { "Row0/key7", "Row0/key11", "Row1/key2" };
        Assert.All(f, k => Assert.Equal("white_hover", Get<UIButton>("Piano/KeysStore/" + k).normalSprite));
        // A new chord clears the old one's keys before lighting its own. Clicking the lit chord
        // again clears it, and so does leaving accord mode while it is lit.
        Do("click Piano/ScrollView/Grid/accord 12");
        Assert.All(f, k => Assert.Equal("white", Get<UIButton>("Piano/KeysStore/" + k).normalSprite));
        Assert.All(g, k => Assert.Equal("white_hover", Get<UIButton>("Piano/KeysStore/" + k).normalSprite));
        Do("click Piano/ScrollView/Grid/accord 12");
        Assert.All(g, k => Assert.Equal("white", Get<UIButton>("Piano/KeysStore/" + k).normalSprite));
        Do("click Piano/ScrollView/Grid/accord 12", "click Piano/ToPlayer");
        Assert.All(g, k => Assert.Equal("white", Get<UIButton>("Piano/KeysStore/" + k).normalSprite));
    }

    [Fact]
    public void RecordingSavesTheMixAndListsIt() {
        Start();
        float from = Time.time;
        // from and seconds bracket the record in simulated time, 1 s of frames plus any the clicks
        // take.
        Do("click Recorder/RecButton", "wait 1");
        float seconds = Time.time - from;
        // The record page is still open: the raised button takes the click, and the page's throw is only logged.
        Do("click Recorder/RecButton");
        string file = Path.Combine(Application.persistentDataPath, "performance_record_1.wav");
        // With a 44-byte header and 2 bytes per sample, (length − 44) / 2 is the sample count. At
        // 44100 Hz, 1.00 s gives 44100, and the ±0.03 s window allows ±1323.
        long samples = (new FileInfo(file).Length - 44) / 2;
        Assert.InRange(samples, (seconds - 0.03f) * 44100, (seconds + 0.03f) * 44100);
        Assert.Equal(file.Replace(".wav", ""), Text("Recorder/PathWidget/PrefabPathVisual(Clone)/Label"));
        Assert.Equal("Record 1", Text("Piano/ScrollView/Grid/playlist 0/Label"));
        // Starting the mic while the mix record runs saves that record as _2 at once and moves the
        // Pressed state to MicRecButton. Stopping the mic saves _3, and the list then holds three
        // records.
        Do("click Tutorial/background", "click Recorder/RecButton", "click Recorder/MicRecButton");
        Assert.True(File.Exists(file.Replace("_1", "_2")));
        Assert.Equal(UIButtonColor.State.Normal, State("Recorder/RecButton"));
        Assert.Equal(UIButtonColor.State.Pressed, State("Recorder/MicRecButton"));
        Do("wait 0.5", "click Recorder/MicRecButton");
        Assert.True(File.Exists(file.Replace("_1", "_3")));
        Assert.Equal(3, Go("Piano/ScrollView/Grid").transform.childCount);
    }

    [Fact]
    public void TopPanelSlidesOpenAndShut() {
        Start();
        // After 0.6 s the panel has finished opening at y 100 with the Opened texture. The box
        // closes it back to y 300 with Closed.
        Do("click Panels/OpenTop", "wait 0.6", "click Tutorial/background");
        Assert.Equal("Opened", Get<UITexture>("Panels/TopPanel/background").mainTexture.name);
        Assert.Equal(100f, Go("Panels/TopPanel").transform.localPosition.y);
        Assert.Equal(UIButtonColor.State.Pressed, State("Panels/OpenTop"));
        Do("click Panels/box", "wait 0.6");
        Assert.Equal("Closed", Get<UITexture>("Panels/TopPanel/background").mainTexture.name);
        Assert.Equal(300f, Go("Panels/TopPanel").transform.localPosition.y);
        Assert.Equal(UIButtonColor.State.Normal, State("Panels/OpenTop"));
        Assert.Equal(4, Get<UIWidget>("Panels/box").depth);
    }

    [Fact]
    public void TutorialShowsEachPageOnceAndRunsTheForcedTour() {
        // With Start(false) the first page is up and DisplayOctave sits at depth 35. Dismissing
        // the page returns it to 0 and stores isNeedFirst as "false".
        Start(false);
        Assert.True(Go("Tutorial/FirstBoard").activeSelf);
        Assert.Equal(35, Get<UIWidget>("Piano/DisplayOctave").depth);
        Do("click Tutorial/background");
        Assert.False(Go("Tutorial/background").activeSelf);
        Assert.Equal(0, Get<UIWidget>("Piano/DisplayOctave").depth);
        Assert.Equal("false", PlayerPrefs.GetString("isNeedFirst", null));
        // The next load remembers it.
        s = new Scene();
        s.Start();
        Assert.False(Go("Tutorial/background").activeSelf);
        // Later pages each appear on their own trigger: the mic, learning (which also lights Key0)
        // and the opened top panel.
        Do("click Recorder/MicRecButton");
        Assert.True(Go("Tutorial/MicRecStartBoard").activeSelf);
        Do("click Tutorial/background", "click Recorder/RecButton");
        Assert.False(Go("Tutorial/background").activeSelf);
        Do("click Piano/ToLearning");
        Assert.True(Go("Tutorial/TraningStartBoard").activeSelf);
        Assert.Equal(UIButtonColor.State.Hover, State(Key0));
        Do("click Tutorial/background", "click Panels/OpenTop", "wait 0.6");
        Assert.True(Go("Tutorial/TopPanelOpenedBoard").activeSelf);
        // OpenTutorial closes the panel and replays FirstBoard. Once that page is dismissed the
        // panel reopens and its page shows again.
        Do("click Tutorial/background", "click Panels/TopPanel/OpenTutorial", "wait 0.6");
        Assert.True(Go("Tutorial/FirstBoard").activeSelf);
        Assert.Equal("Closed", Get<UITexture>("Panels/TopPanel/background").mainTexture.name);
        Do("click Tutorial/background", "wait 0.6");
        Assert.False(Go("Tutorial/FirstBoard").activeSelf);
        Assert.True(Go("Tutorial/TopPanelOpenedBoard").activeSelf);
        Assert.Equal("Opened", Get<UITexture>("Panels/TopPanel/background").mainTexture.name);
    }

    [Fact]
    public void BackOpensTheExitDialogWhoseButtonsAct() {
        Start();
        Do("escape");
        Assert.NotNull(Go("ExitDialog(Clone)"));
        // showOffer is static, so the second click below puts it back as it was.
        bool offer = MExitWrap.showOffer;
        Do("click ExitDialog(Clone)/ShowOffer");
        Assert.Equal(!offer, MExitWrap.showOffer);
        Do("click ExitDialog(Clone)/ShowOffer", "click ExitDialog(Clone)/No", "wait 0.5");
        Assert.Null(Go("ExitDialog(Clone)"));
        // Engine.quitting is set only by Application.Quit, so Yes must have called it.
        Do("escape", "click ExitDialog(Clone)/Yes");
        Assert.True(Engine.quitting);
    }

    [Fact]
    public void UpdatePopupBlocksBackUntilClosed() {
        Start();
        Do("update A new version is out");
        Assert.Equal("A new version is out", Text("UpdatePopup(Clone)/Message"));
        Assert.Equal(2f, Get<TweenRotation>("UpdatePopup(Clone)/Spinner").duration);
        // While the popup is up, escape opens no dialog. "update" with no text closes the popup,
        // and escape works again.
        Do("escape", "wait 0.5");
        Assert.Null(Go("ExitDialog(Clone)"));
        Do("update", "wait 0.5");
        Assert.Null(Go("UpdatePopup(Clone)"));
        Do("escape");
        Assert.NotNull(Go("ExitDialog(Clone)"));
    }

    [Fact]
    public void LanguageDropdownSetsTheLanguage() {
        Start();
        Assert.Equal(new[] { "English", "Russian" }, Get<UIPopupList>("Panels/TopPanel/Language").items);
        Do("choose Panels/TopPanel/Language Russian");
        Assert.Equal("Russian", Localization.language);
        // Localization.language is static, so it is switched back to English rather than left as
        // Russian.
        Do("choose Panels/TopPanel/Language English");
    }

    [Fact]
    public void SongFilesParseIntoSortedNotes() {
        Start();
        // parse_midi fills the static midi_list. The second note starts at 0.25 s, just as the
        // 0.25 s first note ends.
        Go("Piano").GetComponent<Core_midi>().parse_midi("Fur Elise Beethoven");
        staff first = MidiGlobals.midi_list[0], second = MidiGlobals.midi_list[1];
        Assert.Equal(13, MidiGlobals.midi_list.Count);
        Assert.Equal(40, first.note);
        Assert.Equal(0.25f, first.duration, 4);
        Assert.Equal(0.25f, second.start_time, 4);
        // OrderBy is stable, so the list equals its sorted copy only if it is already in
        // start_time order.
        Assert.Equal(MidiGlobals.midi_list.OrderBy(n => n.start_time), MidiGlobals.midi_list);
    }
}

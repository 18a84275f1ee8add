/*
 * Turns a text dump of a MIDI file, loaded from Resources, into a list of timed notes in the
 * static MidiGlobals. parse_midi reads the header line into MidiGlobals and derives a
 * tick-to-seconds ratio from it. It then pairs each note-on with the line that ends it to build
 * staff records, and sorts them by start time. Because MidiGlobals is static, each parse replaces
 * the list and header values for every other reader. GetListOfMidiFile fills the static list of
 * song titles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// One parsed note. Start time and duration are in seconds after ratio scaling, note is an index
/// from get_noteid_by_id, and velocity and channel come from its note-on line.
/// </summary>
public class staff {
    public float start_time { get; set; }
    public int note { get; set; }
    public float duration { get; set; }
    public int velocity { get; set; }
    public int channel { get; set; }
}
public class min_index {
    public int note1;
    public int note2;
    public int index_midifile { get; set; }
    public float delta { get; set; }
}

public static class MidiGlobals {
    /// <summary>
    /// Header values from the most recent parse_midi call.
    /// </summary>
    public static int ClockInFrame;
    public static int delta;
    public static int Bpm;
    public static int Accuracy;
    public static string path;
    public static List<staff> midi_list = new List<staff>();
    public static List<string> ListOfMidiFile = new List<string>();
}

public class Core_midi : Core {

    private int clock_in_frame;
    [HideInInspector]
    public float ratio;

    /// <summary>
    /// Appends every title on each call; nothing clears the list here, so a second call adds the
    /// whole set again.
    /// </summary>
    public void GetListOfMidiFile() {
        MidiGlobals.ListOfMidiFile.Add("Another piece for Piano,K.176 Mozart");
        MidiGlobals.ListOfMidiFile.Add("Arabesque No. 1 Debussy");
        MidiGlobals.ListOfMidiFile.Add("Ave Maria Liszt");
        MidiGlobals.ListOfMidiFile.Add("Claire de Lune Debussy");
        MidiGlobals.ListOfMidiFile.Add("Fantasia in D, K397 Mozart");
        MidiGlobals.ListOfMidiFile.Add("Fur Elise Beethoven");
        MidiGlobals.ListOfMidiFile.Add("Hungarian Rhapsody №2 Liszt");
        MidiGlobals.ListOfMidiFile.Add("Morning Mood Grieg");
        MidiGlobals.ListOfMidiFile.Add("Nocturne Op. 9, No. 2 Chopin");
        MidiGlobals.ListOfMidiFile.Add("Nocturne Op. 15, No. 2 Chopin");
        MidiGlobals.ListOfMidiFile.Add("Paganini Variations No.7");
        MidiGlobals.ListOfMidiFile.Add("Rondo Alla Turca Mozart");
        MidiGlobals.ListOfMidiFile.Add("Sonata No.14 Op 27 Moonlight Sonata Beethoven");
        MidiGlobals.ListOfMidiFile.Add("The Old Castle Mussorgsky");
        MidiGlobals.ListOfMidiFile.Add("Waltz No. 15 Brahms");

        MidiGlobals.ListOfMidiFile.Add("Bach - Italian Concerto in F Major");
        MidiGlobals.ListOfMidiFile.Add("Bach - Prelude in C Major");
        MidiGlobals.ListOfMidiFile.Add("Beethoven - Tempest Sonata");
        MidiGlobals.ListOfMidiFile.Add("Chopin - Minute Waltz");
        MidiGlobals.ListOfMidiFile.Add("Edvard Grieg - In the Hall of the Mountain King");
        MidiGlobals.ListOfMidiFile.Add("Ennio Morricone - Chi Mai");
        MidiGlobals.ListOfMidiFile.Add("Johann Pachelbel – Canon in D");
        MidiGlobals.ListOfMidiFile.Add("Liszt -  Liebestraume No. 3");
        MidiGlobals.ListOfMidiFile.Add("Rachmaninoff - Piano Concerto No. 2, Op. 18");
        MidiGlobals.ListOfMidiFile.Add("Vivaldi – Spring");

        MidiGlobals.ListOfMidiFile.Add("Requiem for a Dream");
        MidiGlobals.ListOfMidiFile.Add("Gary Jules – Mad World");
        MidiGlobals.ListOfMidiFile.Add("Celine Dion – My heart will go on");
        MidiGlobals.ListOfMidiFile.Add("Linkin Park – Numb");
        MidiGlobals.ListOfMidiFile.Add("Harry Potter Main Theme");
        MidiGlobals.ListOfMidiFile.Add("Evanescence – Lithium");
        MidiGlobals.ListOfMidiFile.Add("David Guetta ft. Sia – Titanium");
        MidiGlobals.ListOfMidiFile.Add("Adele - Someone like you");
        MidiGlobals.ListOfMidiFile.Add("Yiruma - River flows in you");
        MidiGlobals.ListOfMidiFile.Add("Metallica – Nothing Else Matters");
        MidiGlobals.ListOfMidiFile.Add("Beyonce – Halo");
        MidiGlobals.ListOfMidiFile.Add("Radiohead – Creep");
        MidiGlobals.ListOfMidiFile.Add("Bruno Mars – Just The Way You are");
        MidiGlobals.ListOfMidiFile.Add("System Of A Down - Lonely Day");
        MidiGlobals.ListOfMidiFile.Add("Adele – Rolling In The Deep");
        MidiGlobals.ListOfMidiFile.Add("ACDC - Highway To Hell");
        MidiGlobals.ListOfMidiFile.Add("Christina Aguilera – Hurt");
        MidiGlobals.ListOfMidiFile.Add("Kansas - Carry On My Wayward Son");
        MidiGlobals.ListOfMidiFile.Add("The Fray - How To Save a Life");
        MidiGlobals.ListOfMidiFile.Add("The Cranberries – Zombie");
        MidiGlobals.ListOfMidiFile.Add("Brian Adams - Everything I Do, I Do It For You");
        MidiGlobals.ListOfMidiFile.Add("Goo Goo Dolls – Iris");
        MidiGlobals.ListOfMidiFile.Add("Avril Lavigne - Complicated");
        MidiGlobals.ListOfMidiFile.Add("Lady Gaga – Bad Romance");
        MidiGlobals.ListOfMidiFile.Add("Michael Jackson – Bad");
    }

    /// <summary>
    /// Folds any MIDI note number into the range 36 to 83 in steps of 12 and returns its offset
    /// from 36, from 0 to 47. For example, 60 gives 24, 30 becomes 42 and gives 6, and 90 becomes
    /// 78 and gives 42.
    /// </summary>
    public int get_noteid_by_id (int _id) {
        if (_id < 36)
            return get_noteid_by_id(_id + 12);
        if (_id > 35 && _id < 84)
            return  _id - 36 ;
        if (_id > 83)
             return get_noteid_by_id(_id - 12);
        return -1;
    }

    /// <summary>
    /// Converts ticks to seconds. clock_in_frame*Bpm/60000 is ticks per millisecond, its inverse is
    /// milliseconds per tick, and dividing by 1000 gives seconds. With 480 and 120 BPM that is 0.96
    /// ticks per ms, about 1.0417 ms per tick, and a ratio of about 0.0010417, so tick 960 is 1 s.
    /// It reads the clock_in_frame field, so parse_midi sets that field first.
    /// </summary>
    public void clock_to_ms_ratio() {
        ratio = (1f / (clock_in_frame * MidiGlobals.Bpm / 60000f));
        ratio /= 1000f;
    }

    /// <summary>
    /// OrderBy is a stable sort, so notes with equal start times keep their file order. The sorted
    /// copy is built with ToList before it is written back over midi_list by index.
    /// </summary>
    void sort_by_start_time() {
        int i = 0;
        IEnumerable<staff> sorted_midi_list = MidiGlobals.midi_list.OrderBy(
            (staff value) => {
                return value.start_time;
            }
            ).ToList();
        foreach (var el in sorted_midi_list) {
            MidiGlobals.midi_list[i] = el;
            i++;
        }
    }

    public void parse_midi(string _path) {
        // Empties the shared list first, so a load that throws below leaves it empty instead of
        // holding the previous song.
        MidiGlobals.midi_list.RemoveRange(0, MidiGlobals.midi_list.Count);
        int j, i;
        string pattern_start_time = @"^\d+\s";
        string pattern_onnote = @"(?<=.*)On";
        string pattern_offnote = @"(?<=.*)Off";
        string pattern_id = @"(?<=n=)(\d+)\s";
        string pattern_ch = @"(?<=ch=)(\d+)\s";
        string pattern_vel = @"(?<=v=)(\d+)";

        // Resources.Load returns null when no asset exists at midi/ plus _path, and reading text
        // then throws.
        TextAsset myfile = Resources.Load("midi/" + _path, typeof(TextAsset)) as TextAsset;
        string[] words = myfile.text.Split("\n"[0]);

        // The header line holds four space-separated integers in this order: clock value, delta,
        // Bpm and Accuracy. int.Parse throws on anything else.
        string[] mid_info = words[0].Split(" "[0]);
        MidiGlobals.ClockInFrame = int.Parse(mid_info[0]);
        MidiGlobals.delta = int.Parse(mid_info[1]);
        MidiGlobals.Bpm = int.Parse(mid_info[2]);
        MidiGlobals.Accuracy = int.Parse(mid_info[3]);

        clock_in_frame = MidiGlobals.ClockInFrame;
        clock_to_ms_ratio();

        // Scans every line, header included. A line counts as a note-on when it contains "On" and
        // its velocity is not "0", and each such line searches forward through the rest of the
        // file, so the work grows with the square of the line count.
        for (i = 0; i < words.Length; i++) {
            // For each note-on, the first later line with the same note number ends it. That is
            // either an Off line or an On line with velocity 0, which starts no note itself.
            if (Regex.IsMatch(words[i], pattern_onnote) && Regex.Match(words[i], pattern_vel).ToString() != "0")
                for (j = i + 1; j < words.Length; j++)
                    if (Regex.IsMatch(words[j], pattern_offnote) && Regex.Match(words[i], pattern_id).ToString() == Regex.Match(words[j], pattern_id).ToString() ||
                        Regex.IsMatch(words[j], pattern_onnote) && Regex.Match(words[i], pattern_id).ToString() == Regex.Match(words[j], pattern_id).ToString() && Regex.Match(words[j], pattern_vel).ToString() == "0") {
                        // Times come from each line's leading tick times ratio, so duration is the
                        // tick gap in seconds. For example, ticks 960 and 1440 at ratio 0.0010417
                        // give a start of 1.0 s and a duration of 0.5 s. A note-on with no later
                        // ending line adds nothing.
                        MidiGlobals.midi_list.Add(new staff {
                            start_time = int.Parse(Regex.Match(words[i], pattern_start_time).ToString()) * ratio,
                            note = get_noteid_by_id(int.Parse(Regex.Match(words[i], pattern_id).ToString())),
                            duration =  (int.Parse(Regex.Match(words[j], pattern_start_time).ToString()) - int.Parse(Regex.Match(words[i], pattern_start_time).ToString())) * ratio,
                            velocity = int.Parse(Regex.Match(words[i], pattern_vel).ToString()),
                            channel = int.Parse(Regex.Match(words[i], pattern_ch).ToString())
                        });
                        // Stops at the first ending line, so each note-on yields at most one
                        // record.
                        break;
                    }
        }
        // Records are added in note-on line order; sorting puts midi_list in start-time order for
        // its readers.
        sort_by_start_time();
    }

    private void Awake() {
        base.Awake();    
    }

    private void Start() {
    }
}

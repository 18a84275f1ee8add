using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

/// <summary>
/// Overrides the event hooks of Core; Awake must run first, since the handlers rely on the key
/// arrays, the mode dictionary and the preset state it sets up.
/// </summary>
public class Core_Piano : Core
{
    /// <summary>
    /// Groups of keys for the single keyboard; each group needs children named key0 to key11, and
    /// Awake copies them in order into Keys, so at most two groups fit its 24 slots.
    /// </summary>
    public GameObject[] KeysStore;
    /// <summary>
    /// Groups for the x2 layout: Awake reads four entries, with 0 and 1 forming the top row and 2
    /// and 3 the bottom row, and the rotate button tweens only entries 0 and 1.
    /// </summary>
    public GameObject[] KeysStore_x2;

    //Ключи фортепиано
    private GameObject[] Keys = new GameObject[24];
    //Ключи верхней строки (расширенная версия)
    private GameObject[] Keys_x2top = new GameObject[24];
    //Ключи нижней строки (расширенная версия)
    private GameObject[] Keys_x2bot = new GameObject[24];

    //Префаб "ноты"
    public GameObject NotePrefab;

    //Кнопки управления октавами
    public GameObject NextOctave;
    public GameObject PrevOctave;

    
    /// <summary>
    /// Shows the octave that ShowOctave picks: the main keyboard's, or in x2 mode that of the row
    /// chosen by isCurrentLine.
    /// </summary>
    public UILabel DisplayOctave;

    //Модуль обучения
    public GameObject ScrollView;
    /// <summary>
    /// Parent of the list items; each Fill method clears it and adds PrefabItemMidi copies, which
    /// need child labels named "Label" and "path".
    /// </summary>
    public GameObject Grid;
    public GameObject PrefabItemMidi;
    /// <summary>
    /// One shared button whose role changes with the mode: SetFunctionality associates it with
    /// PlayButton, LearnButton or an empty name.
    /// </summary>
    public GameObject Play;
    /// <summary>
    /// UpdateTimeLine reads and writes this slider as a 0 to 1 progress value; holding _SliderThumb
    /// sets isHandel, which turns the slider into a seek control.
    /// </summary>
    public GameObject _Slider;
    public GameObject _SliderThumb;
    
    //Кнопки переключения между модулями
    public GameObject ToPlayer;
    public GameObject ToLearning;
    public GameObject ToAccord;

    //Кнопка ротации пресетов
    public GameObject ToNextPreset;
    /// <summary>
    /// The preset only changes when this object's TweenRotation finishes while ToNextPreset is
    /// still held.
    /// </summary>
    public GameObject RotationTex;

    //Название текущего набора пресетов
    public UILabel PresetNameLabel;

    //Кнопка смены строк фортепиано (работает в режиме расширения) 
    public GameObject ChangeCurrentLine;
    /// <summary>
    /// ShowX2 shows CurrentLineRegion and rotate only in x2 mode, and the x2 button itself is
    /// visible only in the player mode.
    /// </summary>
    public GameObject CurrentLineRegion;
    public GameObject x2;
    /// <summary>
    /// The rotate click replays this object's TweenAlpha from its start every time.
    /// </summary>
    public GameObject shadow;
    public GameObject rotate;
 
    //Текущий итем в выбранном модуле
    private GameObject CurrentItem;
    /// <summary>
    /// The item whose content is loaded (parsed MIDI, loaded record or shown chord); comparing it
    /// with CurrentItem tells the handlers whether to load anew or resume. ResetStage sets it to
    /// null.
    /// </summary>
    private GameObject CurrentItemStore;
    /// <summary>
    /// Key that got the last press; _OnDragOver skips one drag-over on it so the note is not
    /// started twice, and release clears it.
    /// </summary>
    private GameObject justPressedKey;
       
    //Флаг состояния обучения
    private bool isLearn = false;
    /// <summary>
    /// Copy of isLearn taken by SaveStage; SetFunctionality("learning") resumes the lesson only
    /// when it is true.
    /// </summary>
    private bool isLearnStore = false;
	
	/// <summary>
	/// True while the lesson clock runs and FixedUpdate may highlight the next group; false while
	/// highlighted keys wait to be pressed.
	/// </summary>
	private bool ToNextNote = false;
    private bool ToNextNote_store = false;
    private bool isNeedToLoad = true;
    /// <summary>
    /// True while the slider thumb is held; it pauses the lesson clock and makes UpdateTimeLine
    /// seek instead of display progress.
    /// </summary>
    private bool isHandel = false;
    /// <summary>
    /// Playback flag toggled by the Play button and cleared by _WaitForEnd and when leaving the
    /// player mode.
    /// </summary>
    private bool isPlaying = false;
    private bool isSavedStage = false;
    private bool isSelect = false;
    private bool isSelectStore = false;
    /// <summary>
    /// With isX2 set, octave and preset controls act on the top row when isCurrentLine is true and
    /// on the bottom row otherwise.
    /// </summary>
    private bool isX2 = false;
    private bool isRotate = false;
    private bool isCurrentLine = true;

    //Текущий пресет фортепиано
    private int CurrentPreset;
    //Текущая октава
    private int CurrentOctave;
    //текущий верхний пресет
    private int CurrentPreset_top;
    //текущий нижний пресет
    private int CurrentPreset_bot;
    //текущая верхная октава
    private int CurrentOctave_top;
    //текущая нижняя октава
    private int CurrentOctave_bot;
    //Текущий функционал 
    private string CurrentFunctional;
    //Текущий аккорд
    private string CurrentAcc;

    /// <summary>
    /// Number of highlighted keys in the current group still waiting to be pressed; each lesson key
    /// press lowers it, and a new group is chosen only at zero.
    /// </summary>
    private int CountOfSelected = 0;

    /// <summary>
    /// Index of the next unused entry in MidiGlobals.midi_list.
    /// </summary>
    int i = 0;
    
    /// <summary>
    /// The _store fields hold the lesson progress that SaveStage copies and LoadStage restores.
    /// </summary>
    private int CountOfSelected_store = 0;
    private int i_store = 0;
    /// <summary>
    /// currenttime is the lesson clock in seconds, compared with each note's start_time and
    /// advanced by Time.fixedDeltaTime.
    /// </summary>
    private float currenttime;
    private float currenttime_store;

    //Кол-во октав (желательно не трогать)
    private int CountOfOctave = 2;

    //переменная для текущего аккорда
    accordList CurrentAccord;

    /// <summary>
    /// Keys that were highlighted when the lesson was left; LoadStage highlights them again and
    /// then empties the list.
    /// </summary>
    private List<GameObject> StoreSelectedKey = new List<GameObject>();
    /// <summary>
    /// Note numbers already in the group being highlighted, so the grouping loop in FixedUpdate
    /// stops before taking the same note twice.
    /// </summary>
    private List<int> StoreCurrentSelectedKey = new List<int>();

    /// <summary>
    /// Set by the Fill methods so that LateUpdate repositions the grid once after the items change.
    /// </summary>
    private bool isNeedUpdateScrollView = false;

    //Массив-хранитель имен нот
    private string[] notes = new string[] { "c", "c#", "d", "d#", "e", "f", "f#", "g", "g#", "a", "a#", "b" };

    //Массив-хранитель имен пресетов
    private string[] PresetNames = { "Classic", "Chorus", "Flanger", "Fuzz", "Delay", "Reverb"};


    //Хранители названий модулей и их кнопок
    private Dictionary<string, GameObject> CurrentFunctionalStore = new Dictionary<string, GameObject>();
    //Хранитель аккордов
    private Dictionary<string, accordList> AccordStore = new Dictionary<string, accordList>();

    //Наполнение хранителя модулей и кнопок
    private void takeFunctionalStore()
    {
        // The keys must match the values CurrentFunctional takes, because SetFunctionality looks
        // up the old mode's button here; Awake fills this before its first SetFunctionality call.
        CurrentFunctionalStore.Add("player", ToPlayer);
        CurrentFunctionalStore.Add("learning", ToLearning);
        CurrentFunctionalStore.Add("accord", ToAccord);
    }
    //Наполнение хранителя аккордов
    private void takeAccordStore()
    {
      // Each chord lists indices into Keys (0 to 23). Since Keys holds notes[k] plus 12 per
      // octave, C = {12,16,19} is c, e, g in the second octave: a root, then 4 and 7 semitones up;
      // the minor form lowers the middle one by one, as in {12,15,19}.
      AccordStore.Add("A", new accordList(new int[]{9,13,16}));
      AccordStore.Add("A minor", new accordList(new int[]{9,12,16}));

      AccordStore.Add("B", new accordList(new int[]{10, 14,17}));
      AccordStore.Add("B minor", new accordList(new int[]{10,13,17}));

      AccordStore.Add("C", new accordList(new int[]{12,16,19}));
      AccordStore.Add("C minor", new accordList(new int[]{12,15,19}));

      AccordStore.Add("D", new accordList(new int[]{14,18,21}));
      AccordStore.Add("D minor", new accordList(new int[]{14,17,21}));

      AccordStore.Add("E", new accordList(new int[]{16,20,23}));
      AccordStore.Add("E minor", new accordList(new int[]{16,19,23}));

      // F and G put their root in the first octave; the highest index used by any chord is 23, in
      // E, which still fits Keys.
      AccordStore.Add("F", new accordList(new int[]{5,9,12}));
      AccordStore.Add("F minor", new accordList(new int[]{5,8,12}));

      AccordStore.Add("G", new accordList(new int[]{7,11,14}));
      AccordStore.Add("G minor", new accordList(new int[]{7,10,14}));
    }


    //  Функция, которая добавляет скрипты поведения на кнопки
    public override void _Start(GameObject obj)
    {
        // The player mode is the starting mode, so its tab button begins pressed.
        if (GetFunc(obj) == "ToPlayer")
        {
            obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
        }

        // The tween runs from the button's own position to one collider width to the right, so
        // PlayForward marks the bottom row and PlayReverse moves back for the top row.
        if (GetFunc(obj) == "ChangeCurrentLine")
        {
            obj.GetComponent<TweenPosition>().from = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
            obj.GetComponent<TweenPosition>().to = new Vector3(obj.transform.localPosition.x + obj.GetComponent<BoxCollider>().size.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
        }
    }

    //  Функция, которая реализует события по нажатию
    public override void _OnClick(GameObject obj)
    {
        // The name from GetFunc selects the case; these are the names handed to Associate in
        // Awake, the Fill methods and SetFunctionality.
        switch (GetFunc(obj))
        {
            case "rotate":
                // Only KeysStore_x2[0] and [1] are tweened: forward when rotation is turned on,
                // reverse when it is turned off.
                isRotate = !isRotate;

                shadow.GetComponent<TweenAlpha>().ResetToBeginning();
                shadow.GetComponent<TweenAlpha>().Play();


                if (isRotate)
                {
                    KeysStore_x2[0].GetComponent<TweenPosition>().PlayForward();
                    KeysStore_x2[0].GetComponent<TweenRotation>().PlayForward();
                    KeysStore_x2[1].GetComponent<TweenPosition>().PlayForward();
                    KeysStore_x2[1].GetComponent<TweenRotation>().PlayForward();
                }
                else
                {
                    KeysStore_x2[0].GetComponent<TweenPosition>().PlayReverse();
                    KeysStore_x2[0].GetComponent<TweenRotation>().PlayReverse();
                    KeysStore_x2[1].GetComponent<TweenPosition>().PlayReverse();
                    KeysStore_x2[1].GetComponent<TweenRotation>().PlayReverse();
                }

                break;

            case "ChangeCurrentLine":
                // Flips which x2 row the octave and preset controls affect, slides the indicator
                // to match and refreshes both labels for the newly chosen row; no clips are
                // reloaded.
                isCurrentLine = !isCurrentLine;
                
                if (isCurrentLine)
                {
                    obj.GetComponent<TweenPosition>().PlayReverse();
                    
                }
                else
                {
                    obj.GetComponent<TweenPosition>().PlayForward();
                }

                ShowOctave();
                ShowPreset();

                break;

            case "x2":
                // The button look mirrors the flag, and ShowX2 swaps the visible keyboards and
                // reloads clips for the layout now shown.
                isX2 = !isX2;
                obj.GetComponent<UIButton>().state = isX2 ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
                ShowX2(isX2);

                break;

            case "NextOctave":
                // Octave steps go to the row in use: in x2 mode the row chosen by isCurrentLine,
                // otherwise the main keyboard. With CountOfOctave at 2, ToNextOct turns 1 into 2
                // and 2 into 1, and LoadPreset reloads that row's clips.
                if (isX2)
                {
                    if (isCurrentLine)
                    {
                        CurrentOctave_top = ToNextOct(CurrentOctave_top);
                        LoadPreset(CurrentPreset_top, CurrentOctave_top, CountOfOctave);
                    }
                    else
                    {
                        CurrentOctave_bot = ToNextOct(CurrentOctave_bot);
                        LoadPreset(CurrentPreset_bot, CurrentOctave_bot, CountOfOctave);
                    }
                }
                else
                {
                    CurrentOctave = ToNextOct(CurrentOctave);
                    LoadPreset(CurrentPreset, CurrentOctave, CountOfOctave);
                }
                break;
            case "PrevOctave":
                // Same routing as NextOctave; ToPrevOct also wraps, so 1 becomes 2 and 2 becomes
                // 1.
                if (isX2)
                {
                    if (isCurrentLine)
                    {
                        CurrentOctave_top = ToPrevOct(CurrentOctave_top);
                        LoadPreset(CurrentPreset_top, CurrentOctave_top, CountOfOctave);
                    }
                    else
                    {
                        CurrentOctave_bot = ToPrevOct(CurrentOctave_bot);
                        LoadPreset(CurrentPreset_bot, CurrentOctave_bot, CountOfOctave);
                    }
                }
                else
                {
                    CurrentOctave = ToPrevOct(CurrentOctave);
                    LoadPreset(CurrentPreset, CurrentOctave, CountOfOctave);
                }

                break;

            case "LearnButton":

                // isLearn is flipped first, so the octave buttons are disabled or enabled for the
                // new state before anything is loaded.
                isLearn = !isLearn;
                UpdateSwitchOfOct();

                if (isLearn == true)
                {
                    obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                    
                    // A different item was chosen. ResetStage runs before parse_midi because it
                    // empties MidiGlobals.midi_list and nulls CurrentItemStore, and the item is
                    // stored only after parsing.
                    if ((CurrentItemStore != CurrentItem) && (CurrentItem != null))
                    {
                        ResetStage();
                        // The item's path label holds the MIDI path that
                        // FillScrollViewFromMidiList put there.
                        GetComponent<Core_midi>().parse_midi(CurrentItem.transform.FindChild("path").GetComponent<UILabel>().text);

                        CurrentItemStore = CurrentItem;

                        SetFuncToAllKeys("LearnKey");
                    }
                    else
                        if ((CurrentItem == null) || (CurrentItem == CurrentItemStore))
                    {
                        // The same item as before, or none chosen: an earlier lesson exists, so
                        // its saved highlights and counters are restored.
                        if (CurrentItemStore != null)
                        {
                            SetFuncToAllKeys("LearnKey");
                            LoadStage();
                        }
                        else
                            if ((CurrentItem == null) && (CurrentItemStore == null))
                            {
                                // Nothing to learn, so the toggle is undone and the button and
                                // flag stay off.
                                isLearn = false;
                                obj.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                                Debug.Log("SelectTheSong");
                            }
                    }
                }
                else
                if (isLearn == false)
                {
                        // isLearn is already false when SaveStage runs here, so isLearnStore is
                        // saved as false and entering the learning mode later does not resume on
                        // its own; pressing LearnButton again with the same item does, through
                        // LoadStage.
                        SaveStage();

                        obj.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                        SetFuncToAllKeys("key");

                        // Highlighted keys get their Core_button coroutines stopped and the normal
                        // look, and are appended to StoreSelectedKey for LoadStage.
                        foreach (GameObject key in Keys)
                        {
                            if (key.GetComponent<Core_button>().isSelected)
                            {
                                key.GetComponent<Core_button>().StopAllCoroutines();
                                key.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                                StoreSelectedKey.Add(key);
                            }
                        }
                    
                    }

                break;

            case "PlayButton":

                // A new record was chosen: the old clip's end timer is cancelled, and both
                // colliders are disabled so neither can be clicked while the file loads;
                // LoadAudioFile enables them again.
                if ((CurrentItemStore != CurrentItem) && (CurrentItem != null))
                {

                    StopCoroutine("_WaitForEnd");

                    Play.GetComponent<BoxCollider>().enabled = false;
                    CurrentItem.GetComponent<BoxCollider>().enabled = false;

                    // The path label holds the record number, so number 3 loads
                    // performance_record_3.wav from the folder in _forRec.path after a 0.2 second
                    // delay.
                    StartCoroutine(DoLoadAudioFile(0.2f, Path.Combine(_forRec.path, "performance_record_" + CurrentItem.transform.FindChild("path").GetComponent<UILabel>().text + ".wav"), CurrentItem));

                    CurrentItemStore = CurrentItem;
                }
                else
                    if ((CurrentItem == null) || (CurrentItem == CurrentItemStore))
                {
                    if (CurrentItemStore != null)
                    {
                        // The same record: Play toggles between play and pause. The end timer gets
                        // the remaining time, for example 18 seconds for a 30 second clip paused
                        // at 12, and pausing cancels it so it cannot stop the clip later.
                        isPlaying = !isPlaying;

                        if (isPlaying)
                        {
                            obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                            StartCoroutine("_WaitForEnd", (audio.clip.length - audio.time));
                            audio.Play();
                        }
                        else
                        {
                            StopCoroutine("_WaitForEnd");
                            obj.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                            audio.Pause();
                        }
                    }
                    else
                        if ((CurrentItem == null) && (CurrentItemStore == null))
                    {
                        Debug.Log("SelectTheSong");
                    }
                }
                break;
            case "parsmidiItem":
                // parsmidiItem and file clicks only change which item is highlighted; loading
                // waits for Play or a double click.
                WorkWithCurrentItem(obj);
                break;

            case "file":
                WorkWithCurrentItem(obj);
                break;
            case "ToPlayer":
                // Clicking the tab of the mode already shown does nothing.
                if (CurrentFunctional != "player")
                {
                    SetFunctionality("player");

                    obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                }
                break;
            case "ToLearning":
                if (CurrentFunctional != "learning")
                {
                    SetFunctionality("learning");

                    obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                }
                break;
            case "ToAccord":
                if (CurrentFunctional != "accord")
                {
                    SetFunctionality("accord");

                    obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                }
                break;
            case "accordItem":
                // WorkWithCurrentItem leaves CurrentItem at this item or, if it was already
                // chosen, at null. TurnAccord undoes itself when applied twice, so the chord shown
                // so far is swapped back first and then the new one is swapped in. Clicking C then
                // D shows only D; clicking C twice shows nothing.
                WorkWithCurrentItem(obj);

                if (CurrentItemStore != null)
                {
                    // The path label holds the chord name, which is the key into AccordStore.
                    TurnAccord(AccordStore[CurrentItemStore.transform.FindChild("path").GetComponent<UILabel>().text]);
                }

                CurrentItemStore = CurrentItem;

                if (CurrentItem != null)
                {
                    TurnAccord(AccordStore[obj.transform.FindChild("path").GetComponent<UILabel>().text]);
                }

                break;
            default: break;
        }
    }

    // Обработка события OnPress
    public override void _OnPress(GameObject obj, bool ispressed)
    {
        // Presses go by the object's current name, so the same key acts as a free key or a lesson
        // key depending on SetFuncToAllKeys.
        switch (GetFunc(obj))
        {
            case "key":
                {
                    if (ispressed == true)
                    {
                        // Remembering the key lets _OnDragOver ignore the drag-over that follows a
                        // press on the same key.
                        justPressedKey = obj;

                        PressKey(obj);
                        obj.GetComponent<Core_button>().PlayNote(obj.audio.clip);
                    }
                    else
                    {
                        justPressedKey = null;
                        obj.GetComponent<Core_button>().StopNote();
                        UnPressKey(obj);
                    }

                    break;
                }
            case "LearnKey":
                {
                    if (ispressed == true)
                    {
                        // Only highlighted keys react in a lesson: the note plays for the duration
                        // stored by SelectKey, the group count drops, and the key loses its
                        // highlight but shows as pressed.
                        if (obj.GetComponent<Core_button>().isSelected)
                        {
                            PlayNote(obj.audio.clip, obj.GetComponent<Core_button>()._duration);

                            CountOfSelected--;

                            obj.GetComponent<Core_button>().isSelected = false;
                            obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                        }
                    }
                    else
                    if (!obj.GetComponent<Core_button>().isSelected)
                    {
                        // A release on a key that is still highlighted keeps its Hover look; only
                        // keys already pressed out return to normal.
                        obj.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                    }

                    break;
                }

            case "_SliderThumb":
                {
                    // In the learning mode this flag alone drives seeking, through FixedUpdate and
                    // UpdateTimeLine.
                    isHandel = ispressed;

                    if (CurrentFunctional == "player")
                    {
                        if (ispressed == true)
                        {
                            // The clip is muted while seeking, and the end timer stops because the
                            // remaining time changes with the seek. On release the timer restarts
                            // with length minus the new position, if the clip is playing.
                            audio.mute = true;

                            StopCoroutine("_WaitForEnd");
                        }
                        else
                        {
                            audio.mute = false;

                            if (audio.clip != null && isPlaying)
                                StartCoroutine("_WaitForEnd", (audio.clip.length - audio.time));
                        }
                    }

                    break;
                }

            case "ToNextPreset":
                {
                      // The handler is added on press and removed on release, so the preset
                      // advances only if the rotation tween finishes while the button is still
                      // held; an early release reverses the tween with no change.
                      if (ispressed == true)
                    {
                        EventDelegate.Add(RotationTex.GetComponent<TweenRotation>().onFinished, _ToNextPreset);

                        RotationTex.GetComponent<TweenRotation>().PlayForward();
                    }
                    else
                    {
                        EventDelegate.Remove(RotationTex.GetComponent<TweenRotation>().onFinished, _ToNextPreset);

                        RotationTex.GetComponent<TweenRotation>().PlayReverse();
                    } 

                    break;
                }
        }
    }

    // Обработка события DragOver
    public override void _OnDragOver(GameObject obj)
    {
        switch (GetFunc(obj))
        {
            case "key":
                {
                    // The drag-over right after a press on the same key is skipped once and the
                    // marker cleared, so the note is not started twice.
                    if (justPressedKey == obj)
                    {
                        justPressedKey = null;

                        return;
                    }
                    else
                    {
                        // Dragging onto another key plays it as if it were pressed.
                        PressKey(obj);
                        obj.GetComponent<Core_button>().PlayNote(obj.audio.clip);
                    }

                    break;
                }

            case "LearnKey":
                {
                    // Dragging across lesson keys counts as pressing them, so highlighted notes
                    // can be swept in one motion.
                    _OnPress(obj, true);
                    break;
                }
        }
    }

    // Обработка события DragOut
    public override void _OnDragOut(GameObject obj)
    {
        switch (GetFunc(obj))
        {
            case "key":
                {
                    // Leaving a key stops its note and restores its look.
                    obj.GetComponent<Core_button>().StopNote();
                    UnPressKey(obj);

                    break;
                }
            case "LearnKey":
                {
                    // For lesson keys, leaving acts as a release, which only resets keys that are
                    // no longer highlighted.
                    _OnPress(obj, false);
                    break;
                }

        }
    }

    // Обработка двойного клинка
    public override void _OnDoubleClick(GameObject obj)
    {
        switch (GetFunc(obj))
        {
            case "parsmidiItem":
                {
                    // Starts this item's lesson from scratch: progress and CurrentItemStore are
                    // cleared and isLearn is set to false. The OnClick sent to Play, bound to
                    // LearnButton in this mode, then turns learning on and meets the branch that
                    // parses a new item.
                    ResetStage();
                    isLearn = false;

                    if (CurrentItem != null)
                        CurrentItem.GetComponent<UIButton>().state = UIButtonColor.State.Normal;

                    CurrentItem = obj;

                    CurrentItem.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
                    Play.GetComponent<Core_button>().SendMessage("OnClick", SendMessageOptions.RequireReceiver);

                    SetFuncToAllKeys("LearnKey");

                    break;
                }
            case "file":
                {
                    // Loads and plays the record directly; both CurrentItem and CurrentItemStore
                    // are set to it, so a later Play click pauses instead of reloading.
                    StopCoroutine("_WaitForEnd");

                    obj.GetComponent<BoxCollider>().enabled = false;
                    Play.GetComponent<BoxCollider>().enabled = false;

                    StartCoroutine(DoLoadAudioFile(0.2f, Path.Combine(_forRec.path, "performance_record_" + obj.transform.FindChild("path").GetComponent<UILabel>().text + ".wav"), obj));

                    CurrentItem = obj;
                    CurrentItemStore = obj;
                    obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;

                    break;
                }
        }
    }

    // Обработка события Записи 
    public override void _ReciveMessage(string func, int from)
    {
         switch(func)
        {
            case "UpdatePlaylist":
                {
                    // The list is rebuilt only while the player mode shows records, since in the
                    // other modes the grid holds MIDI or chord items.
                    if (CurrentFunctional == "player")
                    {
                        FillScrollViewFromRecords();
                    }
                    break;
                }
        }

    }

    // Метод определяющий номер пред. октавы
    private int ToPrevOct(int _CurrentOct)
    {
        // Wraps downward over 1 to CountOfOctave: with 2 octaves, 2 gives 1 and 1 gives 2.
        if (_CurrentOct - 1 >= 1)
            return _CurrentOct - 1;
        else
            return CountOfOctave;
    }
    // Метод блокирующий кнопки переключения октав при обучении
    private void UpdateSwitchOfOct()
    {
        // During a lesson SelectKey sets the octave itself, so the manual octave buttons stay
        // disabled while isLearn is true.
        NextOctave.GetComponent<UIButton>().isEnabled = !isLearn;
        PrevOctave.GetComponent<UIButton>().isEnabled = !isLearn;
    }
    // Метод определяющий номер следующей октавы
    private int ToNextOct(int _CurrentOct)
    {
        // Wraps upward: with 2 octaves, 1 gives 2 and 2 gives 1.
        if (_CurrentOct + 1 <= CountOfOctave)
            return _CurrentOct + 1;
        else
            return 1;
    }

    // Метод изменяющий тему клавиш по нажатию на аккорд из списка
    private void TurnAccord(accordList _acc)
    {
        string temp;

        // Swapping the normal and hover sprites of each chord key marks it; applying the same
        // chord again swaps them back, which the accordItem case relies on. The ids must be valid
        // indices in Keys.
        foreach (int id in _acc.idKey)
        {
            temp = Keys[id].GetComponent<UIButton>().hoverSprite;
            Keys[id].GetComponent<UIButton>().hoverSprite = Keys[id].GetComponent<UIButton>().normalSprite;
            Keys[id].GetComponent<UIButton>().normalSprite = temp;
        }
    }

    // Метод сохранения состояния обучения с виду, если пользователь вышел из этого модуля
    private void SaveStage()
    {
        // SetFunctionality calls this while isLearn is still true, and LearnButton calls it after
        // isLearn is already false, so isLearnStore records which of the two it was.
        currenttime_store = currenttime;
        i_store = i;

        CountOfSelected_store = CountOfSelected;

        ToNextNote_store = ToNextNote;

        isLearnStore = isLearn;
        
        // Highlighted keys are stopped, shown as normal and remembered, while their isSelected
        // stays set.
        foreach (GameObject key in Keys)
        {
            if (key.GetComponent<Core_button>().isSelected)
            {
                key.GetComponent<Core_button>().StopAllCoroutines();
                key.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                StoreSelectedKey.Add(key);
            }
        }

        // Clearing ToNextNote keeps the lesson clock from advancing while away; LoadStage puts
        // back the saved value.
        ToNextNote = false;

    }
    // Метод загрузки того же состояния, что и при сохранении
    private void LoadStage()
    {
        currenttime = currenttime_store;
        i = i_store;

        CountOfSelected = CountOfSelected_store;

        ToNextNote = ToNextNote_store;

        // Restoring sets isLearn to true whatever isLearnStore held.
        isLearn = true;

        // Keys remembered by SaveStage get their highlight and isSelected back, and then the list
        // is emptied so the next save starts fresh.
        foreach (GameObject key in StoreSelectedKey)
        {
            key.GetComponent<UIButton>().state = UIButtonColor.State.Hover;
            key.GetComponent<Core_button>().isSelected = true;
        }

        StoreSelectedKey.RemoveRange(0, StoreSelectedKey.Count);
    }
	
	// Метод закрытия состояния обучения (сброса)
    private void ResetStage()
    {
        // Clock, note index and group count go back to zero, and ToNextNote is true so FixedUpdate
        // may highlight the first group at once.
        currenttime = 0;
        i = 0;

        CountOfSelected = 0;

        ToNextNote = true;

        StoreCurrentSelectedKey.RemoveRange(0, StoreCurrentSelectedKey.Count);

        foreach (GameObject key in Keys)
        {
            if (key.GetComponent<Core_button>().isSelected == true)
            {
                key.GetComponent<Core_button>().StopAllCoroutines();
                key.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                key.GetComponent<Core_button>().isSelected = false;
            }
        }

        StoreSelectedKey.RemoveRange(0, StoreSelectedKey.Count);


        // With no stored item, the next LearnButton or Play click treats the current item as new
        // and loads it again.
        CurrentItemStore = null;
		
        // The parsed note list is emptied too, so parse_midi has to run after this, not before.
        MidiGlobals.midi_list.RemoveRange(0, MidiGlobals.midi_list.Count);
    }

    // Метод реализации события на эелементе из ScrollView
    private void WorkWithCurrentItem(GameObject obj)
    {
        // Clicking another item moves the highlight to it, clicking the highlighted item clears it
        // and leaves CurrentItem null, and with nothing chosen the clicked item becomes current.
        // CurrentItemStore is not touched here.
        if ((CurrentItem != null) && CurrentItem != obj)
        {
            CurrentItem.GetComponent<UIButton>().state = UIButtonColor.State.Normal;

            obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
            CurrentItem = obj;
        }
        else
            if ((CurrentItem != null) && CurrentItem == obj)
        {
            CurrentItem.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
            CurrentItem = null;
        }
        else
            if (CurrentItem == null)
        {
            obj.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
            CurrentItem = obj;
        }
    }

    // Метод очистки ScrollView
    private void ClearScrollView()
    {
        // Destroy in Unity takes effect only after the current update, so childCount does not
        // change inside this loop and each index stays valid.
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            Destroy(Grid.transform.GetChild(i).gameObject);
        }
    }

    // Метод наполнения ScrollView из хранителя аккордов
    private void FillScrollViewFromAccord()
    {
        if ((ScrollView != null) && (Grid != null))
        {
            ClearScrollView();

            GameObject newItem;
            // Items follow the order of AccordStore.Keys; both labels get the chord name, and the
            // path label is later used as the dictionary key.
            var sortAcc = AccordStore.Keys.ToList();

            for (int i = 0; i < AccordStore.Count; i++)
            {
                newItem = Instantiate(PrefabItemMidi) as GameObject;

                newItem.name = "accord " + i;

                newItem.transform.parent = Grid.transform;
                newItem.transform.localScale = new Vector3(1, 1, 1);

                newItem.transform.FindChild("Label").GetComponent<UILabel>().text = sortAcc[i];
                newItem.transform.FindChild("path").GetComponent<UILabel>().text = sortAcc[i];

                newItem.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                Associate(newItem, "accordItem");
            }

            isNeedUpdateScrollView = true;
        }
    }
    // Метод наполнения ScrollViewиз файлового хранилища Parsmidi
    private void FillScrollViewFromMidiList()
    {
        
        if ((ScrollView != null) && (Grid != null))
        {
            ClearScrollView();

            GameObject newItem;
            int i = 0;

            // The visible label numbers items from 1, while the path label keeps the plain path
            // for parse_midi.
            foreach (string path in MidiGlobals.ListOfMidiFile)
            {
                i++;

                newItem = Instantiate(PrefabItemMidi) as GameObject;

                newItem.name = "midi " + i;

                newItem.transform.parent = Grid.transform;
                newItem.transform.localScale = new Vector3(1, 1, 1);

                newItem.transform.FindChild("Label").GetComponent<UILabel>().text = i + ". " + path;
                newItem.transform.FindChild("path").GetComponent<UILabel>().text = path;

                newItem.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                Associate(newItem, "parsmidiItem");
            }

            isNeedUpdateScrollView = true;
        }
        
        
    }

    // Метод наполнения ScrollView коллекцией записей исполнительских данных
    private void FillScrollViewFromRecords()
    {
        if ((ScrollView != null) && (Grid != null))
        {
            ClearScrollView();

            int recNum;
            GameObject newItem;

            // rec_number defaults to 1, and records are numbered from 1 to rec_number - 1; with
            // rec_number 4, files 1, 2 and 3 are checked and any missing one is left out.
            recNum = PlayerPrefs.GetInt("rec_number", 1);

            for (int i = 0; i < recNum - 1; i++)
            {
                if (File.Exists(Path.Combine(_forRec.path, "performance_record_" + (i+1) + ".wav")))
                {
                    newItem = Instantiate(PrefabItemMidi) as GameObject;

                    newItem.name = "playlist " + i;

                    newItem.transform.parent = Grid.transform;
                    newItem.transform.localScale = new Vector3(1, 1, 1);

                    newItem.transform.FindChild("Label").GetComponent<UILabel>().text = "Record " + (i+1);
                    // Only the number goes into the path label; the Play and double-click handlers
                    // rebuild the file name from it.
                    newItem.transform.FindChild("path").GetComponent<UILabel>().text = (i + 1).ToString();

                    newItem.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                    Associate(newItem, "file");
                }
            }

            isNeedUpdateScrollView = true;
        }

    }

    // Метод установки стандартного сотояния оформления для каждого модуля
    private void ToNormalStateOnFunctionality()
    {

        //Состояния: Текущий Функционал + isLearn
        //функционал Player

        switch(CurrentFunctional)
        {
            case "player":
                {
                    // Player: the keys play freely, Play is shown unpressed and the x2 button is
                    // available.
                    isLearn = false;
                    Play.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                    SetFuncToAllKeys("key");

                    x2.SetActive(true);

                    break;
                }
            
            //функционал Learning
            case "learning":
                {
                    // Learning: any clip is stopped, and the Play look and the key names follow
                    // isLearn, which LoadStage may have set just before.
                    audio.Stop();

                    Play.GetComponent<UIButton>().state = isLearn ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
                    SetFuncToAllKeys(isLearn ? "LearnKey" : "key");

                    x2.SetActive(false);

                    break;
                }

            //функционал Accord
            case "accord":
                {
                    // Accord: learning is turned off, the keys play freely, and the x2 button is
                    // hidden as in the learning mode.
                    isLearn = false;


                    //платер тут не грает а у нас стоит вермя на длительность песни вот и останавливаем
                    audio.Stop();

                    Play.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                    SetFuncToAllKeys("key");

                    x2.SetActive(false);
   
                    break;
                }
        }
    }

    // Метод установки функционала (на входе - новый функционал)
    private void SetFunctionality(string _func)
    {
        //Переводим стандартное оформление кнопки, на которой находимся, в состояние Normal (все для того, чтобы была возможность вернуться на любую другую кнопку из текущей)
        CurrentFunctionalStore[CurrentFunctional].GetComponent<UIButton>().state = UIButtonColor.State.Normal;

        if (isSelect)
        {
            CurrentItem.GetComponent<Core_button>().SendMessage("OnClick", SendMessageOptions.RequireReceiver);
            isSelect = false;
        }

        // Leaving the chord viewer re-clicks the shown chord item, which deselects it and swaps
        // its keys back through the accordItem case, then forgets it.
        if (CurrentFunctional == "accord")
        {
            if (CurrentItemStore != null)
            {
                _OnClick(CurrentItemStore);
                CurrentItemStore = null;
            }
        }

        if (CurrentFunctional == "player")
        {
            // Playback is stopped on the way out, so its end timer goes with it.
            StopCoroutine("_WaitForEnd");
            isPlaying = false;

            // Leaving the player mode with x2 on clicks x2 off, because its button is hidden in
            // the other modes and ShowX2 restores the single keyboard.
            if ((x2 != null) && isX2)
            {
                _OnClick(x2);
            }
        }


        switch (_func)
        {
            //если функционал Player, то
            case "player":
                {
                    // A running lesson is saved while isLearn is still true, so isLearnStore
                    // becomes true and returning to learning resumes it.
                    if (isLearn)
                    {
                        SaveStage();
                        isLearn = false;
                    }

                    // Play becomes a play and pause button for records, and the list shows the
                    // records on disk.
                    Associate(Play, "PlayButton");

                    FillScrollViewFromRecords();

                    //текущий функционал записываем
                    CurrentFunctional = _func;
                    //делаем его анимированным, так как находимся непосредственно нем (расшифровку состояний атрибутов происходит в ToNormalStateOnFunctionality)
                    ToNormalStateOnFunctionality();

                    break;
                }

            //если функционал Learning, то
            case "learning":
                {
                    //так как learning уже существовал до перехода на него (почему не записали раньше:) )
                    //то загружаем те же данные, что были при его выходе (ибо мы во время learning могли переходить на другие функционалы и где-то записали в его переменки новые данные)
                    if (isLearnStore)
                    {
                        // LoadStage restores the saved lesson and sets isLearn before
                        // ToNormalStateOnFunctionality reads it to set the keys and the Play look.
                        LoadStage();
                    }

                    // In this mode Play is the lesson toggle, and the list shows the MIDI files
                    // gathered by GetListOfMidiFile in Awake.
                    Associate(Play, "LearnButton");


                    FillScrollViewFromMidiList();


                    //текущий функционал записываем
                    CurrentFunctional = _func;
                    //делаем его анимированным, так как находимся непосредственно нем (расшифровку состояний атрибутов происходит в ToNormalStateOnFunctionality)
                    ToNormalStateOnFunctionality();

                    break;
                }

            //если функционал Accord, то
            case "accord":
                {
                    //при входе на данный функционал перестаем обучаться
                    if (isLearn)
                    {
                        SaveStage();
                        isLearn = false;
                    }

                    // With an empty name Play matches no case in _OnClick, so it does nothing in
                    // this mode.
                    Associate(Play, string.Empty);

                    FillScrollViewFromAccord();

                    //текущий функционал записываем
                    CurrentFunctional = _func;
                    //делаем его анимированным, так как находимся непосредственно нем (расшифровку состояний атрибутов происходит в ToNormalStateOnFunctionality)
                    ToNormalStateOnFunctionality();
 
                    break;
                }
        }

        // Runs last, once isLearn has its final value for the new mode.
        UpdateSwitchOfOct();
    }
    
    // Метод определения постфикса 
    private string GetPostfixByPath(string path)
    {
        // Returns the last three characters, for example "wav" from "performance_record_2.wav";
        // the path needs at least three characters.
        string type = string.Empty;

        for (int i = path.Length - 3; i < path.Length; i++)
        {
            type += path[i];
        }

        return type;
    }

    // Метод ожидания окончания воспроизведения
    private IEnumerator _WaitForEnd(float time)
    {
        // Started by name so StopCoroutine("_WaitForEnd") elsewhere can cancel it; after the wait
        // the clip is stopped and rewound, and Play is shown unpressed.
        yield return new WaitForSeconds(time);

        audio.Stop();
        audio.time = 0;
        isPlaying = false;
        Play.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
    }

    // Метод запуска функционала Audio файл по waitTime 
    private IEnumerator DoLoadAudioFile(float waitTime, string path, GameObject _this)
    {
        // The wait comes before the load, and the colliders the caller disabled stay off during
        // it.
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(LoadAudioFile(path, _this));
    }

    // Метод загрузки файлов mp3 и wav также воспроизведения их содержимого на фортепиано
    private IEnumerator LoadAudioFile(string path, GameObject _this)
    {
        // new_clip stays null unless the suffix is "mp3" or "wav".
        AudioClip new_clip = null;
        string type = GetPostfixByPath(path);

        //обращаемся к папке с записями по path
        WWW www = new WWW("file: //" + path);

        //ждем до тех пор, когда получим ответ
        yield return www; 

        // If the first URL form fails, the file is retried with two more forms of the file scheme,
        // each after logging the previous error.
        if (www.error != null)
        {
            Debug.Log(www.error);
            www = new WWW("file://" + path);

            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error);
                www = new WWW("file:///" + path);
                yield return www;

                if (www.error != null)
                {
                    Debug.Log(www.error);
                    // Nothing was loaded, so the item is not stored and Play tries it again.
                    CurrentItemStore = null;
                    _this.GetComponent<BoxCollider>().enabled = true;
                    Play.GetComponent<BoxCollider>().enabled = true;
                }
            }
        }

        // After a successful load the clip type follows the file suffix from GetPostfixByPath.
        if (www.error == null)
        {
            if (type == "mp3")
            {
                new_clip = www.GetAudioClip(false, false, AudioType.MPEG);
            }
            else
                if (type == "wav")
            {
                new_clip = www.GetAudioClip(false, false, AudioType.WAV);
            }

            // The new clip replaces the old one and plays from 0, Play shows as pressed, and the
            // end timer gets the full clip length.
            if (www.progress == 1)
            {
                new_clip.name = "Record" + _this.transform.FindChild("path").GetComponent<UILabel>().text;
                audio.clip = new_clip;

                audio.Stop();
                audio.time = 0;

                audio.Play();
                isPlaying = true;
                Play.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;

                // The colliders are re-enabled here, after a load that finished without error, or
                // above, once every form of the URL has failed.
                _this.GetComponent<BoxCollider>().enabled = true;
                Play.GetComponent<BoxCollider>().enabled = true;

                StartCoroutine("_WaitForEnd", (audio.clip.length - audio.time));

                www = null;
                // Frees assets no longer referenced, such as the clip the audio source held
                // before.
                Resources.UnloadUnusedAssets();
            }
        }

    }




    // Метод получения следующего пресета или первого, если следующего не существует
    private int _GetNextPreset(int _CurrentPreset)
    {
        // Presets are numbered 1 to PresetNames.Length and wrap: with 6 names, 3 gives 4 and 6
        // gives 1.
        if (_CurrentPreset < PresetNames.Length)
            return _CurrentPreset + 1;
        else
            return 1;
    }


    // Метод перехода к следующему пресету
    private void _ToNextPreset()
    {
        // Follows the same row choice as the octave buttons, then reloads that row's clips with
        // the new preset.
        if (isX2)
        {
            if (isCurrentLine)
            {
                CurrentPreset_top = _GetNextPreset(CurrentPreset_top);
                LoadPreset(CurrentPreset_top, CurrentOctave_top, CountOfOctave);
            }
            else
            {
                CurrentPreset_bot = _GetNextPreset(CurrentPreset_bot);
                LoadPreset(CurrentPreset_bot, CurrentOctave_bot, CountOfOctave);
            }
        }
        else
        {
            CurrentPreset = _GetNextPreset(CurrentPreset);
            LoadPreset(CurrentPreset, CurrentOctave, CountOfOctave);
        }
    }

    // Метод загрузки непосредственно выбранного пресета и завершение с его октавной позиции (Октава_Начала до Октава_Начала+Кол-во_Октав)
    private void LoadPreset(int preset, int StartOctave, int count)
    {
        // Maps the shown octave to two sample octaves: 1 loads octaves 2 and 3, 2 loads 4 and 5,
        // and any other value keeps first 0 and last 1.
        int id = 0;
        int first = 0, last = 1;

        switch (StartOctave)
        {
            case 1:
                first = 2;
                last = 3;
                break;
            case 2:
                first = 4;
                last = 5;
                break;
        }

        //Обращение к звукам инструментов в папке Resources/piano/, со сменой пути по мере перебора октав и нот

        if (isX2)
        {
            // The target array follows isX2 and isCurrentLine, which is why ShowX2 changes
            // isCurrentLine to load each row in turn.
            if (isCurrentLine)
            {
                SetClipToAllKey(Keys_x2top, first, last, preset);
            }
            else
            {
                SetClipToAllKey(Keys_x2bot, first, last, preset);
            }
        }
        else
        {
            SetClipToAllKey(Keys, first, last, preset);
        }

        // The labels are refreshed for whichever row isX2 and isCurrentLine now select.
        ShowOctave();
        ShowPreset();
    }

    // Метод последовательной загрузки пресета на клавиатуре(first,last задают диапазон октав необходимых для загрузки из стандартных 12)
    private void SetClipToAllKey(GameObject[] _keys, int first, int last, int preset)
    {
        int i = 0;
        Debug.Log("First = " + first + "; Last = " + last);
        // Fills 12 keys per sample octave from Resources with the path piano/preset/note plus
        // octave. With preset 1, first 2 and last 3, _keys[1] gets "piano/1/c#2" and _keys[13]
        // gets "piano/1/c#3". The array needs 12 slots per octave in the range, so 24 for two.
        for (int j = first; j <= last; j++)
        {
            for (int k = 0; k < notes.Length; k++)
            {
                _keys[k + i].audio.clip = Resources.Load("piano/" + preset + "/" + notes[k] + j, typeof(AudioClip)) as AudioClip;
            }

            i = i + notes.Length;
        }
    }

    // Метод, переопределяя CS_Функции, устанавливает новые CS_Функции на набор кнопок (на вход - имя новой CS_Функции)
    private void SetFuncToAllKeys(string _func)
    {
        // Only the main Keys array is rebound; the x2 rows keep the "key" name set in Awake.
        foreach (GameObject key in Keys)
        {
            Associate(key, _func);
        }
    }

    // Метод отображения название текущего пресета
    private void ShowPreset()
    {
        if (PresetNameLabel != null)
        {
            if (isX2)
            {
                if (isCurrentLine)
                {
                    // Presets are numbered from 1, so preset 3 shows PresetNames[2], "Fuzz".
                    PresetNameLabel.text = PresetNames[CurrentPreset_top - 1];
                }
                else
                {
                    PresetNameLabel.text = PresetNames[CurrentPreset_bot - 1];
                }
            }
            else
            {
                PresetNameLabel.text = PresetNames[CurrentPreset - 1];
            }

        }
    }

    // Метод отображения текущей октавы фортепиано
    private void ShowOctave()
    {
        if (DisplayOctave != null)
        {
            if (isX2)
            {
                if (isCurrentLine)
                {
                    // Adding to string.Empty turns the octave number into its text.
                    DisplayOctave.text = string.Empty + CurrentOctave_top;
                }
                else
                {
                    DisplayOctave.text = string.Empty + CurrentOctave_bot;
                }
            }
            else
            {
                DisplayOctave.text = string.Empty + CurrentOctave;
            }
        }
    }

    // Метод проиграния ноты на определенную длительность
    private void PlayNote(AudioClip _clip, float _duration)
    {


        // The note is spawned under the object named "UI Root", which has to exist, and
        // PlayAndDestroyNote receives the clip and the duration; the key itself plays nothing
        // here.
        GameObject newNote = Instantiate(NotePrefab) as GameObject;
        newNote.transform.parent = GameObject.Find("UI Root").transform;
        newNote.GetComponent<PlayAndDestroyNote>().PlayAndDestroy(_clip, _duration);

    }

    // Метод установки нажатого фона для кнопки
    private void PressKey(GameObject _key)
    {
        // Only the key's look changes here; its sound is started and stopped by Core_button's
        // PlayNote and StopNote in the handlers.
        _key.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
    }

    // Метод установки обычных фонов для кнопки
    private void UnPressKey(GameObject _key)
    {
        _key.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
    }

    // Метод выделения ноты на фортепиано определенным фоном кнопок
    private void SelectKey(int NoteId, float _duration)
    {
        // Each octave step covers the 24 keys: note 30 gives octave 30 / 24 + 1 = 2, the keyboard
        // is loaded for octave 2, and Keys[30 - 24] = Keys[6] is highlighted; note 5 gives octave
        // 1 and Keys[5].
        int octave = (NoteId) / Keys.Length + 1;

        // CurrentOctave is updated as well, so the octave label matches the loaded range.
        CurrentOctave = octave; LoadPreset(CurrentPreset, octave, CountOfOctave);

        Keys[NoteId - (Keys.Length * (octave - 1))].GetComponent<UIButton>().state = UIButtonColor.State.Hover;
        Keys[NoteId - (Keys.Length * (octave - 1))].GetComponent<Core_button>().isSelected = true;
        // The duration stays on the key so the lesson key press can play the note for that long.
        Keys[NoteId - (Keys.Length * (octave - 1))].GetComponent<Core_button>()._duration = _duration;
    }

    //Метод отображения двух строк фортепиано в режиме x2
    private void ShowX2(bool isShow)
    {
        // Swaps the single keyboard for the two-row layout, or back, and shows the row controls
        // only with two rows.
        foreach (GameObject key in KeysStore)
        {
            key.SetActive(!isShow);
        }

        foreach (GameObject key in KeysStore_x2)
        {
            key.SetActive(isShow);
        }
		
		CurrentLineRegion.SetActive(isShow);
        rotate.SetActive(isShow);

        if (isShow)
        {
            // Both rows are reloaded by flipping isCurrentLine, which LoadPreset reads to pick the
            // row. The row loaded last is the one the flag named before, so the flag ends
            // unchanged and the labels show that row; for example, starting from true, the bottom
            // row loads with false and then the top with true.
            if (isCurrentLine)
            {
                isCurrentLine = false;

                LoadPreset(CurrentPreset_bot, CurrentOctave_bot, CountOfOctave);

                isCurrentLine = true;

                LoadPreset(CurrentPreset_top, CurrentOctave_top, CountOfOctave);

            }
            else
            {
                isCurrentLine = true;

                LoadPreset(CurrentPreset_top, CurrentOctave_top, CountOfOctave);

                isCurrentLine = false;

                LoadPreset(CurrentPreset_bot, CurrentOctave_bot, CountOfOctave);
            }
        }
        else
        {
            // Back on one row, the main keyboard gets its own preset and octave again.
            LoadPreset(CurrentPreset, CurrentOctave, CountOfOctave);
        }
    }

    // Метод, заполняющий массивы кнопками и назначает коллбэк
    // Метод, загружающий исходные данные
    private void Awake()
    {
        // Core's Awake runs first, before the keys are gathered and associated.
        base.Awake();

        int index = 0;
        // The main keys are only copied here; their names come later from SetFuncToAllKeys when
        // SetFunctionality("player") runs.
        foreach (GameObject key in KeysStore)
        {
            for (int j = 0; j < 12; j++)
            {
                Keys[index + j] = key.transform.FindChild("key" + j).gameObject;
            }

            index += 12;
        }

        index = 0;
        // i takes 0 and 2: pass 0 fills Keys_x2top from groups 0 and 1, and pass 2 fills
        // Keys_x2bot from groups 2 and 3, with the second group of each pair going to slots 12 to
        // 23.
        for (int i = 0; i < 4; i += 2)
        {
            for (int j = 0; j < 12; j++)
            {
                if (i == 0)
                {
                    Keys_x2top[j] = KeysStore_x2[i].transform.FindChild("key" + j).gameObject;
                    Keys_x2top[j + 12] = KeysStore_x2[i + 1].transform.FindChild("key" + j).gameObject;
                    Associate(Keys_x2top[j], "key");
                    Associate(Keys_x2top[j + 12], "key");


                }
                else
                    if (i == 2)
                {
                    Keys_x2bot[j] = KeysStore_x2[i].transform.FindChild("key" + j).gameObject;
                    Keys_x2bot[j + 12] = KeysStore_x2[i + 1].transform.FindChild("key" + j).gameObject;
                    Associate(Keys_x2bot[j], "key");
                    Associate(Keys_x2bot[j + 12], "key");
                }
            }
        }

        // Each control is associated only when it is set.
        if (NextOctave != null) Associate(NextOctave, "NextOctave");
        if (PrevOctave != null) Associate(PrevOctave, "PrevOctave");

        if (ToPlayer != null) Associate(ToPlayer, "ToPlayer");
        if (ToLearning != null) Associate(ToLearning, "ToLearning");
        if (ToAccord != null) Associate(ToAccord, "ToAccord");

        if (_SliderThumb != null) Associate(_SliderThumb, "_SliderThumb");

        if (ToNextPreset != null) Associate(ToNextPreset, "ToNextPreset");

        if (ChangeCurrentLine != null) Associate(ChangeCurrentLine, "ChangeCurrentLine");

        if (x2 != null) Associate(x2, "x2");

        if (rotate != null) Associate(rotate, "rotate");

        // All presets and octaves start at 1, so LoadPreset puts preset 1, sample octaves 2 and 3,
        // into Keys while isX2 is still false.
        CurrentPreset = 1;
        CurrentOctave = 1;

        CurrentPreset_top = 1;
        CurrentPreset_bot = 1;

        CurrentOctave_top = 1;
        CurrentOctave_bot = 1;

        LoadPreset(CurrentPreset, CurrentOctave, CountOfOctave);

        // CurrentFunctional and the mode dictionary must be set before SetFunctionality, which
        // first looks up the current mode's button.
        CurrentFunctional = "player";

        takeFunctionalStore();
        takeAccordStore();

        //from Parsmidi// получаем файлы с расширением.midi
        GetComponent<Core_midi>().GetListOfMidiFile();

        // Builds the player mode: Play is bound to PlayButton, records are listed and the keys are
        // bound to "key".
        SetFunctionality("player");
    }

    // Метод, занимающийся отображением состояния обучения каждый кадр
    private void FixedUpdate()
    {
        // The timeline is updated on every step in every mode; the rest runs only during a lesson.
        UpdateTimeLine();

        if (isLearn)
        {
            // The group has been pressed out, so the clock may run again and the group list is
            // cleared for the next group.
            if ((CountOfSelected <= 0) && !ToNextNote)
            {
                ToNextNote = true;

                StoreCurrentSelectedKey.RemoveRange(0, StoreCurrentSelectedKey.Count);
            }

            

            // A new group starts when the next note's start time is reached, the slider is not
            // held, no key is waiting and the clock is running.
            if ((i < MidiGlobals.midi_list.Count) && (currenttime >= MidiGlobals.midi_list[i].start_time && !isHandel) && (CountOfSelected == 0) && ToNextNote)
            {
                           
                // The group takes further notes while they have started by now, lie in the same
                // 24-note block as the note before and are not in it yet. Example: notes 12 and 16
                // at 0.0 s and 19 at 0.5 s, with the clock at 0.1 s, give a group of 12 and 16,
                // and 19 waits. The condition stops one short of the list end, so the last note
                // only comes in as the first note of a group.
                do
                {
                    SelectKey(MidiGlobals.midi_list[i].note, MidiGlobals.midi_list[i].duration);
                    StoreCurrentSelectedKey.Add(MidiGlobals.midi_list[i].note);
                    i++;
                    CountOfSelected++;

                } while ((i < MidiGlobals.midi_list.Count - 1) && (currenttime >= MidiGlobals.midi_list[i].start_time && (MidiGlobals.midi_list[i - 1].note / Keys.Length == MidiGlobals.midi_list[i].note / Keys.Length && !StoreCurrentSelectedKey.Contains(MidiGlobals.midi_list[i].note))));

                // The clock stops until each key of the group is pressed.
                ToNextNote = false;
            }

            if (ToNextNote)
            {
                if (!isHandel)
                {
                    // The clock advances one fixed step at a time and stands still while
                    // highlighted keys wait or the slider is held.
                    currenttime += Time.fixedDeltaTime;
                }
            }

            // Once the last group has been pressed, Play gets the same OnClick a user click sends,
            // and the lesson state is cleared so the item counts as new next time.
            if (i >= MidiGlobals.midi_list.Count && CountOfSelected <= 0 && !isHandel)
            {
                Play.GetComponent<Core_button>().SendMessage("OnClick", SendMessageOptions.RequireReceiver);

                ResetStage();
            }
        }
    }

    // Метод отображения прогресса прохождения обучения (линия прогресса) каждый кадр и в зависимости от функционала
    private void UpdateTimeLine()
    {
        switch (CurrentFunctional)
        {

            case "player":
                {
                    if (audio.isPlaying)
                    {
                        // Holding the thumb seeks: a value of 0.25 on a 120 second clip sets the
                        // time to 30 seconds. Otherwise the slider follows playback.
                        if (isHandel)
                        {
                            audio.time = Mathf.Lerp(0, audio.clip.length, _Slider.GetComponent<UISlider>().value);
                        }
                        else
                        {
                            _Slider.GetComponent<UISlider>().value = audio.time / audio.clip.length;
                        }
                    }
                    else
                        if (!isHandel)
                    {
                        // When nothing plays and the thumb is free, the slider rests at 0.
                        _Slider.GetComponent<UISlider>().value = 0;
                    }

                    break;
                }

            case "learning":
                {
                    if (isLearn)
                    {
                        if (!isHandel)
                        {
                            if (MidiGlobals.midi_list.Count > 0)
                            {
                                // Progress is notes used over all notes, for example 25 of 100
                                // gives 0.25.
                                _Slider.GetComponent<UISlider>().value = (float)i / MidiGlobals.midi_list.Count;
                            }
                            else
                            {
                                _Slider.GetComponent<UISlider>().value = 0;
                            }
                        }
                        else
                        {
                            // While the thumb is held, every highlight is cleared on each step
                            // before one note is chosen again from the slider position.
                            foreach (GameObject key in Keys)
                            {
                                key.GetComponent<Core_button>().isSelected = false;
                                key.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                            }
                            // Seeking while the slider is held. Example: 102 notes at value 0.5
                            // give i = (int)Lerp(1, 100, 0.5) = 50, and the clock is set to the
                            // start of note 49. The range keeps i - 1 and i in bounds for lists of
                            // at least 3 notes. Note 50 is highlighted as a group of one, so the
                            // song goes on from note 51 once it is pressed.
                            i = (int)Mathf.Lerp(1, MidiGlobals.midi_list.Count - 2, _Slider.GetComponent<UISlider>().value);
                            currenttime = MidiGlobals.midi_list[i - 1].start_time;

                            CountOfSelected = 1;
                            StoreCurrentSelectedKey.RemoveRange(0, StoreCurrentSelectedKey.Count);
                            SelectKey(MidiGlobals.midi_list[i].note, MidiGlobals.midi_list[i].duration);
                            i++;
                        }
                    }
                    else
                        if (!isHandel)
                    {
                        _Slider.GetComponent<UISlider>().value = 0;
                    }
                    break;
                }

            case "accord":
                {
                    // The chord viewer has no timeline, so the slider is held at 0.
                    if (!isHandel)
                    {
                        _Slider.GetComponent<UISlider>().value = 0;
                    }
                    break;
                }
        }
    }

    private void Start()
    {
    }
	
    void Update()
    {
        
    }

    private void LateUpdate()
    {
        //Метод обновления ScrollView
        if (isNeedUpdateScrollView)
        {
            // Runs once after a list is filled, after that frame's updates, and the flag is
            // cleared so later frames skip it.
            Grid.GetComponent<UIGrid>().Reposition();
            ScrollView.GetComponent<UIScrollView>().ResetPosition();
            ScrollView.GetComponent<UIScrollView>().UpdateScrollbars();

            isNeedUpdateScrollView = false;
        }
    }
}

using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: builds the objects the piano scene would hold (only the components and inspector
/// fields that the scripts look up), starts them, and turns commands into the input NGUI would deliver.
/// </summary>
public class Scene {
    /// <summary>
    /// Top of the scene tree; Find paths and Show without an argument start here, so objects built
    /// without a parent are never reached through it.
    /// </summary>
    public GameObject root;
    public InterstitialManager interstitial;
    public GameObject updatePopupPrefab;
    /// <summary>
    /// The popup made by the last update command that had text; a later update with no text closes
    /// only this one.
    /// </summary>
    private UIUpdatePopup updatePopup;

    public Scene() {
        Engine.Reset();
        root = Make("UI Root", null, typeof(UIRoot));
        Make("BackButton", root, typeof(BackButton));
        interstitial = Make("InterstitialManager", root, typeof(InterstitialManager)).GetComponent<InterstitialManager>();
        interstitial.dialogRoot = root;
        interstitial.exitDialogPrefab = ExitDialog();
        // Kept on the Scene rather than on any script, because only the update command
        // instantiates it.
        updatePopupPrefab = UpdatePopup();
        GameObject piano = Piano();
        GameObject panels = Panels();
        GameObject recorder = Recorder();
        // Tutorial comes last because it takes buttons and labels from the piano, panels and
        // recorder objects and looks up TopPanel/OpenTutorial by path, so those must already
        // exist.
        Tutorial(piano, panels, recorder);
    }

    public void Start() {
        Engine.Start();
    }

    private GameObject Piano() {
        GameObject piano = Make("Piano", root, typeof(AudioSource));
        Core_Piano core = piano.AddComponent<Core_Piano>();
        // Numbers 1 to 6 are each given once across Piano, Panels, Recorder and Tutorial, with 5
        // on the path-visual prefab. Core routes button events to every core whose number a button
        // holds, so a repeated number would deliver one button's events to two scripts.
        core.number = 1;
        piano.AddComponent<Core_midi>().number = 2;

        // One keyNote prefab is shared by every key row; each key's Core_button points at it.
        GameObject keyNote = Prefab("KeyNote", typeof(AudioSource), typeof(PlayDestroyRealTime));
        core.NotePrefab = Prefab("NotePrefab", typeof(AudioSource), typeof(PlayAndDestroyNote));
        GameObject store = Make("KeysStore", piano);
        core.KeysStore = new[] { Row("Row0", store, keyNote), Row("Row1", store, keyNote) };
        GameObject store2 = Make("KeysStore_x2", piano);
        // Four rows start inactive. Only rows 0 and 1 get a position tween to (0, -60, 0) and a
        // rotation tween to 180 degrees about z, and both tweens stay off until played.
        core.KeysStore_x2 = new GameObject[4];
        for (int i = 0; i < 4; i++) {
            core.KeysStore_x2[i] = Row("Row" + i, store2, keyNote);
            core.KeysStore_x2[i].SetActive(false);
            if (i < 2) {
                Tween<TweenPosition>(core.KeysStore_x2[i]).to = new Vector3(0f, -60f, 0f);
                Tween<TweenRotation>(core.KeysStore_x2[i]).to = new Vector3(0f, 0f, 180f);
            }
        }

        core.NextOctave = Button("NextOctave", piano);
        core.PrevOctave = Button("PrevOctave", piano);
        core.ToPlayer = Button("ToPlayer", piano);
        core.ToLearning = Button("ToLearning", piano);
        core.ToAccord = Button("ToAccord", piano);
        core.Play = Button("Play", piano);
        core.x2 = Button("x2", piano);
        core.ToNextPreset = Button("ToNextPreset", piano);
        core.rotate = Button("rotate", piano);
        // rotate and CurrentLineRegion start inactive; ChangeCurrentLine is a child of the region,
        // so Touch rejects it until the region is activated.
        core.rotate.SetActive(false);
        core.CurrentLineRegion = Make("CurrentLineRegion", piano);
        core.CurrentLineRegion.SetActive(false);
        core.ChangeCurrentLine = Button("ChangeCurrentLine", core.CurrentLineRegion);
        core.ChangeCurrentLine.GetComponent<BoxCollider>().size = new Vector3(40f, 40f, 0f);
        Tween<TweenPosition>(core.ChangeCurrentLine);
        core.DisplayOctave = Make("DisplayOctave", piano, typeof(UILabel)).GetComponent<UILabel>();
        core.PresetNameLabel = Make("PresetNameLabel", piano, typeof(UILabel)).GetComponent<UILabel>();
        core.RotationTex = Make("RotationTex", piano, typeof(UITexture));
        // One full turn backwards, -360 degrees about z, left disabled like every tween made by
        // Tween.
        Tween<TweenRotation>(core.RotationTex).to = new Vector3(0f, 0f, -360f);
        core.shadow = Make("shadow", piano, typeof(UISprite));
        // shadow fades from alpha 0 to 0.5 when its tween plays forward.
        TweenAlpha shade = Tween<TweenAlpha>(core.shadow);
        shade.from = 0f;
        shade.to = 0.5f;

        core.ScrollView = Make("ScrollView", piano, typeof(UIScrollView));
        core.Grid = Make("Grid", core.ScrollView, typeof(UIGrid));
        // A template holding two UILabel children, named Label and path.
        core.PrefabItemMidi = Prefab("PrefabItemMidi", typeof(UIButton), typeof(UISprite), typeof(BoxCollider), typeof(UIDragScrollView));
        Make("Label", core.PrefabItemMidi, typeof(UILabel));
        Make("path", core.PrefabItemMidi, typeof(UILabel));
        core._Slider = Make("_Slider", piano, typeof(UISlider), typeof(UISprite));
        core._SliderThumb = Make("_SliderThumb", core._Slider, typeof(UISprite), typeof(BoxCollider));
        return piano;
    }

    /// <summary>
    /// Builds one row of 12 keys named key0 to key11 under parent. Each key has a button, sprite,
    /// collider, audio source and a Core_button whose NotePrefab is keyNote.
    /// </summary>
    private GameObject Row(string name, GameObject parent, GameObject keyNote) {
        GameObject row = Make(name, parent);
        for (int j = 0; j < 12; j++) {
            GameObject key = Make("key" + j, row, typeof(UIButton), typeof(UISprite), typeof(BoxCollider), typeof(AudioSource));
            // Indices 1, 3, 6, 8 and 10 take the black sprites and the other seven the white ones:
            // key1 gets "black" and "black_hover", while key0 gets "white" and "white_hover".
            bool black = new[] { 1, 3, 6, 8, 10 }.Contains(j);
            key.GetComponent<UIButton>().normalSprite = black ? "black" : "white";
            key.GetComponent<UIButton>().hoverSprite = black ? "black_hover" : "white_hover";
            key.AddComponent<Core_button>().NotePrefab = keyNote;
        }
        return row;
    }

    private GameObject Panels() {
        GameObject panels = Make("Panels", root);
        Core_Panels core = panels.AddComponent<Core_Panels>();
        core.number = 3;
        GameObject top = Make("TopPanel", panels, typeof(UIWidget));
        // TopPanel starts at y = 300 with height 200; its 0.5 s position tween, like OpenTop's,
        // starts disabled.
        top.transform.localPosition = new Vector3(0f, 300f, 0f);
        top.GetComponent<UIWidget>().height = 200;
        Tween<TweenPosition>(top).duration = 0.5f;
        Make("background", top, typeof(UITexture));
        Button("OpenTutorial", top);
        Make("Language", top, typeof(UIPopupList), typeof(LanguageSelection));
        GameObject openTop = Button("OpenTop", panels);
        openTop.GetComponent<UISprite>().height = 40;
        Tween<TweenPosition>(openTop).duration = 0.5f;
        // These arrays are read by index: Core._init pairs buttons[i] with functions[i], so
        // buttons and functions must have the same length.
        core.buttons = new[] { top };
        core.functions = new[] { "PanelTop" };
        core.controls = new[] { openTop };
        core.box = Make("box", panels, typeof(UISprite), typeof(BoxCollider));
        core.Opened = new Texture("Opened");
        core.Closed = new Texture("Closed");
        return panels;
    }

    private GameObject Recorder() {
        GameObject recorder = Make("Recorder", root, typeof(MicrophoneRecord));
        PerformanceRecorder core = recorder.AddComponent<PerformanceRecorder>();
        core.number = 4;
        core.RecButton = Button("RecButton", recorder);
        core.MicRecButton = Button("MicRecButton", recorder);
        core.PathWidget = Make("PathWidget", recorder, typeof(UIWidget));
        core.PathWidget.GetComponent<UIWidget>().width = 300;
        // Once played, the prefab fades from alpha 1, the TweenAlpha default, to 0 over 5 seconds.
        core.PrefabPathVisual = Prefab("PrefabPathVisual", typeof(UITexture), typeof(TweenAlpha), typeof(destroyPathVisual));
        core.PrefabPathVisual.GetComponent<TweenAlpha>().to = 0f;
        core.PrefabPathVisual.GetComponent<TweenAlpha>().duration = 5f;
        core.PrefabPathVisual.GetComponent<destroyPathVisual>().number = 5;
        Make("Label", core.PrefabPathVisual, typeof(UILabel));
        return recorder;
    }

    private void Tutorial(GameObject piano, GameObject panels, GameObject recorder) {
        GameObject tutorial = Make("Tutorial", root);
        Core_Tutorial core = tutorial.AddComponent<Core_Tutorial>();
        core.number = 6;
        Core_Piano keys = piano.GetComponent<Core_Piano>();
        PerformanceRecorder rec = recorder.GetComponent<PerformanceRecorder>();
        core.background = Make("background", tutorial, typeof(UISprite), typeof(BoxCollider));
        core.background.SetActive(false);
        // FindChild paths are relative to the panels object and separated by '/'; they rely on
        // Panels having created these exact names.
        core.OpenTutorial = panels.transform.FindChild("TopPanel/OpenTutorial").gameObject;
        core.InitRecStart = new[] { rec.RecButton, rec.MicRecButton };
        core.InitTopPanel = panels.transform.FindChild("TopPanel").gameObject;
        core.InitTraining = keys.ToLearning;
        core.IlluminateKey = keys.KeysStore[0].transform.FindChild("key0").gameObject;
        core.First = new[] { keys.DisplayOctave.gameObject, keys.PresetNameLabel.gameObject };
        // RecStart holds the same array object as InitRecStart, not a copy, so changing an element
        // through either one changes both.
        core.RecStart = core.InitRecStart;
        core.TopPanelOpened = new[] { core.OpenTutorial };
        core.TraningStart = new[] { keys.ToLearning, keys.Play };
        core.TrainingBoard = new[] { keys._Slider };
        // Each board is a label that Board makes inactive, so Show lists none of them until a
        // script activates it.
        core.FirstBoard = new[] { Board("FirstBoard", tutorial, "Play the keys; the buttons above change octave and sound") };
        core.RecStartBoard = new[] { Board("RecStartBoard", tutorial, "Records what you play"), Board("MicRecStartBoard", tutorial, "Records what you play with the microphone") };
        core.TopPanelOpenedBoard = new[] { Board("TopPanelOpenedBoard", tutorial, "Settings, language and this tour") };
        core.TraningStartBoard = new[] { Board("TraningStartBoard", tutorial, "Choose a song and press Play; press the lit keys") };
    }

    private GameObject Board(string name, GameObject parent, string text) {
        GameObject board = Make(name, parent, typeof(UILabel));
        board.GetComponent<UILabel>().text = text;
        board.SetActive(false);
        return board;
    }

    private GameObject ExitDialog() {
        // The dialog prefabs get a 0.3 s TweenScale going from the zero vector to its default (1,
        // 1, 1).
        GameObject dialog = Prefab("ExitDialog", typeof(UIExitPopup));
        dialog.AddComponent<TweenScale>().duration = 0.3f;
        UIExitPopup popup = dialog.GetComponent<UIExitPopup>();
        popup.mYes = Button("Yes", dialog).GetComponent<UIButton>();
        popup.mNo = Button("No", dialog).GetComponent<UIButton>();
        popup.mShowOffer = Make("ShowOffer", dialog, typeof(UIToggle), typeof(UISprite), typeof(BoxCollider)).GetComponent<UIToggle>();
        // The toggle reads MExitWrap.showOffer once, when the prefab is built; later changes to
        // showOffer don't reach this toggle.
        popup.mShowOffer.value = MExitWrap.showOffer;
        popup.mBackgroud = Make("Background", dialog, typeof(UIButton), typeof(UISprite)).GetComponent<UIButton>();
        return dialog;
    }

    private GameObject UpdatePopup() {
        GameObject dialog = Prefab("UpdatePopup", typeof(UIUpdatePopup));
        dialog.AddComponent<TweenScale>().duration = 0.3f;
        UIUpdatePopup popup = dialog.GetComponent<UIUpdatePopup>();
        popup.mMessage = Make("Message", dialog, typeof(UILabel)).GetComponent<UILabel>();
        // The spinner's rotation tween turns -360 degrees about z; the update command sets its
        // spin time to 2.
        popup.progress = Make("Spinner", dialog, typeof(UITexture), typeof(TweenRotation)).GetComponent<TweenRotation>();
        popup.progress.to = new Vector3(0f, 0f, -360f);
        popup.mBackgroud = Make("Background", dialog, typeof(UIButton), typeof(UISprite)).GetComponent<UIButton>();
        return dialog;
    }

    /// <summary>
    /// Makes a named object, parents it unless parent is null, and adds each listed component in
    /// the order given. The types arrive as Type values, so the generic AddComponent is closed over
    /// each one by reflection.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, params Type[] components) {
        GameObject go = new GameObject(name);
        if (parent != null) { go.transform.parent = parent.transform; }
        foreach (Type type in components) {
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        }
        return go;
    }

    private static GameObject Prefab(string name, params Type[] components) {
        // A prefab is made without a parent, so it stays outside the root tree and Find and Show
        // never see it.
        GameObject go = Make(name, null, components);
        Engine.Prefab(go);
        return go;
    }

    private static GameObject Button(string name, GameObject parent) {
        // Every button gets UIButton, UISprite and BoxCollider; Touch needs the collider.
        return Make(name, parent, typeof(UIButton), typeof(UISprite), typeof(BoxCollider));
    }

    // A toggle's tween starts disabled.
    private static T Tween<T>(GameObject go) where T : UITweener {
        T tween = go.AddComponent<T>();
        // Off until played, because in these stubs a UITweener moves only while it is enabled.
        tween.enabled = false;
        return tween;
    }

    public GameObject Find(string path) {
        // path is relative to root, for example "Piano/KeysStore/Row0/key3". The method returns
        // null when any part of the path is missing.
        Transform t = root.transform.FindChild(path);
        return t == null ? null : t.gameObject;
    }

    /// <summary>
    /// Runs one command, then one frame; returns what it prints.
    /// </summary>
    public string Do(string line) {
        // For example, "slide Piano/_Slider 0.75" gives command "slide", arg "Piano/_Slider 0.75",
        // path "Piano/_Slider" and value "0.75". "click Piano/Play" has no space in its arg, so
        // path equals arg and value is empty.
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? string.Empty : line.Substring(space + 1);
        int last = arg.LastIndexOf(' ');
        string path = last < 0 ? arg : arg.Substring(0, last), value = last < 0 ? string.Empty : arg.Substring(last + 1);
        string output = string.Empty;
        switch (command) {
            // The touch commands use the whole arg as the path; only slide and choose split off
            // the last word as a value.
            case "click": output = Touch(arg, "OnClick", null); break;
            case "dclick": output = Touch(arg, "OnDoubleClick", null); break;
            case "press": output = Touch(arg, "OnPress", true); break;
            case "release": output = Touch(arg, "OnPress", false); break;
            case "over": output = Touch(arg, "OnDragOver", null); break;
            case "out": output = Touch(arg, "OnDragOut", null); break;
            // slide and choose need a path that exists and carries the component. The number is
            // parsed in the invariant culture, so "0.5" works under any locale.
            case "slide": Find(path).GetComponent<UISlider>().value = float.Parse(value, CultureInfo.InvariantCulture); break;
            case "choose": Find(path).GetComponent<UIPopupList>().value = value; break;
            // Escape is held during one frame and released before the closing frame, so this
            // command runs two frames and the key is down in only the first.
            case "escape":
                Input.held.Add(KeyCode.Escape);
                Engine.Frame();
                Input.held.Remove(KeyCode.Escape);
                break;
            case "wait": Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "quit": Application.Quit(); break;
            case "update":
                // With text, a new popup is added under root and replaces the remembered one. With
                // no text, only the remembered popup is closed, and nothing happens if there is
                // none.
                if (arg.Length > 0) {
                    updatePopup = NGUITools.AddChild(root, updatePopupPrefab).GetComponent<UIUpdatePopup>();
                    updatePopup.SetMessage(arg);
                    updatePopup.SetProgressSpinTime(2f);
                } else if (updatePopup != null) {
                    updatePopup.Close();
                }
                break;
            // With no argument the whole tree is printed from root; a path that doesn't resolve
            // prints nothing.
            case "show": output = Show(arg.Length > 0 ? Find(arg) : root, 0); break;
            default: output = "unknown command " + command + "\n"; break;
        }
        // Every command, unknown ones included, ends with one frame. The output was built before
        // this frame, so show reports the state from before it.
        Engine.Frame();
        return output;
    }

    // NGUI delivers input only to an active object whose collider is on.
    private string Touch(string path, string message, object value) {
        GameObject go = Find(path);
        Collider collider = go == null ? null : go.GetComponent<Collider>();
        if (go == null || !go.activeInHierarchy || collider == null || !collider.enabled) { return path + " can't be touched now\n"; }
        // DontRequireReceiver means an object with no handler for the message raises no error.
        go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        return string.Empty;
    }

    /// <summary>
    /// Prints go and its active descendants depth-first, indented two spaces per level, with one
    /// part for each NGUI or audio component found, for example "key1 [Normal black]". An inactive
    /// object hides its whole subtree.
    /// </summary>
    public static string Show(GameObject go, int indent) {
        if (go == null || !go.activeInHierarchy) { return string.Empty; }
        StringBuilder s = new StringBuilder(new string(' ', indent * 2) + go.name);
        UIButton button = go.GetComponent<UIButton>();
        if (button != null) { s.Append(" [" + button.state + (button.normalSprite != null ? " " + button.normalSprite : string.Empty) + "]"); }
        UILabel label = go.GetComponent<UILabel>();
        if (label != null) { s.Append(" \"" + label.text + "\""); }
        UISlider slider = go.GetComponent<UISlider>();
        if (slider != null) { s.Append(" slider=" + slider.value.ToString("0.00", CultureInfo.InvariantCulture)); }
        UITexture texture = go.GetComponent<UITexture>();
        if (texture != null && texture.mainTexture != null) { s.Append(" texture=" + texture.mainTexture.name); }
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (toggle != null) { s.Append(" toggle=" + (toggle.value ? "on" : "off")); }
        UIPopupList popup = go.GetComponent<UIPopupList>();
        if (popup != null) { s.Append(" items=" + string.Join("|", popup.items) + " value=" + popup.value); }
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget != null && widget.depth != 0) { s.Append(" depth=" + widget.depth); }
        AudioSource audio = go.GetComponent<AudioSource>();
        if (audio != null && audio.clip != null) {
            // Time is printed with two decimals, as in t=0.25, and "playing" appears only while
            // isPlaying is true.
            s.Append(" clip=" + audio.clip.name + (audio.isPlaying ? " playing" : string.Empty) + " t=" + audio.time.ToString("0.00", CultureInfo.InvariantCulture));
        }
        s.Append("\n");
        for (int i = 0; i < go.transform.childCount; i++) { s.Append(Show(go.transform.GetChild(i).gameObject, indent + 1)); }
        return s.ToString();
    }
}

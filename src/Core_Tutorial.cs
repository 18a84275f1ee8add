/*
 * Runs a set of one-time tutorial pages over the UI. Each page lifts chosen widgets above the
 * background object by raising their NGUI depths and switches on its text boards; clicking the
 * background puts the old depths back. Awake labels the trigger objects through Associate, and
 * only for pages whose PlayerPrefs flag is not yet "false". _OnClick and _Start switch on those
 * labels to open a page, and the background case closes whichever page CurrentTutorial names and
 * writes its flag. ShowPartOfTutorial fills the shared Components and StoreDepth maps and
 * HidePartOfTutorial empties them, so each page must be closed before another is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class Core_Tutorial : Core {
    public GameObject background;
    public GameObject OpenTutorial;

    /// <summary>
    /// InitRecStart and RecStartBoard are parallel arrays: the board at the same index as the
    /// clicked trigger is the one shown.
    /// </summary>
    public GameObject[] InitRecStart;
    public GameObject InitTopPanel;
    public GameObject InitTraining;
    public GameObject IlluminateKey;

    /// <summary>
    /// The Board arrays are switched on when their page opens and off when it closes.
    /// </summary>
    public GameObject[] FirstBoard;
    public GameObject[] RecStartBoard;
    public GameObject[] TopPanelOpenedBoard;
    public GameObject[] TraningStartBoard;

    /// <summary>
    /// Widgets in these arrays are re-depthed, not activated. A childless entry is raised itself;
    /// an entry with children has only its direct children raised.
    /// </summary>
    public GameObject[] First;
    public GameObject[] RecStart;
    public GameObject[] TopPanelOpened;
    public GameObject[] TraningStart;

    /// <summary>
    /// Raised with the training page but from base depth 37 instead of 35, so it sits above that
    /// page's childless widgets at 35.
    /// </summary>
    public GameObject[] TrainingBoard;
    
    /// <summary>
    /// The one InitRecStart trigger currently lifted, so closing the page restores only that
    /// object.
    /// </summary>
    private GameObject EnabledRec;
    /// <summary>
    /// Name of the open page, which the background case matches to decide what to undo; empty when
    /// no page is open.
    /// </summary>
    private string CurrentTutorial = string.Empty;
    /// <summary>
    /// Widget type name found by SearchComponent for every re-depthed object, keyed by the object
    /// whose depth changes: a childless entry or a direct child.
    /// </summary>
    private Dictionary<GameObject, string> Components = new Dictionary<GameObject, string>();
    /// <summary>
    /// Depth each of those objects had before being raised, read back by ReturnAllDepth.
    /// </summary>
    private Dictionary<GameObject, int> StoreDepth = new Dictionary<GameObject, int>();

    /// <summary>
    /// Hooks the top panel's position tween, so the top-panel page opens each time that tween
    /// finishes until the background case removes the handler.
    /// </summary>
    public override void _Start(GameObject obj) {
        switch (GetFunc(obj)) {
            case "InitTopPanel":
                {
                    EventDelegate.Add(obj.GetComponent<TweenPosition>().onFinished, ShowTopOpenedTutorial);
                }
                break;
        }
    }
    public override void _OnClick(GameObject obj) {
        switch (GetFunc(obj)) {
            case "background":
                {
                    // Back gets its default action again unless the closed page hands it on.
                    SetEscapeMessege(string.Empty);
                    // Each case undoes its own page and writes its PlayerPrefs flag as "false",
                    // which Awake reads on later runs to leave that trigger unlabelled.
                    switch (CurrentTutorial) {
                        case "First":
                            {
                                HidePartOfTutorial(First);
                                SetActiveToAllObjects(FirstBoard,false);
                                PlayerPrefs.SetString("isNeedFirst","false");
                            }
                            break;
                        case "RecStart":
                            {
                                // Only the trigger that opened this page was raised, so only it is
                                // restored; DeAssociate on all triggers then keeps any of them
                                // from reopening it.
                                HidePartOfTutorial(new GameObject[] { EnabledRec });
                                EnabledRec = null;
                                SetActiveToAllObjects(RecStartBoard,false);
                                foreach (var item in InitRecStart) {
                                    DeAssociate(item);
                                }
                                PlayerPrefs.SetString("isNeedRecStart","false");
                            }
                            break;
                        case "TopPanel":
                            {
                                HidePartOfTutorial(TopPanelOpened);
                                SetActiveToAllObjects(TopPanelOpenedBoard,false);
                                // Without removing this handler, the panel's next tween would
                                // reopen the page.
                                EventDelegate.Remove(InitTopPanel.GetComponent<TweenPosition>().onFinished,ShowTopOpenedTutorial);
                                DeAssociate(InitTopPanel);
                                SetEscapeMessege("Close",3);
                                PlayerPrefs.SetString("isNeedTopPanel","false");
                            }
                            break;
                        case "Traning":
                            {
                                // The training board was raised with this page, so its depths are
                                // restored with it before the maps are cleared.
                                HidePartOfTutorial(TraningStart.Concat(TrainingBoard).ToArray());
                                // Undoes the Hover state that InitTraining forced on the key.
                                IlluminateKey.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                                SetActiveToAllObjects(TraningStartBoard,false);
                                DeAssociate(InitTraining);
                                SetEscapeMessege("Close", 3);
                                PlayerPrefs.SetString("isNeedTraining","false");
                            }
                            break;
                    }

                    // Reset and hidden even when CurrentTutorial matched no case, such as a click
                    // with no page open.
                    CurrentTutorial = string.Empty;
                    obj.SetActive(false);
                }
                break;
                
            case "InitRec":
                {
                    CurrentTutorial = "RecStart";
                    background.SetActive(true);
                    EnabledRec = obj;
                    // A childless trigger goes to depth 35; a trigger with children gets 36, 37
                    // and so on for them.
                    ShowPartOfTutorial(new GameObject[] { obj },35);
                    // IndexOf gives the clicked trigger's position, which is in range because
                    // Awake labels only InitRecStart entries as InitRec. For example, the third
                    // trigger shows RecStartBoard[2].
                    SetActiveToAllObjects(new GameObject[]{RecStartBoard[System.Array.IndexOf(InitRecStart,obj)]},true);
                    SetEscapeMessege("Close");
                }
                break;

            case "InitTraining":
                {
                    CurrentTutorial = "Traning";
                    background.SetActive(true);
                    IlluminateKey.GetComponent<UIButton>().state = UIButtonColor.State.Hover;
                    ShowPartOfTutorial(TraningStart,35);
                    ShowPartOfTutorial(TrainingBoard,37);
                    SetActiveToAllObjects(TraningStartBoard,true);
                    SetEscapeMessege("Close");
                }
                break;

            case "OpenTutorial":
                {
                    _SendMessege("Close",number,3);
                    // Relabels the background as TutorialForce so the next background click runs
                    // that case, and arms ForceOpenTutorialFirst to open the first page when the
                    // top panel's tween finishes.
                    Associate(background,"TutorialForce");
                    EventDelegate.Add(InitTopPanel.GetComponent<TweenPosition>().onFinished,ForceOpenTutorialFirst);
                    SetEscapeMessege("ForceClose");
                }
                break;

            // Closes the forced first page and restores the normal wiring: the tween handler swaps
            // back to ShowTopOpenedTutorial and the background regains its ordinary label. No
            // PlayerPrefs flag is written here.
            case "TutorialForce":
                {
                    HidePartOfTutorial(First);
                    SetActiveToAllObjects(FirstBoard,false);
                    EventDelegate.Remove(InitTopPanel.GetComponent<TweenPosition>().onFinished,ForceOpenTutorialFirst);
                    EventDelegate.Add(InitTopPanel.GetComponent<TweenPosition>().onFinished, ShowTopOpenedTutorial);
                    Associate(background,"background");
                    _SendMessege("Open",number,3);
                    SetEscapeMessege("Close");
                }
                break;
        }
    }
    /// <summary>
    /// "Close" acts as a background click. "ForceClose" first undoes OpenTutorial's relabelling and
    /// tween handler, so the simulated click reaches the background case instead of TutorialForce.
    /// </summary>
    public override void _ReciveMessage(string func, int from) {
        switch (func) {
            case "Close":
                {
                    _OnClick(background);
                }
                break;
            case "ForceClose":
                {
                    EventDelegate.Remove(InitTopPanel.GetComponent<TweenPosition>().onFinished,ForceOpenTutorialFirst);
                    Associate(background, "background");
                    _OnClick(background);
                }
                break;
        }
    }



    /// <summary>
    /// Tween callback for the top panel; it opens that page with the same steps the click cases use
    /// for theirs.
    /// </summary>
    private void ShowTopOpenedTutorial() {
        CurrentTutorial = "TopPanel";
        background.SetActive(true);
        ShowPartOfTutorial(TopPanelOpened,35);
        SetActiveToAllObjects(TopPanelOpenedBoard,true);
        SetEscapeMessege("Close");
    }
    /// <summary>
    /// Same steps as the first-page branch of Start, without setting the escape message.
    /// </summary>
    private void ForceOpenTutorialFirst() {
        CurrentTutorial = "First";
        background.SetActive(true);
        ShowPartOfTutorial(First,35);
        SetActiveToAllObjects(FirstBoard, true);
    }
    /// <summary>
    /// Checks for an NGUI widget type in the fixed order UISprite, UITexture, UILabel and returns
    /// the first type name found. The string "null" marks an object with none of them.
    /// </summary>
    private string SearchComponent(GameObject obj) {
        if (obj.GetComponent<UISprite>() != null) { return "UISprite"; }
        else if (obj.GetComponent<UITexture>() != null) { return "UITexture"; }
        else if (obj.GetComponent<UILabel>() != null) { return "UILabel"; }
        else { return "null"; }
    }
    /// <summary>
    /// GetComponent takes a type name here and the result is cast with as to UIWidget, so the name
    /// must belong to a UIWidget subclass present on obj.
    /// </summary>
    private void SetDepth(GameObject obj,string component,int ToDepth) {
       UIWidget w = obj.GetComponent(component) as UIWidget;
       w.depth = ToDepth;
    }
    private int TakeDepth(GameObject obj,string component) {
        UIWidget w = obj.GetComponent(component) as UIWidget;
        return w.depth;
    }
    /// <summary>
    /// Gives the direct children consecutive depths above the base: base 35 with three children
    /// yields 36, 37 and 38. Grandchildren keep their depths.
    /// </summary>
    private void SetDepthToAllChildren(GameObject obj,int ToDepth) {
        for (int i = 0; i < obj.transform.childCount; i++) {
            var SelObj = obj.transform.GetChild(i).gameObject;
            SetDepth(SelObj,SearchComponent(SelObj),ToDepth + i + 1);
        }
    }
    /// <summary>
    /// Childless objects whose stored type is "null" are skipped; parents are handled only through
    /// their children.
    /// </summary>
    private void SetDepthToAllObject(GameObject[] Objects,int ToDepth) {
        foreach (var obj in Objects) {
            if (obj.transform.childCount > 0) { SetDepthToAllChildren(obj,ToDepth); }
            else { if (Components[obj] != "null") { SetDepth(obj, Components[obj], ToDepth); } }
        }
    }
    private void SetActiveToAllObjects(GameObject[] Objects,bool mark) {
        foreach(var obj in Objects) {
            obj.SetActive(mark);
        }
    }
    /// <summary>
    /// Reads depths through the types recorded by TakesAllComponents, so that must run first.
    /// Dictionary.Add throws on a key already present, so an object cannot be saved twice before
    /// HidePartOfTutorial clears the map.
    /// </summary>
    private void SaveAllDepth(GameObject[] Objects) {
        foreach (var obj in Objects) {
            if (obj.transform.childCount > 0) {
                for (int i = 0; i < obj.transform.childCount; i++) {
                    StoreDepth.Add(obj.transform.GetChild(i).gameObject, TakeDepth(obj.transform.GetChild(i).gameObject, Components[obj.transform.GetChild(i).gameObject]));
                }
            }
            else { StoreDepth.Add(obj, TakeDepth(obj, Components[obj])); }
        }
    }
    /// <summary>
    /// Walks the same parent and child shape as SaveAllDepth; every object reached must still have
    /// an entry in both maps.
    /// </summary>
    private void ReturnAllDepth(GameObject[] Objects) {
        foreach (var obj in Objects) {
            if (obj.transform.childCount > 0) {
                for (int i = 0; i < obj.transform.childCount; i++) {
                    SetDepth(obj.transform.GetChild(i).gameObject,Components[obj.transform.GetChild(i).gameObject],StoreDepth[obj.transform.GetChild(i).gameObject]);
                }
            }
            else {
                SetDepth(obj,Components[obj],StoreDepth[obj]);
            }
        }
    }
    private void TakesAllComponents(GameObject[] Objects) {
        foreach (var obj in Objects) {
            if (obj.transform.childCount > 0) {
                for (int i = 0; i < obj.transform.childCount; i++) {
                    Components.Add(obj.transform.GetChild(i).gameObject,SearchComponent(obj.transform.GetChild(i).gameObject)); 
                }
            }
            else { Components.Add(obj,SearchComponent(obj)); }
        }
    }
    /// <summary>
    /// Order matters: types are recorded first, then depths are saved, then they are changed.
    /// </summary>
    private void ShowPartOfTutorial(GameObject[] Objs,int _Depth) {
        TakesAllComponents(Objs);
        SaveAllDepth(Objs);
        SetDepthToAllObject(Objs,_Depth);
    }
    /// <summary>
    /// Restores only the objects passed in, then clears both maps entirely, so any other page still
    /// raised at that moment would lose its saved depths.
    /// </summary>
    private void HidePartOfTutorial(GameObject[] Objs) {
        ReturnAllDepth(Objs);
        foreach (var key in Components.Keys.ToList()) {
            Components.Remove(key);
        }
        foreach(var key in StoreDepth.Keys.ToList()) {
            StoreDepth.Remove(key);
        }
    }

    /// <summary>
    /// Labels are set only for pages still needed, so a finished page's trigger gets no label and
    /// its clicks match no case.
    /// </summary>
    private void Awake() {
        base.Awake();
        if (background != null) {
            Associate(background,"background");
        }
        // A missing key counts as "still needed".
        if (PlayerPrefs.GetString("isNeedRecStart","true") == "true") {
            foreach (var item in InitRecStart) {
                Associate(item,"InitRec");
            }
        }
        if (PlayerPrefs.GetString("isNeedTopPanel","true") == "true") {
            Associate(InitTopPanel,"InitTopPanel");
        }
        if (PlayerPrefs.GetString("isNeedTraining","true") == "true") {
            Associate(InitTraining,"InitTraining");
        }
        if (OpenTutorial != null) {
            Associate(OpenTutorial,"OpenTutorial");
        }
    }
    /// <summary>
    /// The first page opens by itself at startup rather than through a click. Awake has already
    /// labelled the background, so the click that closes the page reaches the background case.
    /// </summary>
    private void Start() {
        if (PlayerPrefs.GetString("isNeedFirst","true") == "true") {
            CurrentTutorial = "First";
            background.SetActive(true);
            ShowPartOfTutorial(First,35);
            SetActiveToAllObjects(FirstBoard,true);
            SetEscapeMessege("Close");
        }
    }

    private void Update() {
    }
}

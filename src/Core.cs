/*
 * Routes button events and messages between scripts by number. A static list holds every core that
 * has woken. A static constructor subscribes once to Core_button's static events, and each event
 * reaches the listed cores whose number is in the button's list. SetEscapeMessege points the back
 * button at a one-shot message to a core.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the screen's cores. Each core has a number; a button Associated with a core maps that
/// number to a function name in its Core_button, and Core_button's events reach every live core
/// whose number the button holds.
/// </summary>
public class Core : MonoBehaviour {
    public delegate void delegate_default(GameObject obj, List<int> cores);
    public delegate void delegate_onpress(GameObject obj, bool state, List<int> cores);
    public delegate void delegate_drag(GameObject obj, Vector2 delta, List<int> cores);

    public GameObject[] buttons = new GameObject[0];
    public string[] functions = new string[0];
    public int number;

    /// <summary>
    /// Shared by all cores; destroyed ones are pruned at the next registration and skipped in Send.
    /// </summary>
    private static List<Core> cores = new List<Core>();

    static Core() {
        Core_button.WasStart += (obj, to) => Send(to, core => core._Start(obj));
        Core_button.WasClick += (obj, to) => Send(to, core => core._OnClick(obj));
        Core_button.WasDoubleClick += (obj, to) => Send(to, core => core._OnDoubleClick(obj));
        Core_button.WasPress += (obj, state, to) => Send(to, core => core._OnPress(obj, state));
        Core_button.WasHover += (obj, state, to) => Send(to, core => core._OnHover(obj, state));
        Core_button.WasDrag += (obj, delta, to) => Send(to, core => core._OnDrag(obj, delta));
        Core_button.WasDragOver += (obj, to) => Send(to, core => core._OnDragOver(obj));
        Core_button.WasDragOut += (obj, to) => Send(to, core => core._OnDragOut(obj));
        Core_button.WasFixedUpdate += (obj, to) => Send(to, core => core._FixedUpdate(obj));
    }

    private static void Send(List<int> to, System.Action<Core> handler) {
        // Iterates a copy, so a handler that wakes a new core doesn't change the list mid-loop; a
        // destroyed core compares equal to null and is skipped.
        foreach (Core core in cores.ToArray()) {
            if (core != null && to.Contains(core.number)) { handler(core); }
        }
    }

    protected void Awake() {
        _init(buttons, functions);
    }

    protected void _init(GameObject[] _buttons, string[] _functions) {
        cores.RemoveAll(core => core == null);
        cores.Add(this);
        // Pairs _buttons[i] with _functions[i]; a shorter _functions array throws.
        for (int i = 0; i < _buttons.Length; i++) {
            Associate(_buttons[i], _functions[i]);
        }
    }

    public void Associate(GameObject obj, string func) {
        Core_button button = obj.GetComponent<Core_button>();
        if (button == null) { button = obj.AddComponent<Core_button>(); }
        // One function name per core number; associating the same core again replaces its name.
        button.funcs[number] = func;
    }

    public void DeAssociate(GameObject obj) {
        // obj must carry a Core_button; otherwise GetComponent gives null and this line throws.
        obj.GetComponent<Core_button>().funcs.Remove(number);
    }

    public string GetFunc(GameObject obj) {
        string func;
        // Gives an empty string when this core has no function on obj.
        return obj.GetComponent<Core_button>().funcs.TryGetValue(number, out func) ? func : string.Empty;
    }

    public void _SendMessege(string func, int from, int to) {
        // Delivers to every live core numbered to, so more than one core may receive it.
        Send(new List<int> { to }, core => core._ReciveMessage(func, from));
    }

    public void SetEscapeMessege(string messege) {
        SetEscapeMessege(messege, number);
    }

    /// <summary>
    /// Back sends the message once: it gives Back its default action again first, so the receiver
    /// may set the next message. An empty message gives Back its default action.
    /// </summary>
    public void SetEscapeMessege(string messege, int to) {
        ForKeyEscape.CurrentMessege = messege;
        ForKeyEscape.toCore = to;
        if (string.IsNullOrEmpty(messege)) {
            BackButton.SetDefaultAction();
            return;
        }
        // The handler reads ForKeyEscape when Back is pressed, not when it is set. For example,
        // SetEscapeMessege("Close", 3) makes the next Back send "Close" from this core to core 3.
        BackButton.onBackPressed = delegate {
            string sent = ForKeyEscape.CurrentMessege;
            int target = ForKeyEscape.toCore;
            SetEscapeMessege(string.Empty);
            _SendMessege(sent, number, target);
        };
    }

    public virtual void _Start(GameObject obj) { }
    public virtual void _OnClick(GameObject obj) { }
    public virtual void _OnDoubleClick(GameObject obj) { }
    public virtual void _OnPress(GameObject obj, bool ispressed) { }
    public virtual void _OnHover(GameObject obj, bool isOver) { }
    public virtual void _OnDrag(GameObject obj, Vector2 delta) { }
    public virtual void _OnDragOver(GameObject obj) { }
    public virtual void _OnDragOut(GameObject obj) { }
    public virtual void _FixedUpdate(GameObject obj) { }
    public virtual void _ReciveMessage(string func, int from) { }
}

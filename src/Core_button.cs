/*
 * Relays Unity and NGUI input messages on one object to static events shared by every Core_button,
 * passing the object and a new list of the keys in funcs. It also plays note sounds and keeps
 * their objects in Notes. Subscribers get every instance's messages through the same static events
 * and tell them apart by the object passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Core_button : MonoBehaviour {
    [HideInInspector]
    public bool isSelected;
    [HideInInspector]
    public float _duration;

    public GameObject NotePrefab;

    [HideInInspector]
    public Dictionary<int, string> funcs = new Dictionary<int, string>();
    [HideInInspector]
    public List<GameObject> Notes = new List<GameObject>();

    /// <summary>
    /// Each event is raised without a null check, so a subscriber must be attached before the
    /// matching message first arrives.
    /// </summary>
    public static event Core.delegate_default WasStart;
    public static event Core.delegate_default WasClick;
    public static event Core.delegate_default WasDoubleClick;
    public static event Core.delegate_onpress WasPress;
    public static event Core.delegate_onpress WasHover;
    public static event Core.delegate_drag WasDrag;
    public static event Core.delegate_default WasDragOver;
    public static event Core.delegate_default WasDragOut;
    public static event Core.delegate_default WasFixedUpdate;

    /// <summary>
    /// Each call spawns its own note object under the "UI Root" object and records it in Notes, so
    /// several notes can sound at once.
    /// </summary>
    public void PlayNote(AudioClip _clip) {
        GameObject note = Instantiate(NotePrefab) as GameObject;
        note.transform.parent = GameObject.Find("UI Root").transform;
        note.GetComponent<PlayDestroyRealTime>().Parent = this.gameObject;
        Notes.Add(note);
        note.audio.clip = _clip;
        note.audio.Play();
    }
    /// <summary>
    /// Fades only the newest note in Notes; on an empty list the call does nothing.
    /// </summary>
    public void StopNote() {
        if(Notes.Count > 0) { Notes[Notes.Count - 1].GetComponent<PlayDestroyRealTime>().AutoFade(); }
    }

    private void Start() {
        WasStart(this.gameObject,funcs.Keys.ToList());
    }
    private void OnClick() {
        WasClick(this.gameObject,funcs.Keys.ToList());
    }
    private void OnDoubleClick() {
        WasDoubleClick(this.gameObject, funcs.Keys.ToList());
    }
    private void OnPress(bool ispressed) {
        WasPress(this.gameObject,ispressed,funcs.Keys.ToList());
    }
    private void OnDrag(Vector2 delta) {
        WasDrag(this.gameObject,delta,funcs.Keys.ToList());
    }
    private void OnHover(bool isOver) {
        WasHover(this.gameObject,isOver,funcs.Keys.ToList());
    }
    private void OnDragOver() {
        WasDragOver(this.gameObject,funcs.Keys.ToList());
    }

    private void OnDragOut() {
        WasDragOut(this.gameObject,funcs.Keys.ToList());
    }

    private void FixedUpdate() {
        WasFixedUpdate(this.gameObject,funcs.Keys.ToList());
    }

    private void Update() {
    }
}

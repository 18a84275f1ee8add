// Replacement for NGUI's EventDelegate: a list entry wrapping a parameterless callback.
using System.Collections.Generic;

public class EventDelegate {
    public delegate void Callback();

    Callback mCallback;

    public EventDelegate(Callback callback) { mCallback = callback; }

    // An equal callback already in the list is not added again.
    public static void Add(List<EventDelegate> list, Callback callback) {
        if (!list.Exists(d => d.mCallback.Equals(callback))) { list.Add(new EventDelegate(callback)); }
    }

    public static bool Remove(List<EventDelegate> list, Callback callback) {
        int index = list.FindIndex(d => d.mCallback.Equals(callback));
        if (index < 0) { return false; }
        list.RemoveAt(index);
        return true;
    }

    public static void Execute(List<EventDelegate> list) {
        foreach (EventDelegate d in list.ToArray()) { d.mCallback(); }
    }
}

// Replacement for the NGUI widgets and controls that src/ calls: only those members, doing the work
// their callers rely on.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public int depth;
    public int width = 100;
    public int height = 100;
    public float alpha = 1f;
    Transform mAnchor;

    public void SetAnchor(Transform target) { mAnchor = target; }
}

public class UISpriteData {
    public string name;
}

public class UIAtlas : MonoBehaviour {
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UISprite : UIWidget {
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIWidget {
    public Texture mainTexture;
}

public class UILabel : UIWidget {
    public string text = string.Empty;
}

public class UIButtonColor : MonoBehaviour {
    public enum State { Normal, Hover, Pressed, Disabled }
    public State state;
}

public class UIButton : UIButtonColor {
    public string normalSprite;
    public string hoverSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // Off: the collider is off, so the button gets no input, and it shows Disabled.
    public bool isEnabled {
        get { Collider c = GetComponent<Collider>(); return enabled && c != null && c.enabled; }
        set {
            Collider c = GetComponent<Collider>();
            if (c != null) { c.enabled = value; }
            state = value ? State.Normal : State.Disabled;
        }
    }

    void OnClick() { EventDelegate.Execute(onClick); }
}

public class UIToggle : MonoBehaviour {
    public bool value;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    void OnClick() {
        value = !value;
        EventDelegate.Execute(onChange);
    }
}

public class UIPopupList : MonoBehaviour {
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mSelected;

    public string value {
        get { return mSelected; }
        set {
            if (mSelected == value) { return; }
            mSelected = value;
            current = this;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : MonoBehaviour {
    /// <summary>
    /// A plain field in this stub. NGUI's slider clamps its value to the 0 to 1 range and runs its
    /// onChange list when the value changes.
    /// </summary>
    public float value;
}

public class UIGrid : MonoBehaviour {
    public float cellHeight = 50f;

    // The active children in a column, in child order.
    public void Reposition() {
        int row = 0;
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf) { t.localPosition = new Vector3(0f, -cellHeight * row++, 0f); }
        }
    }
}

public class UIScrollView : MonoBehaviour {
    Vector3 mStart;

    void Awake() { mStart = transform.localPosition; }

    public void ResetPosition() { transform.localPosition = mStart; }

    /// <summary>
    /// Empty in this stub, whereas NGUI updates the attached scrollbars to match the view.
    /// </summary>
    public void UpdateScrollbars() { }
}

public class UIDragScrollView : MonoBehaviour {
    public UIScrollView scrollView;
}

public class UIRoot : MonoBehaviour {
    public static List<UIRoot> list = new List<UIRoot>();

    void Awake() { list.Add(this); }

    void OnDestroy() { list.Remove(this); }
}

public static class NGUITools {
    /// <summary>
    /// Unlike NGUI, which also gives the child its parent's layer, this stub leaves the layer and
    /// rotation as they are.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab) {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        return go;
    }
}

// The language table: the text resource "Localization", whose first row names KEY and then the languages.
public class Localization {
    static Localization mInstance = new Localization();
    static string mLanguage;

    public static Localization instance {
        get { return Resources.Load("Localization", typeof(TextAsset)) != null ? mInstance : null; }
    }

    public static string[] knownLanguages {
        get {
            TextAsset table = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
            if (table == null) { return null; }
            string[] columns = table.text.Split('\n')[0].Trim().Split(',');
            return columns[1..];
        }
    }

    public static string language {
        get { return mLanguage ?? (knownLanguages != null ? knownLanguages[0] : null); }
        set { mLanguage = value; }
    }
}

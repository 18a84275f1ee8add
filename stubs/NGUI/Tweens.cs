// Replacement for NGUI's tweens: a value moved from `from` to `to` (or back) over `duration` of game time.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour {
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    int mDirection = 1;

    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward) {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    public void ResetToBeginning() {
        mFactor = mDirection > 0 ? 0f : 1f;
        Sample(mFactor);
    }

    // While enabled: at the end the end value is set, the tween turns itself off and runs onFinished.
    void Update() {
        mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : mDirection;
        bool finished = mFactor >= 1f || mFactor <= 0f;
        mFactor = Mathf.Lerp(0f, 1f, mFactor);
        Sample(mFactor);
        if (finished) {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected virtual void Sample(float factor) { }
}

public class TweenPosition : UITweener {
    public Vector3 from, to;
    protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener {
    public Vector3 from, to;
    protected override void Sample(float factor) { transform.localEulerAngles = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener {
    public Vector3 from, to = new Vector3(1f, 1f, 1f);
    protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener {
    public float from = 1f, to = 1f;
    protected override void Sample(float factor) { GetComponent<UIWidget>().alpha = Mathf.Lerp(from, to, factor); }
}

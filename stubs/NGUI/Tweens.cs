// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenAlpha) and TypewriterEffect: values move over time,
// frame by frame, and onFinished runs at the end.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Moves a value from its start to its end over duration seconds (after delay), then runs onFinished once.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float factor;
    private float waitLeft;

    protected abstract void OnUpdate(float factor);

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (waitLeft > 0f)
        {
            waitLeft -= dt;
            if (waitLeft > 0f) return;
            dt = -waitLeft;
        }
        factor = duration > 0f ? factor + dt / duration : 1f;
        if (factor < 1f)
        {
            OnUpdate(factor);
            return;
        }
        factor = 1f;
        OnUpdate(1f);
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    /// <summary>Gets or adds the tween on the object and starts it from the beginning.</summary>
    protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.delay = delay;
        tween.factor = 0f;
        tween.waitLeft = delay;
        tween.enabled = true;
        return tween;
    }

    /// <summary>A zero-length tween lands at once.</summary>
    protected void FinishIfInstant()
    {
        if (duration > 0f || delay > 0f) return;
        OnUpdate(1f);
        enabled = false;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float factor) { value = Vector3.LerpUnclamped(from, to, factor); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration, 0f);
        tween.from = tween.value;
        tween.to = pos;
        tween.FinishIfInstant();
        return tween;
    }
}

/// <summary>Tweens the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get { UIRect rect = GetComponent<UIRect>(); return rect != null ? rect.alpha : 1f; }
        set { UIRect rect = GetComponent<UIRect>(); if (rect != null) rect.alpha = value; }
    }

    protected override void OnUpdate(float factor) { value = Mathf.LerpUnclamped(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration, delay);
        tween.from = tween.value;
        tween.to = alpha;
        tween.FinishIfInstant();
        return tween;
    }
}

/// <summary>Types its label's text out character by character (in real time), then runs onFinished once.
/// Text the game sets on the label while it types starts it over with that text.</summary>
public class TypewriterEffect : MonoBehaviour
{
    private static readonly Regex Symbol = new Regex(@"\G\[(?:-|[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|/?[bisu]|/?sub|/?sup|/?url(?:=[^\]]*)?|c|/c)\]");

    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private UILabel label;
    private string fullText;
    private string shown;
    private int offset;
    private float budget;
    private bool active;
    private bool reset;

    /// <summary>Whether it is still typing.</summary>
    public bool isActive { get { return active; } }

    void OnEnable()
    {
        active = true;
        reset = true;
    }

    void OnDisable()
    {
        if (active && !reset && label != null && label.text == shown) label.text = fullText;
        active = false;
    }

    void Update()
    {
        if (!active) return;
        if (label == null) label = GetComponent<UILabel>();
        if (label == null) return;
        if (reset || label.text != shown)
        {
            reset = false;
            fullText = label.text;
            offset = 0;
            budget = 0f;
        }
        budget += charsPerSecond * Time.unscaledDeltaTime;
        while (budget >= 1f && offset < fullText.Length)
        {
            offset = Next(offset);
            budget -= 1f;
        }
        shown = fullText.Substring(0, offset);
        label.text = shown;
        if (offset < fullText.Length) return;
        active = false;
        EventDelegate.Execute(onFinished);
    }

    /// <summary>The offset after the next visible character; colour and style codes cost no time.</summary>
    private int Next(int i)
    {
        i = SkipSymbols(i);
        if (i < fullText.Length) i++;
        return SkipSymbols(i);
    }

    private int SkipSymbols(int i)
    {
        for (Match m; i < fullText.Length && fullText[i] == '[' && (m = Symbol.Match(fullText, i)).Success;) i += m.Length;
        return i;
    }
}

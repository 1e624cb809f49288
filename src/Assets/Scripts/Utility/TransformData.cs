/*
 * Describes one animation: a duration, an optional target object and an easing, and maps elapsed
 * seconds to a progress value. A custom curve takes precedence over the method. The generic
 * subclasses add start and target values, or two free values, for the code that interpolates with
 * that progress.
 */
using UnityEngine;

public enum TransformMethod
{
    Linear,
    EaseIn,
    EaseOut,
    Bounce, // 0 -> 1 -> 0
}

/// <summary>
/// TransformBehaviour 코루틴이 읽는 애니메이션 정보: 시간, 대상, 곡선.
/// </summary>
public class TransformData
{
    /// <summary>
    /// Tangent 2 at the last key makes ease-in start flat and finish steep; easeOutCurve mirrors it
    /// with the steep slope at the start.
    /// </summary>
    public static AnimationCurve easeInCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));
    public static AnimationCurve easeOutCurve = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));

    public float time;
    public GameObject target; // null 이면 TransformBehaviour 자신의 gameObject
    public TransformMethod method;
    public AnimationCurve curve;

    // elapsed 초가 지났을 때의 진행값
    public float Evaludate(float elapsed)
    {
        // Zero or negative time jumps to the end; for time 0.5 and elapsed 0.25, t is 0.5, and
        // elapsed past time clamps to 1.
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;

        if (curve != null)
        {
            return curve.Evaluate(t);
        }

        switch (method)
        {
            case TransformMethod.EaseIn:
                return easeInCurve.Evaluate(t);
            case TransformMethod.EaseOut:
                return easeOutCurve.Evaluate(t);
            case TransformMethod.Bounce:
                // Half a sine wave: 0 at t 0, 1 at t 0.5, back to 0 at t 1.
                return Mathf.Sin(Mathf.PI * t);
            default:
                return t;
        }
    }
}

public class TransformData<T> : TransformData
{
    public T startValue;
    public T targetValue;

    public TransformData(T startValue, T targetValue, float time, TransformMethod method = TransformMethod.Linear)
        : this(startValue, targetValue, time, null, method)
    {
    }

    /// <summary>
    /// Chains with a null target and Linear, then sets curve, which Evaludate uses instead of
    /// method.
    /// </summary>
    public TransformData(T startValue, T targetValue, float time, AnimationCurve curve)
        : this(startValue, targetValue, time, null, TransformMethod.Linear)
    {
        this.curve = curve;
    }

    public TransformData(T startValue, T targetValue, float time, GameObject target, TransformMethod method = TransformMethod.Linear)
    {
        this.startValue = startValue;
        this.targetValue = targetValue;
        this.time = time;
        this.target = target;
        this.method = method;
    }

    public static TransformData<T> Init(T startValue, T targetValue, float time, TransformMethod method = TransformMethod.Linear)
    {
        return new TransformData<T>(startValue, targetValue, time, method);
    }
}

public class TransformData<T1, T2> : TransformData
{
    public T1 value1;
    public T2 value2;
}

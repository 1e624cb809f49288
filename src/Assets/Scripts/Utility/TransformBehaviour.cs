/*
 * Drives frame-by-frame tweens of a GameObject's position, scale, rotation, facing and UIWidget
 * alpha through coroutines. Awake binds each public Func field to one of the coroutine methods,
 * and PlayAnimation starts a coroutine by that method's name, passing a TransformData as its
 * single object argument, which the coroutine casts back to the concrete type it expects. Each
 * coroutine acts on tData.target when set, otherwise on its own GameObject, and advances elapsed
 * time by DeltaTime each frame. Most sample tData.Evaludate for an interpolation factor and write
 * one last sample at tData.time. The curve variants start two other coroutines on the same target
 * and wait out the duration.
 */
using System;
using System.Collections;
using UnityEngine;

public class TransformBehaviour : MonoBehaviour
{


    /// <summary>
    /// Awake fills these, and callers and the curve coroutines use only the bound method's Name
    /// with StartCoroutine, so each must name a coroutine method on this component; each expects a
    /// particular TransformData type.
    /// </summary>
    public Func<IEnumerator, object> moveLocalFunc; // 设置 localPosition
    public Func<IEnumerator, object> moveLocalRelativeFunc; // 设置 localPosition 相对原始的额localPosition的偏移
    public Func<IEnumerator, object> moveLocalFuncWithCurveAnimation; // 用本地曲线变换过度动画实现 localPosition 的赋值
    public Func<IEnumerator, object> moveWorldFunc; // 设置 position
    public Func<IEnumerator, object> moveWorldRelativeFunc; // 设置 position 相对当前 position 的偏移
    public Func<IEnumerator, object> moveWorldFuncLegacy; // 设置 position
    public Func<IEnumerator, object> moveWorldFuncWithCurveAnimation; // 用曲线变换过度动画实现 position 的赋值

    public Func<IEnumerator, object> scaleFunc; // 设置 localScale
    public Func<IEnumerator, object> scaleVector3Func; // 设置 localScale

    public Func<IEnumerator, object> localRotateFunc; // 设置 LocalRotation 的变换协程
    public Func<IEnumerator, object> rotateAroundFunc; // 设置 持续性旋转 实现协程
    public Func<IEnumerator, object> lookForwardFunc; // 设置 朝向 变换协程

    public Func<IEnumerator, object> alphaFunc; // 设置 UIWidget 透明度协程

    //专门为延时弹出动画做的播放时间的修改
    public bool ignoreTimeScale = false;  //设置为true, 动画不受Time.timeScale影响
	/// <summary>
	/// Multiplier applied to every frame's delta in DeltaTime; 2 plays twice as fast, 0.5 half as
	/// fast.
	/// </summary>
	private float tbTimeScale = 1;

	public float TimeScale
	{
		get
		{
            // With ignoreTimeScale the stored value is divided by Time.timeScale, clamped at 1e-6
            // so a paused game gives a huge value instead of a division by zero; e.g. 1 / 0.5
            // gives 2. DeltaTime reads the field, not this getter.
            return ignoreTimeScale ? tbTimeScale / Mathf.Max(0.000001f, Time.timeScale) : tbTimeScale;
		}
		set
		{
			// Stored as given; the Time.timeScale compensation applies only when the getter is
			// read.
			tbTimeScale = value;
		}
	}
	// 一帧的动画时间: ignoreTimeScale 时用不受 Time.timeScale 影响的时间 (Time.timeScale 为 0 时也走)
	private float DeltaTime
	{
		get
		{
			// Example: unscaledDeltaTime 0.016 with tbTimeScale 2 advances the animation clock by
			// 0.032 this frame.
			return (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * tbTimeScale;
		}
	}

    protected void Awake()
    {
        // Until Awake has run these fields are null, and PlayAnimation then starts nothing.
        moveLocalFunc = TMoveLocalCoroutine;
        moveLocalRelativeFunc = TMoveLocalRelativeCoroutine;
        moveLocalFuncWithCurveAnimation = TMoveLocalWithCurveAnimationCoroutine;
        moveWorldFunc = TMoveWorldCoroutine;
        moveWorldRelativeFunc = TMoveWorldRelativeCoroutine;
        moveWorldFuncLegacy = TLegacyMoveWorldCoroutine;
        moveWorldFuncWithCurveAnimation = TMoveWorldWithCurveAnimationCoroutine;
        scaleFunc = TScaleCoroutine;
        scaleVector3Func = TScaleVector3Coroutine;
        localRotateFunc = TLocalRotateCoroutine;
        rotateAroundFunc = TRotateAroundCoroutine;
        lookForwardFunc = TLookForwardCoroutine;
        alphaFunc = TAlphaCoroutine;
    }

    public void PlayAnimation<T>(Func<IEnumerator, object> func, TransformData<T> tData)
    {
        // Skips a null func and an object whose activeSelf is false, since Unity cannot start
        // coroutines on inactive objects.
        if (func != null && gameObject.activeSelf && this != null)
        {
            try
            {
                // The string form of StartCoroutine passes tData as the one object argument; a
                // TransformData of the wrong type fails at the cast inside the coroutine.
                StartCoroutine(func.Method.Name, tData);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }
	#region static Func
	/// <summary>
	/// Reuses an existing component so repeated calls do not stack several on one object.
	/// </summary>
	public static TransformBehaviour GetTransformBehaviour(GameObject go)
	{
		TransformBehaviour tb = go.GetComponent<TransformBehaviour> ();
		if (tb == null)
			return go.AddComponent<TransformBehaviour> ();
		return tb;
	}
	/// <summary>
	/// Plays a uniform scale tween, so tData must be a TransformData&lt;float&gt; holding scale
	/// factors.
	/// </summary>
	public static void PlayScaleAnimation(GameObject go, TransformData<float> tData)
	{
		TransformBehaviour tb = go.GetComponent<TransformBehaviour> ();
		if (tb == null)
			tb = go.AddComponent<TransformBehaviour> ();
		tb.PlayAnimation (tb.scaleFunc, tData);
	}
	#endregion

	#region Coroutines

    /// <summary>
    /// The value is interpolated unclamped, so an Evaludate result outside 0..1 moves past the
    /// endpoints; e.g. start 0, target 10 and a sample of 1.2 gives 12.
    /// </summary>
    public virtual IEnumerator TMoveLocalCoroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        target.transform.localPosition = tData.startValue;
        float t1 = 0;
        // With time at or below zero the loop is skipped and only the final sample is applied.
        while(t1 < tData.time)
        {
            t1 += DeltaTime;
            target.transform.localPosition = Vector3.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(t1));
            yield return null;
        }
        // The last loop step can pass tData.time, so this sample at exactly tData.time fixes the
        // end value.
        target.transform.localPosition = Vector3.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(tData.time));
    }
    //相对偏移
    public virtual IEnumerator TMoveLocalRelativeCoroutine(System.Object obj)
    {
        // Moves by an offset from the current localPosition instead of setting it outright.
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        float t1 = 0;
        Vector3 tempLP = Vector3.zero;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            // The base is re-read every frame, so the sampled offset is added on top of whatever
            // position the object has this frame; alongside the absolute move, which rewrites the
            // position each frame, the offset bends that path instead of piling up.
            tempLP = target.transform.localPosition;
            target.transform.localPosition = Vector3.LerpUnclamped(tempLP + tData.startValue, tempLP + tData.targetValue, tData.Evaludate(t1));
            yield return null;
        }
        tempLP = target.transform.localPosition;
        // One more offset, sampled at tData.time, is added after the loop.
        target.transform.localPosition = Vector3.LerpUnclamped(tempLP + tData.startValue, tempLP + tData.targetValue, tData.Evaludate(tData.time));
    }
    //相对偏移 world
    public virtual IEnumerator TMoveWorldRelativeCoroutine(System.Object obj)
    {
        // Same scheme as the local relative move, applied to world position.
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        float t1 = 0;
        Vector3 tempP = Vector3.zero;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            tempP = target.transform.position;
            target.transform.position = Vector3.LerpUnclamped(tempP + tData.startValue, tempP + tData.targetValue, tData.Evaludate(t1));
            yield return null;
        }
        tempP = target.transform.position;
        target.transform.position = Vector3.LerpUnclamped(tempP + tData.startValue, tempP + tData.targetValue, tData.Evaludate(tData.time));
    }

    public virtual IEnumerator TMoveLocalWithCurveAnimationCoroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        // Builds a sideways offset in the XY plane: e.g. start (0,0,0), target (10,0,0) gives
        // direction (-10,0,0), whose cross product with forward is (0,1,0), scaled by distance to
        // (0,10,0). Equal start and target give no offset.
        Vector3 direction = tData.startValue - tData.targetValue;
        float distance = direction.magnitude;
        Vector3 perpendicular = Vector3.Cross(direction.normalized, Vector3.forward);
        direction = perpendicular * distance;
        // Random.Range with int bounds excludes the upper one, so symbol is 0 or 1 and the bulge
        // side is a coin flip.
        int symbol = UnityEngine.Random.Range(0, 2);
        if (symbol == 0)
        {
            direction = -direction;
        }

        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }

        // Shrinks the bulge to 10%–50% of the distance; the example above ends between 1 and 5
        // units sideways.
        direction = direction * UnityEngine.Random.Range(0.1f, 0.5f);

        // Main path: absolute move from start to target with EaseIn sampling.
        StartCoroutine(moveLocalFunc.Method.Name, 
                            new TransformData<Vector3>(
                                        tData.startValue, 
                                        tData.targetValue, 
                                        tData.time, 
                                        target,
                                        TransformMethod.EaseIn));

        // Sideways offset from zero up to direction with Bounce sampling, added over the main path
        // by the relative move.
        StartCoroutine(moveLocalRelativeFunc.Method.Name, 
                            new TransformData<Vector3>(
                                        Vector3.zero, 
                                        direction, 
                                        tData.time, 
                                        target,
                                        TransformMethod.Bounce));

        // Only waits out tData.time so a caller yielding on this coroutine resumes when the move
        // ends; the two started coroutines run on their own, and stopping this one does not stop
        // them.
        float t1 = 0;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// World-space counterpart of the absolute local move.
    /// </summary>
    public virtual IEnumerator TMoveWorldCoroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        target.transform.position = tData.startValue;
        float t1 = 0;

         while(t1 < tData.time)
        {
            t1 += DeltaTime;
            target.transform.position = Vector3.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(t1));
            yield return null;
        }
        target.transform.position = Vector3.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(tData.time));
    }

    /// <summary>
    /// Moves at constant speed instead of through Evaludate, re-aiming at the target from the
    /// current position each frame.
    /// </summary>
    public virtual IEnumerator TLegacyMoveWorldCoroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        Vector3 tmpVector;
        Vector3 dir = tData.targetValue - tData.startValue;
        float distance = Vector3.Distance(tData.targetValue, tData.startValue); ;
        float transDistance = 0;
        float duration = 0;
        duration = tData.time;

        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        target.transform.position = tData.startValue;

        while (true)
        {
            dir = (tData.targetValue - target.transform.position).normalized * distance;
            // Step length is distance * DeltaTime / duration; e.g. distance 10, duration 2 and a
            // 0.02 delta give 0.1 per frame, about 100 frames.
            tmpVector = dir * DeltaTime / duration;

            // Travelled length accumulates the steps; once it would reach distance the object
            // snaps onto the target. Equal start and target snap on the first frame.
            transDistance += tmpVector.magnitude;

            if (transDistance < distance)
            {
                target.transform.position += tmpVector;
            }
            else
            {
                target.transform.position = tData.targetValue;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// World-space counterpart of the local curve move, with the same random perpendicular bulge.
    /// </summary>
    public virtual IEnumerator TMoveWorldWithCurveAnimationCoroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        Vector3 direction = tData.startValue - tData.targetValue;
        float distance = direction.magnitude;
        Vector3 perpendicular = Vector3.Cross(direction.normalized, Vector3.forward);
        direction = perpendicular * distance;
        int symbol = UnityEngine.Random.Range(0, 2);
        if(symbol == 0)
        {
            direction = -direction;
        }

        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }

        direction = direction * UnityEngine.Random.Range(0.1f, 0.5f);

        StartCoroutine(moveWorldFunc.Method.Name, new TransformData<Vector3>(tData.startValue, tData.targetValue, tData.time, target, TransformMethod.EaseIn));

        StartCoroutine(moveWorldRelativeFunc.Method.Name, new TransformData<Vector3>(Vector3.zero, direction, tData.time, target, TransformMethod.Bounce));

        float t1 = 0;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Rotates about the object's own position, so only its rotation changes; speed is degrees per
    /// second, e.g. 90 for 2 seconds turns about 180 degrees.
    /// </summary>
    public virtual IEnumerator TRotateAroundCoroutine(System.Object obj)
    {
        TransformData<Vector3, float> tData = (TransformData<Vector3, float>)obj;
        Vector3 axis = tData.value1;
        float speed = tData.value2;
        float t1 = tData.time;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        float t2 = 0;
        while (t2 < t1)
        {
            t2 += DeltaTime;
            target.transform.RotateAround(target.transform.position, axis, speed * DeltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Has no Func field; start it by method name. It turns by value degrees in total along the
    /// Evaludate curve.
    /// </summary>
    public virtual IEnumerator TNewRotateAroundCoroutine(System.Object obj)
    {
        TransformData<Vector3, float> tData = (TransformData<Vector3, float>)obj;
        Vector3 axis = tData.value1;
        float value = tData.value2;
        float t1 = tData.time;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        float t2 = 0;
        // oldValue offsets both ends equally, so the rotation applied totals value ×
        // Evaludate(time) whatever this angle is.
        float oldValue = Vector3.Angle(axis, target.transform.position);
        float newValue = oldValue + value;
        float angle = oldValue;
        while (t2 < t1)
        {
            t2 += DeltaTime;
            float nextAngle = Mathf.LerpUnclamped(oldValue, newValue, tData.Evaludate(t2));
            // Applies only the change since the previous sample, since RotateAround rotates
            // relative to the current rotation.
            target.transform.RotateAround(target.transform.position, axis, nextAngle - angle);
            angle = nextAngle;
            yield return null;
        }
        target.transform.RotateAround(target.transform.position, axis, Mathf.LerpUnclamped(oldValue, newValue, tData.Evaludate(tData.time)) - angle);
    }

    /// <summary>
    /// Rotates about the local Z axis through angles in degrees.
    /// </summary>
    public virtual IEnumerator TLocalRotateCoroutine(System.Object obj)
    {
        TransformData<float> tData = (TransformData<float>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        // A factor of 0 makes this exactly startValue.
        target.transform.localRotation = Quaternion.AngleAxis(Mathf.LerpUnclamped(tData.startValue, tData.targetValue, 0), Vector3.forward);
        float t1 = 0;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            target.transform.localRotation = Quaternion.AngleAxis(Mathf.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(t1)), Vector3.forward);
            yield return null;
        }
        target.transform.localRotation = Quaternion.AngleAxis(Mathf.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(tData.time)), Vector3.forward);
    }

    /// <summary>
    /// transform.forward keeps only direction, so unnormalized lerped vectors still give a valid
    /// facing.
    /// </summary>
    public virtual IEnumerator TLookForwardCoroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        target.transform.forward = tData.startValue;
        float t1 = 0;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            target.transform.forward = Vector3.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(t1));
            yield return null;
        }
        target.transform.forward = Vector3.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(tData.time));
    }

    /// <summary>
    /// Scales all three axes by one factor.
    /// </summary>
    public IEnumerator TScaleCoroutine(System.Object obj)
    {
        TransformData<float> tData = (TransformData<float>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        target.transform.localScale = Vector3.one * tData.startValue;
        float t1 = 0;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            target.transform.localScale = Vector3.one * Mathf.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(t1));
            yield return null;
        }
        target.transform.localScale = Vector3.one * Mathf.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(tData.time));
    }
    /// <summary>
    /// Lerps each axis separately, so the axes can grow and shrink independently.
    /// </summary>
    public IEnumerator TScaleVector3Coroutine(System.Object obj)
    {
        TransformData<Vector3> tData = (TransformData<Vector3>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }
        target.transform.localScale = tData.startValue;
        Vector3 t = tData.startValue;
        float t1 = 0;
        while (t1 < tData.time)
        {
            t1 += DeltaTime;
            t.x = Mathf.LerpUnclamped(tData.startValue.x, tData.targetValue.x, tData.Evaludate(t1));
            t.y = Mathf.LerpUnclamped(tData.startValue.y, tData.targetValue.y, tData.Evaludate(t1));
            t.z = Mathf.LerpUnclamped(tData.startValue.z, tData.targetValue.z, tData.Evaludate(t1));

            target.transform.localScale = t;
            yield return null;
        }
        t.x = Mathf.LerpUnclamped(tData.startValue.x, tData.targetValue.x, tData.Evaludate(tData.time));
        t.y = Mathf.LerpUnclamped(tData.startValue.y, tData.targetValue.y, tData.Evaludate(tData.time));
        t.z = Mathf.LerpUnclamped(tData.startValue.z, tData.targetValue.z, tData.Evaludate(tData.time));
        target.transform.localScale = t;
    }
    public IEnumerator TAlphaCoroutine(System.Object obj)
    {
        TransformData<float> tData = (TransformData<float>)obj;
        GameObject target = gameObject;
        if (tData.target != null)
        {
            target = tData.target;
        }

        // Without a UIWidget on the target the coroutine ends at once and changes nothing.
        UIWidget widget = target.GetComponent<UIWidget>();

        if (widget != null)
        {
            widget.alpha = tData.startValue;
            float t1 = 0;
            while (t1 < tData.time)
            {
                t1 += DeltaTime;
                widget.alpha = Mathf.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(t1));
                yield return null;
            }
            widget.alpha = Mathf.LerpUnclamped(tData.startValue, tData.targetValue, tData.Evaludate(tData.time));
        }
    }

    #endregion
}

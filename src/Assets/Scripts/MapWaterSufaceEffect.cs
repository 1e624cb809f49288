/*
 * Animates a surface with two endless, independent loops. One drifts it 20 units in a random
 * direction from its local origin. The other nudges its scale slightly above 1.2. Each loop uses a
 * random duration and the shared curve, starts a tween on the cached TransformBehaviour, and waits
 * for that tween to end before starting the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapWaterSufaceEffect : MonoBehaviour
    {
    public AnimationCurve curve;

    TransformBehaviour tb;

    void Awake()
        {
        if(tb == null)
            {
            tb = TransformBehaviour.GetTransformBehaviour(gameObject);
            }
        }

    void OnEnable()
        {
        // Clears loops left over from an earlier enable, so re-enabling never runs two copies of
        // each loop.
        StopAllCoroutines();

        StartCoroutine(WaterMoveCoroutine());
        StartCoroutine(WaterScaleCoroutine());
        }

    IEnumerator WaterMoveCoroutine()
        {
        while (true)
            {
            float duration = UnityEngine.Random.Range(2f, 4f);
            Vector3 origin = Vector3.zero;
            Vector3 goal = Vector3.zero;
            goal.x = UnityEngine.Random.Range(-100, 100);
            goal.y = UnityEngine.Random.Range(-100, 100);
            // If both random values are zero, Normalize leaves a zero vector, and that cycle does
            // not drift.
            goal.Normalize();
            goal *= 20; // 20픽셀.

            tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(origin, goal, duration, curve));

            yield return new WaitForSeconds(duration);
            }
        }

    IEnumerator WaterScaleCoroutine()
        {
        while (true)
            {
            float duration = UnityEngine.Random.Range(4f, 6f);

            tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(1.2f, UnityEngine.Random.Range(1.2225f, 1.225f), duration, curve));

            yield return new WaitForSeconds(duration);
            }
        }
    }

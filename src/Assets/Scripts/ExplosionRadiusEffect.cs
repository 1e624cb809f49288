/*
 * Shows a marker that follows a target object, spins steadily and grows from nothing to a given
 * radius over 1.5 seconds. SetData supplies the radius and target; enabling the object starts both
 * coroutines and disabling stops them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionRadiusEffect : MonoBehaviour
    {
    Vector3 goalScale;
    GameObject targetObject;

    void Update()
        {
        // SetData must have supplied a target before the first frame; the marker sits 0.031 units
        // above the target's position.
        transform.position = targetObject.transform.position + Vector3.up * 0.031f;
        }

    void OnEnable()
        {
        StartCoroutine("SpinRoutine");
        StartCoroutine("ScaleRoutine");
        }

    void OnDisable()
        {
        StopCoroutine("SpinRoutine");
        StopCoroutine("ScaleRoutine");
        }

    public void SetData(float radius, GameObject target)
        {
        goalScale = Vector3.one * radius;
        transform.localScale = Vector3.one;
        targetObject = target;
        }

    IEnumerator SpinRoutine()
        {
        while (true)
            {
            // Half a degree per frame, so the spin speed follows the frame rate: 30 degrees per
            // second at 60 fps.
            transform.Rotate(0, 0.5f, 0);
            yield return null;
            }
        }

    IEnumerator ScaleRoutine()
        {
        float time = 0;
        float duration = 1.5f;

        while (time < duration)
            {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, goalScale, time / duration);
            yield return null;
            }
        }
    }

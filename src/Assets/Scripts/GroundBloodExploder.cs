/*
 * Scales this object from one up to the given radius over 0.3 seconds. When isDeath is true, the
 * growth is skipped and the object stays at scale one.
 */
using System.Collections;
using UnityEngine;

public class GroundBloodExploder : MonoBehaviour
    {
    Vector3 goalScale;
    bool onScaleRoutine = false;

    public void SetDataNStart(float radius, bool isDeath)
        {
        goalScale = Vector3.one * radius;
        onScaleRoutine = !isDeath;
        transform.localScale = Vector3.one;

        if (onScaleRoutine)
            {
            StartCoroutine("ExploderGroundBloodEffectRoutine");
            }
        }

    IEnumerator ExploderGroundBloodEffectRoutine()
        {
        float time = 0;
        float duration = 0.3f;
        // Captures the scale that was just reset to one, so with a radius of 3 the scale reaches 2
        // halfway through, at 0.15 seconds.
        Vector3 originScale = transform.localScale;

        while (time < duration)
            {
            time += Time.deltaTime;
            gameObject.transform.localScale = Vector3.Lerp(originScale, goalScale, time / duration);
            yield return null;
            }
        }
    }

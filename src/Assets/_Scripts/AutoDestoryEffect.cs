/*
 * Returns its object to the pool duration seconds after each enable; re-enabling restarts the
 * countdown.
 */
using UnityEngine;
using System;
using System.Collections;

public class AutoDestoryEffect : MonoBehaviour {

    public float duration = 1;

	// Use this for initialization
	void OnEnable () {
        StopCoroutine(nameof(CheckAutoDestory));
        StartCoroutine(nameof(CheckAutoDestory));
    }

    IEnumerator CheckAutoDestory()
    {
        yield return new WaitForSeconds(duration);
        GameObjectPool.Destroy(gameObject);
    }

}

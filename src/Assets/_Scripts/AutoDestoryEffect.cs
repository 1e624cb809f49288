using UnityEngine;
using System;
using System.Collections;

public class AutoDestoryEffect : MonoBehaviour {

    public float duration = 1;

	// Use this for initialization
	void OnEnable () {
        Func<IEnumerator> func = CheckAutoDestory;
        StopCoroutine(func.Method.Name);
        StartCoroutine(func.Method.Name);
    }

    IEnumerator CheckAutoDestory()
    {
        yield return new WaitForSeconds(duration);
        GameObjectPool.Destroy(gameObject);
    }

}

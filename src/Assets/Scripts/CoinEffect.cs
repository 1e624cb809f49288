/*
 * Plays a short coin pop on this object: the model spins and bounces upward at the same time, and
 * the object goes back to the pool when both finish.
 */
using System.Collections;
using UnityEngine;

public class CoinEffect : MonoBehaviour {
	public TransformBehaviour model;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void PlayEffect() {
		this.StartCoroutine(nameof(CreateCoinEffectCoroutine));
	}

	IEnumerator CreateCoinEffectCoroutine() {
		float duration = 0.5f;
		TransformData<float> data0 = TransformData<float>.Init(0, 1080, duration);
		this.model.PlayAnimation(this.model.localRotateFunc, data0);

		TransformData<Vector3> data1 = TransformData<Vector3>.Init(new Vector3(0, 0.5f, 0), new Vector3(0, 1.5f, 0), duration, TransformMethod.Bounce);
		this.model.PlayAnimation(this.model.moveLocalFunc, data1);

		// Both animations use this same duration, so waiting it out lets them finish before the
		// object is pooled.
		yield return new WaitForSeconds(duration);

		GameObjectPool.Destroy(gameObject);
	}
}

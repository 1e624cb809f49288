/*
 * Shows the remaining life as a progress bar and a "remaining/total" label. Reset shows a full
 * gauge. Set stores the values, treats cur as the amount used, plays a short bounce, and reports
 * whether the maximum changed. StopDangerAnimation runs on reset and whenever more than two
 * remain.
 */
using UnityEngine;
using System.Collections;

public class GameLifeUI : MonoBehaviour {

	public UIProgressBar progressBar	= null;
	public UILabel guageBarLabel		= null;

	bool doingDangerAnimation	= false;
	int total 					= 0;
	int cur 					= 0;
	public void Reset(int total)
	{
		this.progressBar.value = this.GetGuageNormalized(total, total);
		this.guageBarLabel.text = string.Format("{0}/{1}", total, total);

		this.StopDangerAnimation();
	}

	public bool Set(int total, int cur)
	{
		bool existMaxUpdate = false;

		// A nonzero total that differs from the stored one counts as a max update: the first call
		// with 5 (stored 0) returns true, and later calls with 5 return false.
		if (total != 0 && this.total != total)
		{
			existMaxUpdate = true;
		}
		this.total = total;
		this.cur = cur;

		// Total 10 and cur 3 give a bar value of 0.7 and the label "7/10".
		this.progressBar.value = this.GetGuageNormalized(total, total - cur);
		this.guageBarLabel.text = string.Format("{0}/{1}", total - cur, total);

		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
		// Scales from 1.0 to 1.5 over 0.3 seconds multiplied by the current time scale.
		tb.PlayAnimation<float>(tb.scaleFunc, new TransformData<float>(1.0f, 1.5f,  0.3f * Time.timeScale, TransformMethod.Bounce));

		if (this.doingDangerAnimation == false && this.gameObject.activeSelf && total - cur <= 2)
		{
		}
		if (this.doingDangerAnimation && total - cur > 2)
		{
			this.StopDangerAnimation();
		}

		return existMaxUpdate;
	}

	float GetGuageNormalized(int hp, int curHp)
	{
		return System.Convert.ToSingle(curHp) / System.Convert.ToSingle(hp);
	}

	/// <summary>
	/// Flags the danger state, then repeats a 1.0 to 1.2 bounce every half second times the time
	/// scale until it is stopped.
	/// </summary>
	IEnumerator DangerAnimationCoroutine()
	{
		this.doingDangerAnimation = true;

		TransformBehaviour tb = this.GetComponent<TransformBehaviour>();
		if (tb == null)
			tb = this.gameObject.AddComponent<TransformBehaviour>();
		float wait = 0.5f;

		while (true)
		{
			tb.PlayAnimation<float>(tb.scaleFunc, new TransformData<float>(1.0f, 1.2f,  wait * Time.timeScale, TransformMethod.Bounce));

			yield return new WaitForSeconds(wait * Time.timeScale);
		}
	}


	public void StopDangerAnimation ()
	{
	}
}

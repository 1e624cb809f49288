/*
 * Drives a time gauge: SetTime fills the progress bar with cur divided by total and labels it with
 * total minus cur. The wave-warning calls hide or reshow that label.
 */
using UnityEngine;

public class BlitzTimeUI : MonoBehaviour {

	public UIProgressBar progressBar	= null;
	public UILabel guageBarLabel		= null;

	public GameObject timeProgressTimer = null;

	public GameObject alertOriginPos    = null;
	public GameObject alertCenterPos    = null;

	// Use this for initialization
	public void Start () 
	{
	}

	public void SetTime(int total, int cur)
	{
		this.progressBar.value = this.GetGuageNormalized(total, cur);
		// With total 60 and cur 15, the bar reads 0.25 and the label reads 45.
		this.guageBarLabel.text = string.Format("{0}", total - cur);
	}

	float GetGuageNormalized(int hp, int curHp)
	{
		// Both values are converted to float first, so 15/60 gives 0.25 rather than integer 0.
		return System.Convert.ToSingle(curHp) / System.Convert.ToSingle(hp);
	}


	public void StartWaveWarningAnimation()
	{
		this.guageBarLabel.gameObject.SetActive(false);

		if (this.gameObject.activeSelf)
		{
		}
	}
	public void StopWaveWarningAnimation()
	{
		this.guageBarLabel.gameObject.SetActive(true);

		if (this.gameObject.activeSelf)
		{
		}
	}
}

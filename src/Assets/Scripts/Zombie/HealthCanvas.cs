/*
 * Health bar for a zombie, built on two UI Images. Init resets it to a full green bar. Hit sets
 * the fill to curHp/hp and colors it by threshold, while Set updates the fill but restores the
 * starting color. Awake hides the object until Show is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthCanvas : MonoBehaviour
{
	Color _orgColor ;
	Color _midColor ;
	Color _lastColor ;
	bool _show;
	static GameObject _pfHealthCanvas;

	static Vector3 HIDE_POS = new Vector3( -1000, -1000, -1000 );


	bool _fullHP = false;
	readonly float HIT_INTERVAL = 0.1f;

	public Image _healthBarImage;
	public Image _healthBarBGImage;

	void Awake()
	{
		gameObject.SetActive (false);
	}

	public void Init (int level)
	{
		_orgColor = Color.green;
		_midColor = Color.yellow;
		_lastColor = Color.red;
		_healthBarImage.color = _orgColor;
		_healthBarImage.fillAmount = 1;


		_fullHP = true;
		_healthBarImage.enabled = true;
		_healthBarBGImage.enabled = true;
	}

	public void Hit ( int hp, int curHp )
	{
		float healthPercentage = GetHealthNormalized (hp, curHp);
		_healthBarImage.fillAmount = healthPercentage ;
		// Above 0.8 is green, above 0.3 yellow, otherwise red; hp 10 with curHp 3 gives exactly
		// 0.3, which is not above 0.3, so the bar turns red.
		if( healthPercentage > 0.8f)
		{
			_healthBarImage.color = _orgColor;                    
		}
		else if( healthPercentage > 0.3f)
		{
			_healthBarImage.color = _midColor;
		}
		else
		{
			_healthBarImage.color = _lastColor;
		}
	}

	public void Set ( int hp, int curHp )
	{
		_healthBarImage.fillAmount = GetHealthNormalized (hp, curHp);
		// Before Init runs, _orgColor is still the default all-zero Color.
		_healthBarImage.color = _orgColor;
	}

	float GetHealthNormalized(int hp, int curHp)
	{
		return System.Convert.ToSingle(curHp) / System.Convert.ToSingle(hp);
	}

	void ShowAllImagesOnce()
	{
		// Only enables the images the first time after Init; later calls do nothing until Init
		// sets the full-health flag again.
		if( _fullHP )
		{
			_healthBarImage.enabled = true;
			_healthBarBGImage.enabled = true;
			_fullHP = false;
		}
	}

	public void Show()
	{
		gameObject.SetActive( true );
	}

	public void Hide()
	{
		gameObject.SetActive( false );
	}
}

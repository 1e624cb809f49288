using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 벽 HP
/// </summary>
public class WallHpUI : MonoBehaviour
{
	public MeshRenderer wallMeshRenderer;

	public UIProgressBar progressBar;				// 프로그래스바
	public UILabel guageBarLabel;					// 라벨 (프로그래스바 위에 있음)

	public Color fullColor;				// 꽉참 전체 색깔
	public Color halfColor;				// 절반 전체 색깔
	public Color lowColor;	// 거의 없음 전체 색깔

	public Color wallFullColor;	// 꽉참 벽 색깔
	public Color wallHalfColor;	// 절반 벽 색깔
	public Color wallLowColor;	// 거의 없음 벽 색깔

	/// <summary>
	/// 피격 연출을 재생 중
	/// </summary>
	private bool doingDamageAnimation = false;

	/// <summary>
	/// 벽 HP 경고 중
	/// </summary>
	private bool doingWallHpWarning = false;

	/// <summary>
	/// Reflects the last Set. Reset does not change it.
	/// </summary>
	public int TOTAL_HP { get { return total; } }
	
	private int total = 0;		// Total hp
	private int cur = 0;		// Current HP
	private int prev = 0;		// Past HP

	/// <summary>
	/// 리셋
	/// </summary>
	public void Reset(int total)
	{
		// Fills the bar and label and sets prev. A later Set below total then plays the damage
		// blink.
		progressBar.value = GetGuageNormalized(total, total);
		guageBarLabel.text = string.Format("{0}/{1}", total, total);

		prev = total;
	}

	/// <summary>
	/// 설정
	/// </summary>
	/// <param name="total"></param>
	/// <param name="cur"></param>
	/// <returns>거의 완전이 되어 배경색 바꿔줘야하는지 체크</returns>
	public bool Set(int total, int cur)
	{
		// True when a non-zero total differs from the stored one, such as the first Set after
		// startup or a change in max HP. A total of 0 never returns true.
		bool bgChecker = false;
		if (total != 0 && this.total != total)
		{
			bgChecker = true;
		}
		
		this.total = total;
		this.cur = cur;
		progressBar.value = GetGuageNormalized(total, cur);
		guageBarLabel.text = string.Format("{0} / {1}", cur, total);
		// Colour thresholds: above 0.7 is full, above 0.3 is half, anything else is low. For
		// example, 30/100 shows lowColor.
		if (progressBar.value > 0.7f)		{			progressBar.foregroundWidget.color = fullColor;		}
		else if (progressBar.value > 0.3f)	{			progressBar.foregroundWidget.color = halfColor;		}
		else								{			progressBar.foregroundWidget.color = lowColor;		}
		
		// The blink plays only when HP dropped since the last Set or Reset. Heals and unchanged
		// values skip it.
		if (prev > cur)
		{
			StartDamageAnimation();
		}
		prev = cur;
		
		return bgChecker;
	}

	/// <summary>
	/// 정규화된 게이지 수치를 구한다.
	/// </summary>
	/// <param name="hp">총 HP</param>
	/// <param name="curHp">현재 HP</param>
	/// <returns></returns>
	private float GetGuageNormalized(int hp, int curHp)
	{
		return Convert.ToSingle(curHp) / Convert.ToSingle(hp);
	}

	/// <summary>
	/// 벽 색상을 업데이트한다.
	/// </summary>
	private void UpdateWallColor()
	{
		if (wallMeshRenderer != null)
		{
			if (progressBar.value > 0.7f)
			{
				wallMeshRenderer.material.color = wallFullColor;
				if (doingWallHpWarning == true)
				{
					StopCoroutine("AlertWallHpCoroutine");
					doingWallHpWarning = false;
				}
			}
			else if (progressBar.value > 0.3f)
			{
				wallMeshRenderer.material.color = wallHalfColor;
				if (doingWallHpWarning == true)
				{
					StopCoroutine("AlertWallHpCoroutine");
					doingWallHpWarning = false;
				}
			}
			else
			{
				if (doingWallHpWarning == false)
				{
					StartCoroutine("AlertWallHpCoroutine");
					doingWallHpWarning = true;
				}
			}
		}
	}

	void OnDisable()
	{
		// Deactivating the object stops a blink mid-way. Without this reset, the flag would block
		// every later blink.
		doingDamageAnimation = false;
	}

	/// <summary>
	/// 피격 연출을 시작한다.
	/// </summary>
	private void StartDamageAnimation()
	{
		// Coroutines cannot start on an inactive object, so the blink is skipped.
		if (gameObject.activeSelf == false)
			return;

		if (doingDamageAnimation == false)
		{
			StartCoroutine("DamageWallAnimationCoroutine");
		}
	}

	/// <summary>
	/// 피격 연출 코루틴.
	/// </summary>
	/// <returns></returns>
	private IEnumerator DamageWallAnimationCoroutine()
	{
		if (doingDamageAnimation == true)
			yield break;

		doingDamageAnimation = true;

		float elapsedTime = 0.0f;
		float blinkTime = 0.3f;

		// Shows wallLowColor for 0.3 s, then returns to wallFullColor whatever the current HP.
		wallMeshRenderer.material.color = wallLowColor;
		while (elapsedTime < blinkTime)
		{
			elapsedTime += Time.deltaTime;

			yield return null;
		}

		doingDamageAnimation = false;
		wallMeshRenderer.material.color = wallFullColor;
	}

	/// <summary>
	/// 벽 HP 경고 코루틴.
	/// </summary>
	/// <returns></returns>
	private IEnumerator AlertWallHpCoroutine()
	{
		// Ping-pongs green and blue between the half and low wall colours every 0.5 s, keeping red
		// from wallFullColor. It runs until stopped by name.
		doingWallHpWarning = true;

		float elapsedTime = 0.0f;
		float alertTime = 0.5f;
		bool forward = true;
		float alertG = 0.0f;
		float alertB = 0.0f;
		Color alertColor;
		while (true)
		{
			elapsedTime += Time.deltaTime;

			alertG = 0.0f;
			alertB = 0.0f;
			
			if (forward == true)
			{
				alertG = Mathf.Lerp(wallHalfColor.g, wallLowColor.g, (elapsedTime / alertTime));
				alertB = Mathf.Lerp(wallHalfColor.b, wallLowColor.b, (elapsedTime / alertTime));
			}
			else
			{
				alertG = Mathf.Lerp(wallLowColor.g, wallHalfColor.g, (elapsedTime / alertTime));
				alertB = Mathf.Lerp(wallLowColor.b, wallHalfColor.b, (elapsedTime / alertTime));
			}
			alertColor = new Color(wallFullColor.r, alertG, alertB);
			wallMeshRenderer.material.color = alertColor;
            
			// On the frame past 0.5 s, t is above 1, and Mathf.Lerp clamps it.
			if (elapsedTime > alertTime)
			{
				elapsedTime = 0.0f;
				forward = !forward;
			}

			yield return null;
		}
     }
}

/*
 * Shows a zombie's value as a label that follows the zombie on the UI camera. The label goes back
 * to the pool when the HP hits zero, when that zombie's throw ends, or on game over. The destroy
 * flag, reset on enable, keeps the handlers from returning the label after it is already marked as
 * returned. OnDisable clears the zombie, coroutines and observers, so a pooled instance starts
 * fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// UI 좀비 값
/// </summary>
public class UIZombieValue : MonoBehaviour
{
	public UIDamageEffectPanel uiDamageEffectPanel;

	public UILabel valueLabel;

	/// <summary>
	/// Once the label is enabled, Update returns it to the pool on its first frame unless SetZombie
	/// was called before that.
	/// </summary>
	private Zombie zombie = null;
	
	private bool destroy = false;

	private void Awake()
	{
		// Falls back to the scene singleton when no panel is assigned.
		if (uiDamageEffectPanel == null)
			uiDamageEffectPanel = SceneSingleton<UIDamageEffectPanel>.Instance;
	}
	private void OnEnable()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter nc = SceneSingleton<NotificationCenter>.Instance;
			nc.AddObserver(On_GameManager_Zombie_Throw_End, Message.GameManager_Zombie_Throw_End);
			nc.AddObserver(On_GameManager_GameOver, Message.GameManager_GameOver);
		}
		destroy = false;
	}
	private void OnDisable()
	{
		zombie = null;
		StopAllCoroutines();
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter nc = SceneSingleton<NotificationCenter>.Instance;
			nc.RemoveObserver(On_GameManager_Zombie_Throw_End);
			nc.RemoveObserver(On_GameManager_GameOver);
		}
	}
	private void Update()
	{
		if (zombie != null && zombie.HP > 0)
		{
			if (zombie.heathBar != null)
			{
				transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.heathBar.gameObject);
			}
			else
			{
				transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.gameObject);
				// With no health bar, the label sits 20 units below the zombie's position.
				transform.localPosition += Vector3.down * 20.0f;
			}
		}
		else
		{
			// Marked first, so the throw-end and game-over handlers that fire later do not return
			// it again.
			destroy = true;
			GameObjectPool.Destroy(gameObject);
		}
	}
	public void SetZombie(Zombie zombie)
	{
		this.zombie = zombie;
		// Shows the magnitude only; for example, a value of -8 shows "8".
		valueLabel.text = Mathf.Abs(zombie.Value).ToString();
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
		// Fades in from alpha 0 to 1 over 0.5 s.
		tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(0.0f, 1.0f, 0.5f));
	}
	private void On_GameManager_Zombie_Throw_End(Notification notification)
	{
		// The zombie is matched by reference.
		Zombie zombie = (Zombie)notification.userInfo["zombie"];
		//.. 같은 오브젝트면
		if (zombie == this.zombie)
		{
			StopAllCoroutines();
			if (destroy == false)
				GameObjectPool.Destroy(gameObject);
			destroy = true;
		}
	}
	private void On_GameManager_GameOver(Notification notification)
	{
		// Game over removes every label, whatever zombie it follows.
		if (destroy == false)
			GameObjectPool.Destroy(gameObject);
		destroy = true;
	}
	private IEnumerator SelfDestroyCoroutine()
	{
		while (zombie != null && (zombie.gameObject.activeSelf == true || zombie.HP > 0))
		{
			yield return null;
		}
		if (destroy == false)
			GameObjectPool.Destroy(gameObject);
		destroy = true;
	}
	/// <summary>
	/// 사라지는 코루틴
	/// </summary>
	/// <returns></returns>
	private IEnumerator DestroyCoroutine()
	{
		zombie = null;
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
		tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1.0f, 0.0f, 0.5f));
		yield return new WaitForSeconds(0.5f);
		GameObjectPool.Destroy(gameObject);
	}
}

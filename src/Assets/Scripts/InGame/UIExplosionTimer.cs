/*
 * Shows a countdown ring and number above an exploding zombie. SetZombie binds the zombie, resets
 * the visuals and starts a watcher that fades the widget once the zombie is gone. The countdown
 * itself waits for a truck-crush or exploder-initiate message naming the same zombie. It then
 * drains the ring over the zombie's LifeTime and ticks the label down once per second. The polling
 * loops stop when the zombie reference is cleared, which DestroyCoroutine and OnDisable both do.
 */
using UnityEngine;
using System.Collections;

public class UIExplosionTimer : MonoBehaviour
{

	public UIDamageEffectPanel            uiDamageEffectPanel;
	public UISprite                       frontSprite;
	public UILabel                        valueLabel;
	private Zombie                        zombie;
	void Awake()
	{
		NotificationCenter notification = SceneSingleton<NotificationCenter>.Instance;
		notification.AddObserver(On_TruckCrush, Message.InfectedTruck_Crush);
		notification.AddObserver(On_ExploderInit, Message.ExploderZombie_Initiate);
	}

	/// <summary>
	/// Clearing the zombie here stops Update and the polling loops from driving a pooled, reused
	/// widget.
	/// </summary>
	void OnDisable()
	{
		zombie = null;
		StopAllCoroutines();
	}

	void Update()
	{
		if (zombie != null && zombie.HP > 0)
		{
			if (zombie.heathBar != null)
			{
				var uiPos = uiDamageEffectPanel.GetUICameraPosition(zombie.heathBar.gameObject);
				transform.localPosition = uiPos + Vector3.up * 50;
			}
			else
			{
                transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.gameObject);
                transform.localPosition += Vector3.down * 25;
            }
        }
    }
    	public void SetZombie(Zombie _zombie)
	{
		zombie = _zombie;
		StartCoroutine(nameof(SelfDestroyCoroutine));
		// Init must run after the assignment because it reads zombie.LifeTime for the label.
		Init();
	}
	
	void Init()
	{
		GetComponent<UIWidget>().alpha = 1;
		valueLabel.text = ((int)zombie.LifeTime).ToString();
		frontSprite.fillAmount = 1;
		valueLabel.gameObject.transform.localScale = Vector3.one;
	}
	void StartExplosionTimer()
	{
		if (zombie == null)
			return;
		StopCoroutine(nameof(CheckExplosionTime));
		StartCoroutine(nameof(CheckExplosionTime));
		StopCoroutine(nameof(SetValueLabel));
		StartCoroutine(nameof(SetValueLabel));
	}
	IEnumerator SelfDestroyCoroutine()
	{
		// Ends once the zombie is cleared, or is both inactive and out of HP.
		while (zombie != null && (zombie.gameObject.activeSelf || zombie.HP > 0))
			yield return null;
		StartCoroutine(DestroyCoroutine());
	}

	private IEnumerator DestroyCoroutine()
	{
		zombie = null;
		var transfromBehaviour = TransformBehaviour.GetTransformBehaviour(gameObject);
		transfromBehaviour.PlayAnimation(transfromBehaviour.alphaFunc, new TransformData<float>(1, 0, 0.5f));
		yield return new WaitForSeconds(0.5f);
		GameObjectPool.Destroy(gameObject);
	}
	IEnumerator CheckExplosionTime()
	{
		float maxTime = zombie.LifeTime;
		float leftTime = maxTime;
		frontSprite.fillAmount = 1;
		while (zombie != null && zombie.HP > 0)
		{
			leftTime -= Time.deltaTime;
			// Fraction of LifeTime left, e.g. LifeTime 4 after 1 second gives 0.75.
			frontSprite.fillAmount = leftTime/maxTime;
			yield return null;
		}
		StartCoroutine(nameof(DestroyCoroutine));
	}
	IEnumerator SetValueLabel()
	{
		int val = 0;
		if (zombie != null)
		{
			val = (int)(zombie.LifeTime);
		}
		float timer = 0;
		while (val >= 0)
		{
			timer += Time.deltaTime;
			// Any overshoot past one second is dropped when timer resets, so each tick takes at
			// least a full second.
			if (timer >= 1)
			{
				timer = 0;
				val -= 1;
				valueLabel.text = val.ToString();
			}
			yield return null;
		}
	}
#region notifications
	    	void On_TruckCrush(Notification notification)
	{
		Zombie _zombie = (Zombie)notification.userInfo["Zombie"];
		if (_zombie == zombie)
		{
			StartExplosionTimer();
		}
	}
	    	void On_ExploderInit(Notification notification)
	{
		Zombie _zombie = (Zombie)notification.userInfo["Zombie"];
		if (_zombie == zombie)
		{
			StartExplosionTimer();
		}
	}
#endregion
}

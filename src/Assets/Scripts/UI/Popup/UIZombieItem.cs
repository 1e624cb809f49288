/*
 * Shows an item icon over a zombie and, once the zombie's HP reaches zero, flies the icon to the
 * matching item button and grants one of that item. SetItemType picks the icon and the item later
 * granted. SetZombie binds the zombie and starts the HP watch, while Update keeps the icon over a
 * living zombie. If that zombie reaches its cage first, the watch is stopped and the icon fades
 * out instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// 좀비 아이템
/// </summary>
public class UIZombieItem : MonoBehaviour
{
	public UISprite ItemSprite;
	/// <summary>
	/// Stays null until SetZombie; Update does nothing while it is null.
	/// </summary>
	private Zombie zombie = null;
	private EItemType itemType;

	public UIDamageEffectPanel uiDamageEffectPanel;

	private void Awake()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.AddObserver(On_Zombie_ArrivedCage, Message.Zombie_ArrivedCage);
		}
	}
	private void Update()
	{
		// Tracking stops once HP hits zero, so the fly-off animation starts from the last tracked
		// spot.
		if (zombie != null && zombie.HP > 0)
		{
			if (zombie.heathBar != null)
			{
				// The offset is 35 units above the health bar, or 100 above the body when there is
				// no bar.
				transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.heathBar.gameObject);
				transform.localPosition += Vector3.up * 35.0f;
			}
			else
			{
				transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.gameObject);
				transform.localPosition += Vector3.up * 100.0f;
			}
		}
	}
	public void SetZombie(Zombie zombie)
	{
		this.zombie = zombie;
		// The zombie must not be null, because the coroutine reads its HP at once.
		StartCoroutine("CheckHPCoroutine");
	}
	public void SetItemType(EItemType itemType)
	{
		this.itemType = itemType;
		// Types not handled here leave the sprite unchanged.
		if (itemType == EItemType.Item_Hammer)
		{
			ItemSprite.spriteName = "2048_ui_icon_skill04_01";//mallet
		}
		else if (itemType == EItemType.Item_Exchanger)
		{
			ItemSprite.spriteName = "2048_ui_icon_item01_03";//Exchanger
		}
		else if (itemType == EItemType.Item_Constructor)
		{
			ItemSprite.spriteName = "2048_ui_icon_item02_03";//Constructor
		}
		else if (itemType == EItemType.Item_Cleaner)
		{
			ItemSprite.spriteName = "2048_ui_icon_item03_03";//Cleaner
		}
		else if (itemType == EItemType.Item_Vaccine)
		{
			ItemSprite.spriteName = "2048_ui_icon_item04_03";//Vaccine
		}
	}
	private void On_Zombie_ArrivedCage(Notification notification)
	{
		Zombie zombie = (Zombie)notification.userInfo["zombie"];
		//.. 같은 오브젝트면
		if (zombie == this.zombie)
		{
			// Stopping the HP watch here means no item is granted for a zombie that reached the
			// cage.
			StopAllCoroutines();
			// Coroutines cannot start on an inactive object, so an inactive icon is left as it is.
			if (gameObject.activeSelf)
				StartCoroutine(DestroyCoroutine());
		}
	}
	/// <summary>
	/// 사라지는 코루틴
	/// </summary>
	/// <returns></returns>
	private IEnumerator DestroyCoroutine()
	{
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
		// Alpha goes from 1 to 0 over 0.5 s, matching the wait before the object goes back to the
		// pool.
		tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1.0f, 0.0f, 0.5f));
		yield return new WaitForSeconds(0.5f);
		GameObjectPool.Destroy(gameObject);
	}
	/// <summary>
	/// 체크HP 코루틴
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckHPCoroutine()
	{
		while (zombie.HP > 0)
		{
			yield return null;
		}
		// A zombie whose status is Unknown gives no item.
		if (zombie.status == Zombie.EZombieStatus.Unknown)
		{
			GameObjectPool.Destroy(gameObject);
			yield break;
		}
		GameObject go = null;
		// Only the first button is used as the target; with no button, no item is granted.
		List<ItemButton> buttons = SceneSingleton<ItemManager>.Instance.GetItemButton(itemType);
		if (buttons.Count > 0)
		{
			go = buttons[0].gameObject;
		}
		if (go == null)
		{
			GameObjectPool.Destroy(gameObject);
			yield break;
		}
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
		// Timeline: the icon rises 50 units over 0.5 s and holds until 1 s. It then flies to the
		// button over 1 s with a bounce arc of up to 100 and a scale of 1 to 1.5. The item is
		// granted at about 2 s.
		tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(tb.transform.localPosition, tb.transform.localPosition + Vector3.up * 50.0f, 0.5f, TransformMethod.EaseOut));
		yield return new WaitForSeconds(1.0f);
		tb.PlayAnimation(tb.moveWorldFunc, new TransformData<Vector3>(tb.transform.position, go.transform.position, 1.0f, TransformMethod.EaseIn));
		tb.PlayAnimation(tb.moveLocalRelativeFunc, new TransformData<Vector3>(Vector3.zero, Vector3.up * 100.0f, 1.0f, TransformMethod.Bounce));
		tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(1.0f, 1.5f, 1.0f, TransformMethod.Bounce));
		yield return new WaitForSeconds(1.0f);
		SceneSingleton<ItemManager>.Instance.AddItem(itemType, 1, true);

		// Hammer pickups are also reported for event tracking.
		if (itemType == EItemType.Item_Hammer)
		{
			//EventTracking
			SceneSingleton<EventTrackingManager>.Instance.EventHammer();
		}

		GameObjectPool.Destroy(gameObject);
	}
}

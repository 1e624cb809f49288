/*
 * Shows floating UI feedback over game objects by projecting their world positions into this
 * panel's local coordinates: damage numbers, upgrade, perfect, combo and extra-time popups, block
 * values and per-zombie widgets. Awake subscribes to bullet-damage and zombie-initialized
 * notifications and caches the panel size. The two handlers then choose which effect or widget to
 * spawn from the notification data and the zombie's option and item strings. Each popup is taken
 * from GameObjectPool, parented here and animated through a TransformBehaviour, directly or from a
 * coroutine. Block-value labels are also kept in a list so they can be hidden together later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIDamageEffectPanel : SceneSingleton<UIDamageEffectPanel>
{
	/// <summary>
	/// Scale curves for critical and normal damage numbers, plus the scale and position curves for
	/// the combo popup, all sampled over each effect's duration.
	/// </summary>
	public AnimationCurve criticalScaleCurve;
	public AnimationCurve normalScaleCurve;
	public AnimationCurve comboScaleCurve;
	public AnimationCurve comboPositionCurve;
	public Camera camera;
	public UIRoot uiRoot;
    public UILabel normalDamageLabelPrefab;
    public UILabel criticalDamageLabelPrefab;
    public UILabel damageUpgradeEffectLabelPrefab;
    public UILabel criticalUpgradeEffectLabelPrefab;
	public UILabel perfectEffectLabelPrefab;
	public UILabel comboEffectLabelPrefab;
	public UIZombieHealth uiZombieHealthPrefab;
	public UIZombieItem uiZombieItemPrefab;
	public UIZombieValue uiZombieValuePrefab;
	public UIExplosionTimer uiExplosionTimerPrefab;
	public UILabel blockValueEffectLabelPrefab;
	public ExtraTimeEffect extraTimeEffectPrefab;
	
	/// <summary>
	/// Panel size in UI units, set in Awake and used by GetUICameraPosition to turn viewport
	/// coordinates into centred local positions.
	/// </summary>
	private float height;
	private float width;
	/// <summary>
	/// Labels spawned by ShowBlockValue and still waiting to be destroyed by HideBlockValue.
	/// </summary>
	private List<UILabel> createBlockValueLabelList = new List<UILabel>();

	private void Awake()
	{
		// Observers are registered only when a NotificationCenter exists in the scene; without
		// one, no damage numbers or zombie widgets are spawned automatically.
		if (SceneSingleton<NotificationCenter>.Instance != null) {
            SceneSingleton<NotificationCenter>.Instance.AddObserver(On_Bullet_MakeDamage, Message.Bullet_MakeDamage);
			SceneSingleton<NotificationCenter>.Instance.AddObserver(On_Zombie_Initialized, Message.Zombie_Initialized);
        }
		
		// Width is derived from the UIRoot height and the camera aspect. For example, height 640
		// and aspect 1.5 give width 960. It is computed once here and reused by every later
		// position conversion.
		var ratio = camera.aspect;
		height = uiRoot.activeHeight;
		width = height * ratio;
	}
	
	/// <summary>
	/// Converts a world object's position to a local position on this panel whose origin is the
	/// screen centre. With width 960 and height 640, viewport point (0.75, 0.25) becomes (720 -
	/// 480, 160 - 320) = (240, -160). Viewport values outside 0..1 map to positions outside the
	/// panel.
	/// </summary>
	public Vector3 GetUICameraPosition(GameObject go)
	{
		var pos = camera.WorldToViewportPoint(go.transform.position);

		var newPos = pos;
		newPos.x *= width;
		newPos.y *= height;
		newPos.x -= width / 2f;
		newPos.y -= height / 2f;
		// Depth is dropped so every popup sits flat on the panel plane.
		newPos.z = 0;
		
		return newPos;
	}

    /// <summary>
    /// Rises 30 units and fades from 1 to 0 over one second with ease-in. CriticalUpgradeEffect
    /// below does the same with a different prefab.
    /// </summary>
    public void DamageUpgradeEffect(GameObject target)
    {
        UILabel label = GameObjectPool.Instantiate<UILabel>(damageUpgradeEffectLabelPrefab.gameObject);
        // Parenting comes before localPosition, so the converted coordinates are read in this
        // panel's space.
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(target.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;

        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
        var p0 = tb.transform.localPosition;
        var p1 = p0 + Vector3.up * 30f;
        var duration = 1f;
        tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration, TransformMethod.EaseIn));
        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1, 0, duration, TransformMethod.EaseIn));
    }

    public void CriticalUpgradeEffect(GameObject target)
    {
        UILabel label = GameObjectPool.Instantiate<UILabel>(criticalUpgradeEffectLabelPrefab.gameObject);
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(target.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;

        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
        var p0 = tb.transform.localPosition;
        var p1 = p0 + Vector3.up * 30f;
        var duration = 1f;
        tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration, TransformMethod.EaseIn));
        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1, 0, duration, TransformMethod.EaseIn));
    }

    void CriticalDamageEffect(float damage, GameObject target)
    {
        UILabel label = GameObjectPool.Instantiate<UILabel>(criticalDamageLabelPrefab.gameObject);
        label.text = damage.ToString();
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(target.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;

        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
        var p0 = tb.transform.localPosition;
        var p1 = p0 + Vector3.down * 30f;
        // About half the time the popup drifts 20 to 30 units left, otherwise 20 to 30 units
        // right, while it also falls 30 units.
        p1.x += (Random.Range(-1f, 1f) > 0f) ? Random.Range(-20f, -30f) : Random.Range(20f, 30f);
        var duration = 1f;
        tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration, TransformMethod.EaseIn));
        // A bouncing relative offset of up to 100 units is layered on top of the straight move,
        // giving an arc.
        tb.PlayAnimation(tb.moveLocalRelativeFunc, new TransformData<Vector3>(Vector3.zero, Vector3.up * 100f, duration, TransformMethod.Bounce));
        // Alpha starts at 2 rather than 1, so the value stays at or above 1 for the first half of
        // the second before it fades.
        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(2, 0, duration));
        tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(0, 1, duration, criticalScaleCurve));
    }

	void NormalDamageEffect(float damage, GameObject target)
    {
        UILabel label = GameObjectPool.Instantiate<UILabel>(normalDamageLabelPrefab.gameObject);
        label.text = damage.ToString();
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(target.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;

        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
		var p0 = tb.transform.localPosition;
		var p1 = p0 + Vector3.up * 65f;
        var duration = 0.75f;
        tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration));
        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1, 0, duration));
        tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(0, 1, duration, normalScaleCurve));
    }

	/// <summary>
	/// Does nothing when no prefab is assigned. The animation itself runs in
	/// PerfectEffectCoroutine.
	/// </summary>
	public void PerfectEffect(GameObject target)
	{
		if (perfectEffectLabelPrefab == null)
			return;
		
		UILabel label = GameObjectPool.Instantiate<UILabel>(perfectEffectLabelPrefab.gameObject);
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(target.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;
		
		// The coroutine is started by name, so the string must match the method name exactly.
		StartCoroutine("PerfectEffectCoroutine", label);
	}

	public void ComboEffect(int count, GameObject target)
	{
		if (comboEffectLabelPrefab == null)
			return;
		
		UILabel label = GameObjectPool.Instantiate<UILabel>(comboEffectLabelPrefab.gameObject);
		label.text = count.ToString();
		// Bigger combos get bigger text: a count of 3 gives font size 40 + 15 = 55.
		label.fontSize = 40 + count * 5;
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(target.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;
		
		StartCoroutine("ComboEffectCoroutine", label);
	}

	/// <summary>
	/// Shows one block's value rising 30 units and fading over 0.75 s.
	/// </summary>
	public void BlockValueEffect(Block block)
	{
		UILabel label = GameObjectPool.Instantiate<UILabel>(blockValueEffectLabelPrefab.gameObject);
		label.text = block.Value.ToString();
        label.transform.parent = transform;
        label.transform.localPosition = GetUICameraPosition(block.gameObject);
        label.transform.localScale = Vector3.one;
        label.transform.localRotation = Quaternion.identity;
		
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
		// Runs on unscaled time, so the label still animates while the game's time scale is slowed
		// or zero.
		tb.ignoreTimeScale = true;
		var p0 = tb.transform.localPosition;
		var p1 = p0 + Vector3.up * 30f;
        var duration = 0.75f;
        tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration));
        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1, 0, duration, TransformMethod.EaseIn));
	}
	
	/// <summary>
	/// Adds a value widget for a zombie unless no prefab is assigned or the option string contains
	/// "dont_throw". Its local position is not set here.
	/// </summary>
	public void SetZombieValue(Zombie zombie)
	{
		if (uiZombieValuePrefab == null)
			return;
		
		if (!string.IsNullOrEmpty(zombie.ZombieData.Option) && zombie.ZombieData.Option.Contains("dont_throw"))
			return;
		
		UIZombieValue uiZombieValue = GameObjectPool.Instantiate<UIZombieValue>(uiZombieValuePrefab.gameObject);
		uiZombieValue.SetZombie(zombie);
        uiZombieValue.transform.parent = transform;
        uiZombieValue.transform.localScale = Vector3.one;
        uiZombieValue.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Exact, case-sensitive match: "hammer" or an unlisted name yields Item_Unknown.
	/// </summary>
	EItemType GetItemTypeFromString(string item)
	{
		if (item == "Hammer")
			return EItemType.Item_Hammer;
		else if (item == "Undo")
			return EItemType.Item_Undo;
		else if (item == "Constructor")
			return EItemType.Item_Constructor;
		else if (item == "Cleaner")
			return EItemType.Item_Cleaner;
		else if (item == "Vaccine")
			return EItemType.Item_Vaccine;
		else
			return EItemType.Item_Unknown;
	}
	
	/// <summary>
	/// Puts a label with the current value over each tile that holds a block, reading blocks from
	/// TileManager.
	/// </summary>
	public void ShowBlockValue(bool autoDestroy = true)
	{
		if (blockValueEffectLabelPrefab == null)
			return;
		
		List<Tile> allTiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
		foreach (Tile tile in allTiles)
		{
			if (tile.CurrentBlock != null)
			{
        		UILabel label = GameObjectPool.Instantiate<UILabel>(blockValueEffectLabelPrefab.gameObject);
				label.text = tile.CurrentBlock.Value.ToString();
        		label.alpha = 1f;
		        label.transform.parent = transform;
		        label.transform.localPosition = GetUICameraPosition(tile.CurrentBlock.gameObject);
		        label.transform.localScale = Vector3.one;
		        label.transform.localRotation = Quaternion.identity;
				
				// Each label is tracked so HideBlockValue can remove it. Calling this twice
				// without hiding in between tracks both sets.
				createBlockValueLabelList.Add(label);

				// When the prefab carries AutoDestoryEffect, autoDestroy decides whether it stays
				// enabled. Passing false keeps the labels up until HideBlockValue.
				AutoDestoryEffect autoDestoryEffect = label.gameObject.GetComponent<AutoDestoryEffect>();
				if (autoDestoryEffect != null)
				{
					autoDestoryEffect.enabled = autoDestroy;
				}
			}
		}
	}
	
	public void HideBlockValue()
	{
        foreach (UILabel label in createBlockValueLabelList)
        {
			// Alpha is reset before the object goes back to the pool, so a reused label starts
			// opaque.
			label.alpha = 1f;
			GameObjectPool.Destroy(label.gameObject);
		}
		
		// Clearing the list prevents a later call from destroying the same objects again.
		createBlockValueLabelList.Clear();
	}

	/// <summary>
	/// Spawns an ExtraTimeEffect showing the given time at the target, then animates it in
	/// ExtraTimeEffectCoroutine.
	/// </summary>
	public void ExtraTimeEffect(int time, GameObject target)
	{
		if (comboEffectLabelPrefab == null)
			return;
		
		ExtraTimeEffect extraTimeEffect = GameObjectPool.Instantiate<ExtraTimeEffect>(extraTimeEffectPrefab.gameObject);
		extraTimeEffect.SetTime(time);
        extraTimeEffect.transform.parent = transform;
        extraTimeEffect.transform.localPosition = GetUICameraPosition(target.gameObject);
        extraTimeEffect.transform.localScale = Vector3.one;
        extraTimeEffect.transform.localRotation = Quaternion.identity;
		
		StartCoroutine("ExtraTimeEffectCoroutine", extraTimeEffect);
	}

	/// <summary>
	/// Coroutines started by name receive their argument as object, hence the cast.
	/// </summary>
	IEnumerator PerfectEffectCoroutine(object obj)
	{
		UILabel label = (UILabel)obj;
		
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
		var p0 = tb.transform.localPosition;
		var p1 = p0 + Vector3.up * 100f;
		float duration = 0.75f;
        // The rise lasts 2.25 s (three times 0.75). The fade-in and scale-up take only the first
        // 0.75 s.
        tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration * 3f));
        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(0, 1, duration));
		tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(0, 1, duration));
		
		yield return new WaitForSeconds(duration);
		
		// Two 0.75 s waits hold the label fully visible until 1.5 s. The fade-out then runs over
		// the last 0.75 s, ending together with the rise.
		yield return new WaitForSeconds(duration);

        tb.PlayAnimation(tb.alphaFunc, new TransformData<float>(1, 0, duration));
	}

	IEnumerator ComboEffectCoroutine(object obj)
	{
		UILabel label = (UILabel)obj;
		
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(label.gameObject);
		// Starts 40 units above the target and climbs 100 more along comboPositionCurve. No fade
		// is played here.
		var p0 = tb.transform.localPosition + Vector3.up * 40f;
		var p1 = p0 + Vector3.up * 100f;
		float duration = 0.75f;
		tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration, comboPositionCurve));
		tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(0, 1, duration, comboScaleCurve));
		
		yield return new WaitForSeconds(duration);
	}

	IEnumerator ExtraTimeEffectCoroutine(object obj)
	{
		ExtraTimeEffect extraTimeEffect = (ExtraTimeEffect)obj;
		
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(extraTimeEffect.gameObject);
		// Same start offset and climb as the combo popup, but with ease-out timing instead of
		// curves.
		var p0 = tb.transform.localPosition + Vector3.up * 40f;
		var p1 = p0 + Vector3.up * 100f;
		float duration = 0.75f;
		tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(p0, p1, duration, TransformMethod.EaseOut));
		tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(0, 1, duration, TransformMethod.EaseOut));
		
		yield return new WaitForSeconds(duration);
	}

    /// <summary>
    /// Reads the damage event's userInfo by key. A missing key or a value of a different type fails
    /// at the cast.
    /// </summary>
    void On_Bullet_MakeDamage(Notification notification)
    {
        Bullet bullet = (Bullet)notification.userInfo["bullet"];
        BulletShotData shotData = (BulletShotData)notification.userInfo["shotData"];
        float damage = (float)notification.userInfo["damage"];
        bool isCritical = (bool)notification.userInfo["isCritical"];
		Zombie target = (Zombie)notification.userInfo["target"];
		// Substring test: any option containing "gold" suppresses the damage number.
		if (!string.IsNullOrEmpty(target.ZombieData.Option) && target.ZombieData.Option.Contains("gold"))
			return;
		
		// Damage is rounded to the nearest whole number so the label shows no decimals, for
		// example 12.6 is shown as 13.
		damage = Mathf.RoundToInt(damage);
        if (isCritical)
        {
            CriticalDamageEffect(damage, target.gameObject);
        }
        else
        {
            NormalDamageEffect(damage, target.gameObject);
        }
    }

	/// <summary>
	/// Builds the UI attached to a newly initialized zombie: always a health widget, an explosion
	/// timer when requested, and an item marker for a recognised reward item. Zombies whose option
	/// contains "gold" or "ending" get none of these.
	/// </summary>
	void On_Zombie_Initialized(Notification notification)
	{
		Zombie zombie = (Zombie)notification.userInfo["zombie"];
		
		if (!string.IsNullOrEmpty(zombie.ZombieData.Option) && zombie.ZombieData.Option.Contains("gold"))
			return;
		if (!string.IsNullOrEmpty(zombie.ZombieData.Option) && zombie.ZombieData.Option.Contains("ending"))
			return;
		
		// Instantiate Health UI
		UIZombieHealth uiHealth = GameObjectPool.Instantiate<UIZombieHealth>(uiZombieHealthPrefab.gameObject);
		uiHealth.SetZombie(zombie);
		uiHealth.uiDamageEffectPanel = this;
        uiHealth.transform.parent = transform;
        uiHealth.transform.localScale = Vector3.one;
        uiHealth.transform.localRotation = Quaternion.identity;
        // Starts far outside the visible area, since the panel spans only half its width and
        // height from the origin.
        uiHealth.transform.localPosition = new Vector3(-10000, -10000, -10000f);
		
		if (!string.IsNullOrEmpty(zombie.ZombieData.Option) && zombie.ZombieData.Option.Contains("ui_timer"))
		{
			// Instantiate Explosion Timer UI
			UIExplosionTimer uiExplosionTimer = GameObjectPool.Instantiate<UIExplosionTimer>(uiExplosionTimerPrefab.gameObject);
			uiExplosionTimer.SetZombie(zombie);
			// Widgets get a reference back to this panel, giving them access to members such as
			// GetUICameraPosition.
			uiExplosionTimer.uiDamageEffectPanel = this;
			uiExplosionTimer.transform.parent = transform;
			uiExplosionTimer.transform.localScale = Vector3.one;
			uiExplosionTimer.transform.localRotation = Quaternion.identity;
			uiExplosionTimer.transform.localPosition = new Vector3(-10000, -10000, -10000f);
		}
		
		if (!string.IsNullOrEmpty(zombie.ZombieData.Item))
		{
			// Instantiate Reward Item UI
			EItemType itemType = GetItemTypeFromString(zombie.ZombieData.Item);
			// Item names that GetItemTypeFromString does not recognise produce no item widget.
			if (itemType != EItemType.Item_Unknown && itemType != EItemType.Item_All)
			{
				UIZombieItem uiItem = GameObjectPool.Instantiate<UIZombieItem>(uiZombieItemPrefab.gameObject);
				uiItem.SetItemType(itemType);
				uiItem.SetZombie(zombie);
				uiItem.uiDamageEffectPanel = this;
		        uiItem.transform.parent = transform;
		        uiItem.transform.localScale = Vector3.one;
		        uiItem.transform.localRotation = Quaternion.identity;
			}
		}
	}
}

/*
 * Zombie variant that charges while it walks along the road. Moving starts a charge coroutine in
 * parallel: it waits 60% of LifeTime, then doubles the zombie's scale over the remaining time,
 * then plays Death. When CheckTowerInRadius is called, it turns occupied nearby tiles into blocks
 * with negated values, plays the explosion effects and pools the zombie. If the zombie is killed
 * first, OnKill stops the charge and runs a shrinking death routine, and Die later returns the
 * object to the pool. The radius effect created during the charge is released by OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExploderZombie : Zombie
{
    private GameObject radiusEffect = null;
    private bool isDeath = false;
    public bool IS_DEATH
    {
        get { return isDeath; }
    }

    public override void Update()
    {
        base.Update();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Resets the scale because a pooled instance may come back still enlarged by an earlier
        // charge or death shrink.
        transform.localScale = Vector3.one;
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        if (radiusEffect != null)
        {
            GameObjectPool.Destroy(radiusEffect);
        }
    }

    protected override IEnumerator ZombieRoadMoveCoroutine()
    {
        // Started by string name so that OnKill can stop it with
        // StopCoroutine(nameof(ExploderChargeStart)). The string overload only stops coroutines
        // that were started with a string.
        StartCoroutine(nameof(ExploderChargeStart));

        GameSceneSound.Instance.PlaySound(EGameSceneSound.ExploderWalk, true);

        yield return base.ZombieRoadMoveCoroutine();

        GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderWalk);
    }

    /// <summary>
    /// Empty override, so the base class's end-of-move handling is not run for this zombie.
    /// </summary>
    protected override void OnMoveCoroutineFinish()
    {
    }

    IEnumerator ExploderChargeStart()
    {
        // Cage 감염시켜!
        Dictionary<string, Zombie> value = new Dictionary<string, Zombie>();
        value.Add("Zombie", this.GetComponent<Zombie>());

        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, value);

        float ageingDurationTime = 0;
        // With a LifeTime of 10, the zombie waits 6 seconds and then grows for 4 seconds.
        float chargeDelay = zombieData.LifeTime * 0.6f;
        float chargeDuration = zombieData.LifeTime - chargeDelay;

        while(ageingDurationTime < chargeDelay)
        {
            yield return null;

            ageingDurationTime += Time.deltaTime;
        }

        Vector3 startScale = transform.localScale;
        Vector3 maxScale = startScale * 2;

        ageingDurationTime = 0;

        GameSceneSound.Instance.PlaySound(EGameSceneSound.ExploderCharging, true);
        radiusEffect = SceneSingleton<EffectManager>.Instance.ExplosionRadiusEffect(this.gameObject, zombieData.Value);

        while (ageingDurationTime < chargeDuration)
        {
            yield return null;

            ageingDurationTime += Time.deltaTime;
            // Vector3.Lerp clamps t to the range 0 to 1, so even an overshooting last frame ends
            // at exactly twice the start scale.
            transform.localScale = Vector3.Lerp(startScale, maxScale, ageingDurationTime / chargeDuration);
        }

        GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderCharging);

        animator.Play("Death");
        this.status = EZombieStatus.Killed;
        StopCoroutine(nameof(ZombieRoadMoveCoroutine));
        GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderWalk);
    }

    public void CheckTowerInRadius()
    {
        List<Tile> allTileList = SceneSingleton<TileManager>.Instance.GetAllTiles();
        List<Tile> targetTileList = new List<Tile>();
        float radius = zombieData.Value;

        foreach (Tile tile in allTileList)
        {
            float distance = Vector3.Distance(tile.transform.position, this.transform.position);

            // The comparison uses half of Value, so Value acts as a diameter. With Value 4, only
            // tiles within 2 units of the zombie's position qualify.
            if (radius / 2 >= distance)
            {
                if (!tile.IsEmpty())
                {
                    targetTileList.Add(tile);
                }
            }
        }

        TowerChangeToZombieTower(targetTileList);
    }


    void TowerChangeToZombieTower(List<Tile> targetTileList)
    {
        foreach (Tile tile in targetTileList)
        {
            // Blocks that are already negative are left alone. A value of 0 is not skipped, so it
            // is replaced by a new block whose value is also 0.
            if (tile.CurrentBlock.Value < 0)
            {
                continue;
            }

            int negateValue = -tile.CurrentBlock.Value;

            Block block = SceneSingleton<BlockManager>.Instance.CreateBlock(negateValue);

            if (tile.CurrentBlock != null)
            {
                GameObjectPool.Destroy(tile.CurrentBlock.gameObject);
            }

            block.transform.localPosition = tile.gameObject.transform.localPosition;

            tile.SetBlock(block);
        }

        SceneSingleton<EffectManager>.Instance.ExploderExplosionEffect(transform.position + Vector3.up * 0.5f);
        SceneSingleton<EffectManager>.Instance.ExploderGroundBloodEffect(transform.position + Vector3.up * 0.03f, zombieData.Value, false);

        GameSceneSound.Instance.PlaySound(EGameSceneSound.ExploderExplosion);

        GameObjectPool.Destroy(this.gameObject);
        SceneSingleton<CameraEffectController>.Instance.Shake(70);

        SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();
    }


    public override void OnKill()
    {
       
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieDead);
       
        StopCoroutine(nameof(ExploderChargeStart));
        GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderCharging);
        GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderWalk);

        // Starts the shrink routine by name. That routine first reports the kill to ZombieManager
        // and then eases the scale to 0.8 over 0.7 seconds.
        StartCoroutine(nameof(ExploderDeathRoutine));

        animator.Play("Death");
        isDeath = true;

        Singleton<MissionManager>.Instance.Check("kill_zombie", "Exploder_Zombie", string.Empty);
    }

    public void Die()
    {
        // Clears the flag set in OnKill before pooling, so a reused instance starts alive. The
        // true argument selects a different blood effect from the explosion path, which passes
        // false.
        isDeath = false;
        SceneSingleton<EffectManager>.Instance.ExploderGroundBloodEffect(transform.position + Vector3.up * 0.03f, zombieData.Value, true);
        GameObjectPool.Destroy(this.gameObject);
    }

    IEnumerator ExploderDeathRoutine()
    {
        SceneSingleton<ZombieManager>.Instance.KillZombie(this);

        float duration = 0.7f;
        float elapsedTime = 0f;

        Vector3 initialScale = transform.localScale;
        Vector3 finalScale = Vector3.one * 0.8f;

        var curve = TransformData.easeOutCurve;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            // Unlike the charge growth, t is passed through the curve before Lerp. Lerp still
            // clamps, so the last frame ends at a scale of 0.8.
            transform.localScale = Vector3.Lerp(initialScale, finalScale, curve.Evaluate(elapsedTime / duration));

            yield return null;
        }
    }
}

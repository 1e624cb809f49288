/*
 * Spawns visual effects through one scene-wide manager. Most public methods check that an
 * Inspector-assigned prefab is set and return quietly if it is not; otherwise they take an
 * instance from GameObjectPool, parent it under effectParent (or under a caller's transform) and
 * place it at a world position. Some methods chain: a rifle shot also spawns a short fire light,
 * and missile or cannon blasts spawn a longer one. Destroy-building effects are loaded from
 * Resources in Start into a dictionary keyed by the number in each prefab name, so lookups depend
 * on Start having run. Coin bursts and slow trails run as coroutines on this component, and a
 * shared set stops a zombie from getting two slow trails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : SceneSingleton<EffectManager>
{
    /// <summary>
    /// Container for spawned effects; every spawn method except InfectedTruckSmokeEffect parents
    /// its instance here, so this must be assigned before any of them runs.
    /// </summary>
    public GameObject effectParent;
    public GameObject coinEffectPrefab;
    public GameObject damageUpgradeEffectPrefab;
    public GameObject attackSpeedEffectPrefab;
    public GameObject gunShotEffectPrefab;
    public GameObject gunSmokeEffectPrefab;
    public GameObject shotgunExplosionEffectPrefab;
    public GameObject missileExplosionEffectPrefab;
    public GameObject cannonExplosionEffectPrefab;
    public GameObject towerSleepEffectPrefab;
    public GameObject laserSmokeParticleEffectPrefab;

    public GameObject bulletDamageEffectPrefab;
    public GameObject criticalDamageEffectPrefab;
    public GameObject headShopEffectPrefab;
    public GameObject zombieSlowEffectPrefab;
    public GameObject footDustEffectPrefab;
    /// <summary>
    /// Maps the integer parsed from each destroy-effect prefab name to that prefab. It stays null
    /// until Start calls the loader.
    /// </summary>
    private Dictionary<int, GameObject> destroyBuildingObjectEffectPrefabDict;
    public GameObject fireLightShortEffectPrefab;
    public GameObject fireLightEffectPrefab;

    public GameObject zombieBloodEffectPrefab;
    public GameObject zombieBigBloodEffectPrefab;
    public GameObject groundBloodEffectPrefab;
    public GameObject groundBloodBigEffectPrefab;

    public GameObject zombieBlockDustEffectPrefab;
    public GameObject blockDestroyEffectPrefab;
    public GameObject wallDamageEffectPrefab;

    // 감염차량 폭발
    public GameObject infectedTruckExplosionEffectPrefab;
    public GameObject infectedTruckExplosionEffect2Prefab;
    public GameObject infectedTruckSmokeEffectPrefab;
    public GameObject infectedDumpTruckSmokeEffectPrefab;
    public GameObject exploderExplosionEffectPrefab;
    public GameObject exploderGroundBloodEffectPrefab;     // 폭발형 좀비 피웅덩이
    public GameObject explosionRadiusEffectPrefab;         // 폭발 표지판

    // 슬로우 상태 현재 좀비
    private HashSet<Zombie> slowZombieHashSet = new HashSet<Zombie>();


    /// <summary>
    /// Subscribes to bullet damage notifications; the matching unsubscribe is in OnDestroy, so the
    /// notification center never calls into a destroyed manager.
    /// </summary>
    private void Awake()
    {
        // 옵져버
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            NotificationCenter nCenter = SceneSingleton<NotificationCenter>.Instance;
            nCenter.AddObserver(On_Bullet_MakeDamage, Message.Bullet_MakeDamage);
        }
    }

    /// <summary>
    /// If the notification center has already been torn down, there is nothing to unsubscribe from,
    /// and the null check skips the call.
    /// </summary>
    private void OnDestroy()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            NotificationCenter nCenter = SceneSingleton<NotificationCenter>.Instance;
            nCenter.RemoveObserver(On_Bullet_MakeDamage);
        }
    }

    void Start()
    {
        LoadDestoryBuildingObjectEffectPrefabs();
    }

    void Update()
    {

    }

    /// <summary>
    /// Rebuilds the lookup from scratch, so calling it again does not leave stale entries. The key
    /// comes from the second underscore-separated part of each prefab name. For example, a prefab
    /// named "Tower_3" splits into ["Tower","3"] and is stored under 3. A name with no underscore
    /// is skipped.
    /// </summary>
    private void LoadDestoryBuildingObjectEffectPrefabs()
    {
        if (destroyBuildingObjectEffectPrefabDict == null)
        {
            destroyBuildingObjectEffectPrefabDict = new Dictionary<int, GameObject>();
        }
        destroyBuildingObjectEffectPrefabDict.Clear();
        GameObject[] objectArray = Resources.LoadAll<GameObject>("Prefabs/Effect/DestoryTowerEffect");
        for (int i = 0; i < objectArray.Length; i++)
        {
            string[] nameArray = objectArray[i].name.Split('_');
            if (nameArray.Length < 2)
            {
                continue;
            }
            // int.Parse throws on a non-numeric second segment, and Add throws if two prefabs
            // share a number. Every prefab in the folder must also carry a
            // DestoryBuildingObjectEffect, because its value is written before the prefab is
            // stored.
            int value = int.Parse(nameArray[1]);
            DestoryBuildingObjectEffect destoryBuildingObjectEffect = objectArray[i].GetComponent<DestoryBuildingObjectEffect>();
            destoryBuildingObjectEffect.value = value;
            destroyBuildingObjectEffectPrefabDict.Add(value, objectArray[i]);
        }
    }

    /// <summary>
    /// Returns null for an unknown tower value. The dictionary is created in Start, so calling this
    /// before Start has run reaches a null dictionary.
    /// </summary>
    public GameObject GetDestoryBuildingObjectEffectPrefab(int towerValue)
    {
        if (destroyBuildingObjectEffectPrefabDict.ContainsKey(towerValue))
        {
            return destroyBuildingObjectEffectPrefabDict[towerValue];
        }
        return null;
    }

    // 코인 획득 이펙트
    public void CoinEffect(Vector3 position)
    {
        if (coinEffectPrefab == null)
        {
            return;
        }

        // The parent is set before the world position, so the position assigned next is the final
        // world location regardless of where effectParent sits. localScale of one is relative to
        // that parent.
        GameObject effectObject = GameObjectPool.Instantiate(coinEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;

        // CoinEffect is optional on the prefab; without it, the object is only placed.
        CoinEffect effect = effectObject.GetComponent<CoinEffect>();
        if (effect != null)
        {
            effect.PlayEffect();
        }
    }

    /// <summary>
    /// StartCoroutine by name passes a single object, so position and count are packed into a
    /// dictionary and unpacked by key in the coroutine. Both key strings must match there.
    /// </summary>
    public void CoinEffect(Vector3 position, int count)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("position", position);
        param.Add("count", count);

        StartCoroutine("CoinEffectCoroutine", param);
    }

    IEnumerator CoinEffectCoroutine(object obj)
    {
        Dictionary<string, object> param = obj as Dictionary<string, object>;

        Vector3 position = (Vector3)param["position"];
        int count = (int)param["count"];

        // Spawns one coin every 0.1 s. For example, a count of 5 places coins at 0, 0.1, 0.2, 0.3
        // and 0.4 s, all at the same position. A count of zero or less spawns nothing.
        for (int i = 0; i < count; i++)
        {
            CoinEffect(position);

            yield return new WaitForSeconds(0.1f);
        }
    }

    // 데미지 업그레이드 이펙트
    public void DamageUpgradeEffect(Vector3 position)
    {
        if (damageUpgradeEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(damageUpgradeEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
        // Turns the effect's local Z axis to face straight up.
        effectObject.transform.forward = Vector3.up;
    }

    // 공격
    public void RiffleShotEffect(Vector3 position, Vector3 forward)
    {
        if (gunShotEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(gunShotEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
        // The effect's Z axis is aligned with the shot direction passed in by the caller.
        effectObject.transform.forward = forward;

        FireLightShortEffect(position);
    }

    // 총 연기
    public void GunSmokeEffect(Vector3 position)
    {
        if (gunSmokeEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(gunSmokeEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    // 샷건
    public void ShotgunExplosionEffect(Vector3 position)
    {
        if (shotgunExplosionEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(shotgunExplosionEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }


    public void BulletDamageEffect(Vector3 position)
    {
        if (bulletDamageEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(bulletDamageEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    public void CriticalDamageEffect(Vector3 position)
    {
        if (criticalDamageEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(criticalDamageEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;

        // A critical hit also requests the big blood effect at the same point.
        ZombieBigBloodEffect(position);
    }

    public void HeadShotEffect(Vector3 position)
    {
        if (headShopEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(headShopEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    public void ZombieBloodEffect(Vector3 position)
    {
        if (zombieBloodEffectPrefab == null)
        {
            return;
        }
    }

    public void ZombieBigBloodEffect(Vector3 position)
    {
        if (zombieBigBloodEffectPrefab == null)
        {
            return;
        }
    }

    public void GroundBloodEffect(Vector3 position)
    {
        if (groundBloodEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(groundBloodEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        // Size and placement are randomized so repeated blood decals do not stack identically.
        // Scale is 1.0 to 1.5, and X and Z are each offset by up to ±0.1, while Y stays at the
        // given height.
        effectObject.transform.localScale = Vector3.one * Random.Range(1.0f, 1.5f);
        effectObject.transform.localRotation = Quaternion.Euler(0, Random.Range(90.0f, 90.0f), 0);
        effectObject.transform.position = position;
        effectObject.transform.position += new Vector3(Random.Range(-0.1f, 0.1f), 0.0f, Random.Range(-0.1f, 0.1f));

    }

    public void GroundBloodBigEffect(Vector3 position)
    {
        if (groundBloodBigEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(groundBloodBigEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        // Same randomization as GroundBloodEffect: scale 1.0 to 1.5 and up to ±0.1 jitter on X and
        // Z.
        effectObject.transform.localScale = Vector3.one * Random.Range(1.0f, 1.5f);
        effectObject.transform.localRotation = Quaternion.Euler(0, Random.Range(90.0f, 90.0f), 0);
        effectObject.transform.position = position;
        effectObject.transform.position += new Vector3(Random.Range(-0.1f, 0.1f), 0.0f, Random.Range(-0.1f, 0.1f));
    }

    public void FireLightShortEffect(Vector3 position)
    {
        if (fireLightShortEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(fireLightShortEffectPrefab.gameObject);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    public void FireLightEffect(Vector3 position)
    {
        if (fireLightEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(fireLightEffectPrefab.gameObject);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    // 로켓 포 
    public void MissileExplosionEffect(Vector3 position)
    {
        if (missileExplosionEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(missileExplosionEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;

        // Explosions also spawn the longer fire light, unlike rifle shots, which use the short
        // one.
        FireLightEffect(position);
    }

    // 대포
    public void CannonExplosionEffect(Vector3 position)
    {
        if (cannonExplosionEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(cannonExplosionEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;

        FireLightEffect(position);
    }

    // 레이저 타워 파티클 효과
    public void LaserSmokeParticleEffect(Vector3 position)
    {
        if (laserSmokeParticleEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(laserSmokeParticleEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    // 재우기 이펙트 (zzZ)
    public GameObject TowerSleepEffect(Vector3 position)
    {
        if (towerSleepEffectPrefab == null)
        {
            return null;
        }

        GameObject effectObject = GameObjectPool.Instantiate(towerSleepEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;

        return effectObject;
    }

    // 슬로우 걸린 좀비 트레일
    public void ZombieSlowEffect(Zombie zombie)
    {
        StartCoroutine("ZombieSlowEffectCoroutine", zombie);
    }

    IEnumerator ZombieSlowEffectCoroutine(object obj)
    {
        Zombie zombie = obj as Zombie;
        if (zombie == null)
        {
            yield break;
        }
        if (zombieSlowEffectPrefab == null)
        {
            yield break;
        }

        // 이미 슬로우 상태라면
        if (slowZombieHashSet.Contains(zombie))
        {
            yield break;
        }
        // The zombie is marked before any yield, so a second call in the same frame is rejected by
        // the Contains check above.
        slowZombieHashSet.Add(zombie);
        GameObject effectObject = GameObjectPool.Instantiate(zombieSlowEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0, 0));

        // Pooled instances may keep old trail segments, so the trail is cleared before it starts
        // following this zombie.
        TrailRenderer trail = effectObject.GetComponent<TrailRenderer>();
        trail.Clear();

        // Follows the zombie each frame while it is alive, still slowed (TimeScale below 1) and
        // active. Any one of these failing ends the trail.
        while (zombie.HP > 0 && zombie.TimeScale < 1.0f && zombie.gameObject.activeSelf)
        {
            Vector3 position = zombie.transform.position;
            // A killed zombie gets one more frame before the loop exits.
            if (zombie.status == Zombie.EZombieStatus.Killed)
            {
                yield return null;
                break;
            }
            effectObject.transform.position = position;
            // Lifts the trail 0.05 above the zombie's position.
            effectObject.transform.position += Vector3.up * 0.05f;
            yield return null;
        }

        // The zombie leaves the set before the 0.95 s fade wait, so a new slow during that wait
        // starts a fresh trail instead of being rejected. The old trail is then cleared and
        // returned to the pool.
        slowZombieHashSet.Remove(zombie);
        yield return new WaitForSeconds(0.95f);
        trail.Clear();
        GameObjectPool.Destroy(effectObject);
    }

    // 좀비 이동시 이펙트
    public void ZombieBlockDustEffect(Vector3 position)
    {
        if (zombieBlockDustEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(zombieBlockDustEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    public void ZombieFootDustEffect(Vector3 position)
    {
        if (footDustEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(footDustEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    /// <summary>
    /// A value of 0, which is also the default, spawns nothing. Callers must pass a nonzero value,
    /// which is then forwarded to SetColor.
    /// </summary>
    public void BlockDestroyEffect(Vector3 position, int value = 0)
    {
        if (blockDestroyEffectPrefab == null)
        {
            return;
        }

        if (value == 0)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(blockDestroyEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;

        BlockDestroyParticleEffect particleEffect = effectObject.GetComponent<BlockDestroyParticleEffect>();
        if (particleEffect != null)
        {
            particleEffect.SetColor(value);
        }
    }

    public void WallDamageEffect(Vector3 position)
    {
        if (wallDamageEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(wallDamageEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    /// <summary>
    /// 좀비 폭사 첫 이펙트
    /// </summary>
    /// <param name="position"></param>
    public void InfectedTruckExplosionFirstEffect(Vector3 position)
    {
        if (infectedTruckExplosionEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(infectedTruckExplosionEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    /// <summary>
    /// 좀비 폭사 끝 이펙트
    /// </summary>
    /// <param name="position"></param>
    public void InfectedTruckExplosionLastEffect(Vector3 position)
    {
        if (infectedTruckExplosionEffect2Prefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(infectedTruckExplosionEffect2Prefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = position;
    }

    /// <summary>
    /// 감염 차량 연기 
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    public GameObject InfectedTruckSmokeEffect(Transform parent)
    {
        if (infectedTruckSmokeEffectPrefab == null)
        {
            return null;
        }

        GameObject effectObject = GameObjectPool.Instantiate(infectedTruckSmokeEffectPrefab);

        // Parented to the caller's transform rather than effectParent, so the smoke moves with it.
        // The parent must not be null.
        effectObject.transform.parent = parent;
        effectObject.transform.localScale = Vector3.one; 
        effectObject.transform.position = parent.position; 
        effectObject.transform.rotation = Quaternion.identity;
        // This local offset overrides the world position set above, leaving the smoke 0.5 along
        // the parent's local Z.
        effectObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.5f);
        // After the identity rotation, a -90° local X rotation turns the effect's Z axis to point
        // straight up.
        effectObject.transform.Rotate(new Vector3(-90.0f, 0.0f, 0.0f));

        return effectObject;
    }

    /// <summary>
    /// 덤프트럭 연기
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public GameObject InfectedDumpTruckSmokeEffect(Vector3 pos)
    {
        if (infectedDumpTruckSmokeEffectPrefab == null)
        {
            return null;
        }

        GameObject effectObject = GameObjectPool.Instantiate(infectedDumpTruckSmokeEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.position = pos;
        // The same -90° X rotation turns the effect's local Z axis upward.
        effectObject.transform.Rotate(new Vector3(-90.0f, 0.0f, 0.0f));


        // The prefab must have a ParticleSystem. Looping is forced on, so the smoke keeps emitting
        // until someone stops it, and nothing here does. The returned object is the caller's
        // handle for that.
        ParticleSystem system = effectObject.GetComponent<ParticleSystem>();
        ParticleSystem.MainModule mainModule = system.main;
        mainModule.loop = true;

        return effectObject;
    }

    /// <summary>
    /// 폭파형 좀비 폭파 이펙트
    /// </summary>
    /// <param name="pos"></param>
    public void ExploderExplosionEffect(Vector3 pos)
    {
        if (exploderExplosionEffectPrefab == null)
        {
            return;
        }

        GameObject effectObject = GameObjectPool.Instantiate(exploderExplosionEffectPrefab);

        effectObject.transform.parent = effectParent.transform;
        effectObject.transform.localScale = Vector3.one;
        // Rotation is reset first, then the forward axis is pointed straight up.
        effectObject.transform.localRotation = Quaternion.identity;

        effectObject.transform.position = pos;
        effectObject.transform.forward = Vector3.up;
    }

    /// <summary>
    /// 폭파형 좀비 피웅덩이
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public GameObject ExploderGroundBloodEffect(Vector3 pos ,float radius ,bool isDeath = false)
    {
        if (exploderGroundBloodEffectPrefab == null)
        {
            return null;
        }

        GameObject effectObject = GameObjectPool.Instantiate(exploderGroundBloodEffectPrefab);

        effectObject.transform.parent = effectParent.transform;

        effectObject.transform.localRotation = Quaternion.Euler(0, Random.Range(90.0f, 90.0f), 0);
        effectObject.transform.position = pos;
        effectObject.transform.position += new Vector3(Random.Range(-0.1f, 0.1f), 0.0f, Random.Range(-0.1f, 0.1f));

        // 시체일때는 작게, 보통사이즈로.
        if ( isDeath ) {
            effectObject.transform.localScale = Vector3.one * 0.4f;
        }
        else {
            effectObject.transform.localScale = Vector3.one * Random.Range(1.0f, 1.5f);
        }

        // The prefab must carry GroundBloodExploder. The radius and corpse flag are handed to it,
        // and it starts from there.
        GroundBloodExploder fx = effectObject.GetComponent<GroundBloodExploder>();
        fx.SetDataNStart(radius ,isDeath);
        return effectObject;
    }

    /// <summary>
    /// 폭발 범위 이펙트
    /// </summary>
    /// <param name="target"></param>
    /// <param name="radius"></param>
    public GameObject ExplosionRadiusEffect(GameObject target , float radius) {

        if ( explosionRadiusEffectPrefab == null ) {
            return null;
        }

        GameObject effectObject = GameObjectPool.Instantiate(explosionRadiusEffectPrefab);
        effectObject.transform.parent = effectParent.transform;


        // The prefab must carry ExplosionRadiusEffect. SetData receives the radius and target
        // before the height offset is applied.
        ExplosionRadiusEffect fx = effectObject.GetComponent<ExplosionRadiusEffect>();
        fx.SetData(radius ,target);

        // z-fighting때문에, 살짝 위로 올린다.
        effectObject.transform.position += Vector3.up * 0.031f;

        return effectObject;


    }

    #region 노티피케이션 옵져버

    /// <summary>
    /// Receives the bullet from the notification's userInfo under the "bullet" key; the cast throws
    /// if that entry is missing or holds another type.
    /// </summary>
    private void On_Bullet_MakeDamage(Notification notification)
    {
        Bullet bullet = (Bullet)notification.userInfo["bullet"];
    }

    #endregion
}

/*
 * Drives a tower's projectile from firing to impact. Shot stores the shot data, fixes the damage
 * and the critical roll once, and starts ShotBulletCoroutine, which subclasses override to move
 * the bullet. At impact the coroutine calls MakeDamage, which hits the target alone or, with
 * splash enabled, every zombie in range. DestoryBullet then returns the object to GameObjectPool.
 * Update keeps deltaPosition as the last per-frame movement, which MakeDamage uses as the
 * knock-back direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds what a bullet needs about one shot: the firing block, its tower stats (damage, splash
/// range, frozen time) and the zombie aimed at.
/// </summary>
public class BulletShotData
{
    public Block tower;
    public TowerData towerData;

    public Zombie target;
}

public class Bullet : TransformBehaviour 
{
	protected BulletShotData shotData;
    public float bulletSpeed = 10f;
    /// <summary>
    /// Changes only when the bullet actually moves, so after the bullet stops it still holds its
    /// final direction of travel for knock-back.
    /// </summary>
    public Vector3 deltaPosition = Vector3.zero;
    public Vector3 lastPosition = Vector3.zero;

    private float bulletDamage;
	private bool isCritical;

	private void Update()
	{
		if (transform.position != lastPosition)
		{
			deltaPosition = transform.position - lastPosition;
			lastPosition = transform.position;
		}
	}

	public void Shot(BulletShotData shotData)
    {
        if(shotData == null)
            return;

        this.shotData = shotData;
        // Damage and the critical roll are fixed once per shot, so every zombie this bullet hits,
        // splash ones included, uses the skill value that applied at firing time.
        bulletDamage = GetBulletDefaultDamage();
		isCritical = GetCriticalHit();

        var lastWaveZombie = SceneSingleton<ZombieManager>.Instance.LastOnWaveZombie();
        if(lastWaveZombie == shotData.target && shotData.target.HP <= GetDamage(isCritical))
        {
        }

		StartCoroutine(nameof(ShotBulletCoroutine));
	}
	
	public void DestoryBullet()
	{
		shotData = null;
		transform.parent = transform.root;

		// Stopping coroutines before pooling keeps a running flight or trail coroutine from acting
		// on the object after it is reused.
		StopAllCoroutines();

		GameObjectPool.Destroy(gameObject);
	}

    public void MakeDamage()
    {
        // With splash on, three zombie lists are scanned. The target takes the shot's critical
        // roll whatever its distance, and any other zombie within SplahRange plus SPLASH_RAGNE of
        // the impact point takes non-critical damage. For example, 1.5 + 0.5 reaches zombies up to
        // 2 units away.
        if (PassiveData.SPLASH_ENABLED == false || PassiveData.SPLASH_RAGNE <= 0)
        {
            MakeDamage(shotData.target, isCritical);
        }
        else
        {
            var waveZombies = SceneSingleton<ZombieManager>.Instance.ZombiesOnWaveList;
            foreach (var zombie in waveZombies)
            {
                var d = Vector3.Distance(transform.position, zombie.transform.position);
                if (zombie == shotData.target)
                {
                    MakeDamage(zombie, isCritical);
                }
                else if(d <= shotData.towerData.SplahRange + PassiveData.SPLASH_RAGNE)
                {
                    MakeDamage(zombie);
                }
            }

            var outerZombies = SceneSingleton<ZombieManager>.Instance.ZombiesOnOuter;
            foreach (var zombie in outerZombies)
            {
                var d = Vector3.Distance(transform.position, zombie.transform.position);
                if (zombie == shotData.target)
                {
                    MakeDamage(zombie, isCritical);
                }
                else if (d <= shotData.towerData.SplahRange + PassiveData.SPLASH_RAGNE)
                {
                    MakeDamage(zombie);
                }
            }

            var infectedZombies = SceneSingleton<ZombieManager>.Instance.InfectedOnWaveList;
            foreach (var infectedZombie in infectedZombies)
            {
                var d = Vector3.Distance(transform.position, infectedZombie.transform.position);

                // Entries in this list are fetched as Zombie components so they can be compared
                // with the target and damaged like the other lists.
                var zombie = infectedZombie.GetComponent<Zombie>();

                if (zombie == shotData.target)
                {
                    MakeDamage(zombie, isCritical);
                }
                else if (d <= shotData.towerData.SplahRange + PassiveData.SPLASH_RAGNE)
                {
                    MakeDamage(zombie);
                }
            }
        }
    }

    public void MakeDamage(Zombie target, bool isCriticalHit = false)
    {
        var damage = GetDamage(isCriticalHit);

		// 트럭은 슈류탄을 맞아도 밀리지 않는다
		if (target.GetComponent<InfectedTruck>() == null)
		{
			if (isCriticalHit)
			{
				target.CriticalBlowBackEffect(deltaPosition);
			}
			else
			{
				target.BlowBackEffect(deltaPosition);
			}
		}

		// Damage is floored to an int, so 12.9 deals 12, while the notification below still
		// carries the float value.
		target.MakeDamage(Mathf.FloorToInt(damage), isCriticalHit);

        var data = new Dictionary<string, object>();
        data.Add("bullet", this);
        data.Add("shotData", shotData);
        data.Add("target", target);
        data.Add("damage", damage);
        data.Add("isCritical", isCriticalHit);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Bullet_MakeDamage, data);

        if (PassiveData.SLOW_ENABLED && PassiveData.SLOW_TIME > 0f)
        {
            target.Slow(shotData.towerData.FrozenTime);
        }
    }

    public float GetBulletDefaultDamage()
    {
        return shotData.towerData.Damage * SceneSingleton<SkillManager>.Instance.GetCurrentSkillValue(ESkillType.Skill_TowerDamage);
    }

    public bool GetCriticalHit()
    {
        var chance = PassiveData.CRITICAL_CHANCE;

        // CRITICAL_CHANCE is read as a percentage: with 25, a roll in 0–100 lands below it about a
        // quarter of the time, and with 0 the hit is never critical.
        var randomValue = Random.Range(0f, 100f);

        var isCritical = false;
        if ( randomValue < chance)
        {
            isCritical = true;
        }
        
        return isCritical;
    }

    public float GetDamage(bool isCriticalHit)
    {
        var damage = bulletDamage;
        if (isCriticalHit)
        {
            var criticalHitMultiple = SceneSingleton<SkillManager>.Instance.GetCurrentSkillValue(ESkillType.Skill_TowerCriticalHit);
            // A skill value of exactly 1 would leave critical damage unchanged, so it is replaced
            // by 2. Base 10 then gives 20, while a value of 1.5 gives 15.
            if (criticalHitMultiple == 1f)
                criticalHitMultiple = 2f;

            damage = damage * criticalHitMultiple;
        }

        return damage;
    }

    public virtual IEnumerator ShotBulletCoroutine()
	{
		gameObject.transform.parent = SceneSingleton<BlockManager>.Instance.blockParent.transform;
		gameObject.transform.localScale = Vector3.one;

        if (shotData.tower.attackStartPoint != null)
        {
            gameObject.transform.position = shotData.tower.attackStartPoint.transform.position;
        }
        else
        {
            gameObject.transform.position = shotData.tower.gameObject.transform.position;
        }
		
		var dir = shotData.target.gameObject.transform.position - gameObject.transform.position;
		gameObject.transform.forward = dir.normalized;

		// The base bullet eases over 0.5 seconds toward the target position captured at this
		// moment, so it does not follow a moving target. The first wait matches that flight before
		// damage, and the 0.2 seconds after it come before pooling.
		var transformData = TransformData<Vector3>.Init
		(gameObject.transform.position, shotData.target.gameObject.transform.position, 0.5f, TransformMethod.EaseIn);
		PlayAnimation(moveWorldFunc, transformData);

		yield return new WaitForSeconds(0.5f);

        MakeDamage();

        yield return new WaitForSeconds(0.2f);

		DestoryBullet();
	}
}

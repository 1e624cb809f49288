/*
 * Drives a zombie that is either a charging truck or a walking exploder along a path of waypoints,
 * then plays its ending. SetData marks the object as a truck when its option string contains
 * "truck". StartCharge then runs MoveCoroutine, which looks up the current wave's path and passes
 * it to MoveWayCoroutine. Trucks end in ThrowDamageToWall, which splits wall damage into two hits
 * around a smoke effect; exploders grow in ExploderChargeStart until they are marked Killed.
 * Update turns each frame's movement into facing and animator values. Coroutines are started by
 * name so that Dead and ExploderChargeStart can stop them by name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BezierSolution;

public class InfectedZombie : Zombie
{
    public bool canRotate = true;

    public InfectedTruck.ETruckType truck;
    public List<ParticleSystem> particles;
    public List<TrailRenderer> trails;
    public GameObject fireEffect;

    /// <summary>
    /// Last normalized heading used to start a truck turn; a new turn starts only when the heading
    /// changes.
    /// </summary>
    public Vector3 lastDeltaPosition;
    public float tRotationScale = 0.1f;

    public float deadWaitSecond = 4f;
    

    TransformBehaviour tb;
    public TransformMethod tm;

    void Awake()
    {
        base.Awake();
        tb = TransformBehaviour.GetTransformBehaviour(gameObject);
        animator = this.GetComponentInChildren<Animator>();
        if (animator == null)
        {
            Debug.LogError("Animator is Null");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (status == Zombie.EZombieStatus.Killed)            
            return;

        // Velocity is measured from this frame's movement rather than from a speed value, so it
        // matches whatever tween is moving the transform.
        deltaPosition = this.transform.position - lastPosition;
        velocity = deltaPosition.magnitude;
        lastPosition = this.transform.position;

        if (!isTruck)
        {
            // Dividing by scale keeps the walk animation in step while ExploderChargeStart
            // enlarges the body, for example to 2x scale, where the same movement reads as half
            // the velocity.
            velocity = velocity * speedMultiplier / this.transform.localScale.x;
            // Smooths the value by blending 90% of this frame with 10% of the previous frame.
            velocity = velocity * 0.9f + lastVelocity * 0.1f;

            if (HP <= 0)
            {
                velocity = 0;
            }
        }

        lastVelocity = velocity;

        deltaPosition.Normalize();

        if (isTruck)
        {
            if (deltaPosition.magnitude > 0)
            {
                if (canRotate)
                {
                    // Restarting only on a heading change stops a steady heading from restarting
                    // the turn every frame.
                    if(lastDeltaPosition != deltaPosition)
                    {
                        StopCoroutine(lookForwardFunc.Method.Name);
                        PlayAnimation(lookForwardFunc, new TransformData<Vector3>(transform.forward, deltaPosition, tRotationScale, tm));
                        lastDeltaPosition = deltaPosition;
                    }
                }
            }
        }
        else if (HP > 0)
        {
            if (deltaPosition.magnitude > 0)
            {
                this.transform.forward = deltaPosition;
            }
        }

        animator.SetFloat("velocity", velocity);
        animator.SetInteger("hp", HP);
    }

    void OnEnable()
    {
        status = Zombie.EZombieStatus.Live;
        lastPosition = transform.position;
        getReward = false;
        killbySkill = false;

        // Placeholder HP so the zombie counts as alive until SetData supplies the real values.
        int hp = 1;
        HP = hp;
        InitHP = hp;
    }

    void OnDisable()
    {
        status = Zombie.EZombieStatus.Unknown;
        HP = 0;
    }

    public void DestroyDumpSmoke()
    {
        if (fireEffect != null)
        {
            GameObjectPool.Destroy(fireEffect);
        }
    }

    public void WaitNDestroyDumpSmoke()
    {
        if(fireEffect == null)
        {
            return;
        }

        StartCoroutine(nameof(WaitNDestroyDumpSmokeCoroutine));
    }

    IEnumerator WaitNDestroyDumpSmokeCoroutine()
    {
        float delayTime = 0;

        // When already killed, waits deadWaitSecond first, so with the default 4 s the smoke stops
        // looping at 4 s and is destroyed 6 s later (delayTime + 2), 10 s in total; otherwise it
        // is destroyed 2 s after looping stops.
        if (status == Zombie.EZombieStatus.Killed)
        {
            delayTime = deadWaitSecond;
            yield return new WaitForSeconds(delayTime);
        }

        var main = fireEffect.GetComponent<ParticleSystem>().main;
        // Turning off looping lets the particles already emitted finish before the object is
        // destroyed.
        main.loop = false;

        Invoke(nameof(DestroyDumpSmoke), delayTime + 2);

    }

    public void SetData(ZombieData data)
    {
        zombieData = data;
        HP = zombieData.Hp;
        InitHP = HP;

        var hash = new Dictionary<string, object> {
                { "zombie", GetComponent<Zombie>() }
            };
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Zombie_Initialized, hash);
        // isTruck is only ever set to true here and is never cleared in this method.
        if (!string.IsNullOrEmpty(zombieData.Option))
        {
            if (zombieData.Option.Contains("truck"))
                isTruck = true;
        }


    }

    public void StartCharge()
    {
        if (isTruck) {
            // Clearing the trails stops them from keeping points from an earlier position when
            // this object is reused.
            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].Clear();
            }
        }

        this.gameObject.SetActive(true);
        // Resets the reference point so the first Update after activation doesn't read the jump to
        // the start position as movement.
        lastPosition = transform.position;
        MoveIn();
    }

    public void MoveIn()
    {
        StartCoroutine(nameof(MoveCoroutine));
    }

    void SetParticleEmittion(bool enable)
    {
        foreach(ParticleSystem particle in particles)
        {
            var emit = particle.emission;
            emit.enabled = enable;
        }
    }

    IEnumerator MoveCoroutine()
    {
        this.canRotate = true;

        ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();

        if (zombieWaveData == null)
        {
            Debug.LogError("zombieWaveData is Null!!");
            yield break;
        }

        MoveWay moveWay = MoveWay.Get(zombieWaveData.ZombieWay);

        if (moveWay == null)
        {
            Debug.LogError("truck moveWay is Null!!");
            yield break;
        }

        yield return StartCoroutine(nameof(MoveWayCoroutine), moveWay);
    }

    IEnumerator MoveWayCoroutine(object obj)
    {
        float speed = zombieData.Speed;
        if (!isTruck)
        {
            // Exploders run their grow-and-die timer alongside the walk; it can stop this
            // coroutine before the path ends.
            StartCoroutine(nameof(ExploderChargeStart));
        }

        MoveWay truckWay = (MoveWay)obj;
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);
        GameObject truckWayObject;

        if (truckWay == null)
        {
            Debug.LogError("truckWay == null  ");            
            yield break;
        }
        else
        {            
            truckWayObject = truckWay.gameObject;
        }

        // particle enable
        if(isTruck) {
            SetParticleEmittion(true);
            GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckRush, true);
        }
        else
            GameSceneSound.Instance.PlaySound(EGameSceneSound.ExploderWalk, true);


        // Walks consecutive pairs of the path object's children; with fewer than two children no
        // segment runs and a truck goes straight to its wall hit.
        for (int i = 0; i < truckWayObject.transform.childCount - 1; i++)
        {
            Transform current = truckWayObject.transform.GetChild(i);
            Transform next = truckWayObject.transform.GetChild(i + 1);
            Vector3 forward = next.position - current.position;

            TransformMethod tm;

            // The last segment of a truck's path eases in at double speed; for example, 10 units
            // at speed 5 takes 2 s, but as the final segment it takes 1 s.
            if (i == truckWayObject.transform.childCount - 2 && isTruck)
            {               
                tm = TransformMethod.EaseIn;
                speed *= 2f;
                
                GameSceneSound.Instance.StopSound(EGameSceneSound.TruckRush);
                GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckCharge);
            }
            else
            {
                tm = TransformMethod.Linear;
            }

            float time = forward.magnitude / speed;
            TransformData<Vector3> data = TransformData<Vector3>.Init(current.position, next.position, time, tm);

            tb.PlayAnimation(tb.moveWorldFunc, data);

            float elapsedTime = 0f;

            // Waits out the segment using TimeScale-scaled time before the next segment tween
            // starts.
            while (elapsedTime < time)
            {
                elapsedTime += Time.deltaTime * TimeScale;
                yield return null;
            }
        }

        // particle disable
        if (isTruck)
        {
            SetParticleEmittion(false);
            yield return StartCoroutine(nameof(ThrowDamageToWall));
        }
        else
        {
            GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderWalk);
        }
    }

    IEnumerator ThrowDamageToWall()
    {
        int throwDamage = Value;
        // The cast truncates: a Value of 100 gives 30 wall damage now and 70 after the delay, and
        // 15 gives 4 and 11.
        int wallDamage = (int)(throwDamage * 0.3f);
        int shakeDamage = throwDamage - wallDamage;
        Vector3 effectPos;

        effectPos = transform.position + Vector3.up;
        
        ChoiceSmokeEffectNStart();
        GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);

        SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionFirstEffect(effectPos);

        var hash = new Dictionary<string, Zombie> {
            { "Zombie", GetComponent<Zombie>() }
        };
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, hash);

        SceneSingleton<GameManager>.Instance.UpdateWallHp(-wallDamage);
        SceneSingleton<CameraEffectController>.Instance.Shake(30f);

        // The second hit comes zombieData.LifeTime seconds after the crash.
        yield return new WaitForSeconds(zombieData.LifeTime);

        SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionLastEffect(effectPos);

        // Dump truck smoke fades out through WaitNDestroyDumpSmoke; ice cream truck smoke is
        // removed at once.
        if (truck == InfectedTruck.ETruckType.DumpTruck)
        {
            WaitNDestroyDumpSmoke();
        }
        else if (truck == InfectedTruck.ETruckType.iceCreamTruck)
        {
            if(fireEffect != null)
                GameObjectPool.Destroy(fireEffect);
        }

        GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckExplosion);
        GameObjectPool.Destroy(this.gameObject);
        this.gameObject.transform.localPosition = Vector3.zero;
        SceneSingleton<GameManager>.Instance.UpdateWallHp(-shakeDamage);

        SceneSingleton<CameraEffectController>.Instance.Shake(70f);
    }

    void ChoiceSmokeEffectNStart()
    {
        switch (truck)
        {
            case InfectedTruck.ETruckType.iceCreamTruck:
                fireEffect = SceneSingleton<EffectManager>.Instance.InfectedTruckSmokeEffect(transform);
        
                break;
            case InfectedTruck.ETruckType.DumpTruck:
                fireEffect = SceneSingleton<EffectManager>.Instance.InfectedDumpTruckSmokeEffect(transform.position);

                break;
            default:
                break;
        }
    }

    IEnumerator ExploderChargeStart()
    {
        float timeRatio = 0.6f;
        float elapsedTime = 0, duration = 0;

        // With a LifeTime of 5 s, waits 3 s, then doubles the scale over the remaining 2 s.
        duration = this.zombieData.LifeTime * timeRatio;

        var hash = new Dictionary<string, Zombie> {
            { "Zombie", GetComponent<Zombie>() }
        };
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, hash);

        // Uses unscaled Time.deltaTime, unlike the path movement, which multiplies by TimeScale.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Vector3 start = this.transform.localScale;
        Vector3 end = start * 2;

        duration = this.zombieData.LifeTime - duration;
        elapsedTime = 0;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            this.transform.localScale = Vector3.Lerp(start, end, elapsedTime / duration);
            yield return null;
        }


        animator.Play("Death");
        // Killed makes Update return early, which freezes facing and animator parameters.
        status = Zombie.EZombieStatus.Killed;

        StopCoroutine(nameof(MoveCoroutine));
        StopCoroutine(nameof(MoveWayCoroutine));
    }

    public void CheckTowerInRadius()
    {
        List<Tile> allTiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
        List<Tile> tileInRadius = new List<Tile>();
        // Value is compared with half the distance, so it acts as a diameter; a Value of 4 reaches
        // tiles within 2 units that hold a block.
        float radius = zombieData.Value;

        for (int tileIdx = 0; tileIdx < allTiles.Count; tileIdx++)
        {
            Tile currentTile = allTiles[tileIdx];
            float dist = Vector3.Distance(currentTile.transform.position, this.transform.position);

            if (radius / 2 >= dist)
            {
                if (!currentTile.IsEmpty()) { tileInRadius.Add(currentTile); }
            }
        }

        TowerChangeToZombieTower(tileInRadius);
    }

    void TowerChangeToZombieTower(List<Tile> targetTileList)
    {
        for (int i = 0; i < targetTileList.Count; i++)
        {
            Tile currentTile = targetTileList[i];

            // Blocks with a negative value are skipped, so a block is never converted twice.
            if (currentTile.CurrentBlock.Value < 0)
            {
                continue;
            }

            // The zombie tower is the block index with its sign flipped; for example, a block
            // value of 3 creates block -3.
            int zombieTowerIndex = -currentTile.CurrentBlock.Value;
            Block zombieTowerBlock = SceneSingleton<BlockManager>.Instance.CreateBlock(zombieTowerIndex);

            if (currentTile.CurrentBlock != null) { GameObjectPool.Destroy(currentTile.CurrentBlock.gameObject); }

            zombieTowerBlock.transform.localPosition = currentTile.gameObject.transform.localPosition;

            currentTile.SetBlock(zombieTowerBlock);
        }

        SceneSingleton<EffectManager>.Instance.ExploderExplosionEffect(transform.position + Vector3.up * 0.5f);
        GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckExplosion);
        GameObjectPool.Destroy(this.gameObject);

        SceneSingleton<CameraEffectController>.Instance.Shake(70f);
    }

    public void Dead()
    {
        StopCoroutine(nameof(MoveCoroutine));
        StopCoroutine(nameof(MoveWayCoroutine));
        StopCoroutine(nameof(ThrowDamageToWall));
    }

}

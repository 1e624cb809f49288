/*
 * Drives a pooled enemy character. On enable it resets its state, and SetZombieData then takes its
 * hit points from ZombieData or from the current wave. After that it walks a path of waypoints in
 * ZombieRoadMoveCoroutine until the end, where OnMoveCoroutineFinish hands it to
 * ZombieManager.ArrivedCage. Update derives a smoothed speed and a facing from frame-to-frame
 * movement and feeds them, with hp, to the Animator. MakeDamage lowers hp and calls Kill at zero;
 * Kill pays rewards at most once per activation, stops movement and runs a timed sequence that
 * reports the death and returns the object to GameObjectPool. Slowing works through the shared
 * TimeScale, which road movement reads every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Zombie : TransformBehaviour
{
    /// <summary>
    /// PlayZombieTownAnimation only ever picks Move or Idle, because its random range excludes
    /// Attack.
    /// </summary>
    public enum EZombieAction{
        Move,
        Idle,
        Attack,
    }
    [SerializeField]
    protected EZombieAction action;
    
    public enum EZombieStatus
    {
        Unknown = -1,
        Live = 0,
        Killed,
        InCage,
    };
    /// <summary>
    /// Half-width of the square around the goal point where a caged zombie picks its wander target.
    /// </summary>
    public float radius = 1.0f;

    public Animator animator;
    public GameObject characterModel;
    public GameObject characterModelBody;
    public GameObject heathBar;

    /// <summary>
    /// Filled in Awake by GetToes when matching child transforms exist; HeavyEffect skips whichever
    /// one is null.
    /// </summary>
    public GameObject leftToe;
    public GameObject rightToe;

    public float speedMultiplier = 1.0f;

    /// <summary>
    /// Position from the previous frame, used by Update to measure how far the zombie moved since
    /// then.
    /// </summary>
    public Vector3 lastPosition;
    public Vector3 deltaPosition;
    public float velocity = 0.0f;
    /// <summary>
    /// Previous frame's smoothed velocity; it makes up 10% of the next value.
    /// </summary>
    public float lastVelocity = 0.0f;

    [SerializeField]
    protected ZombieData zombieData;
    public bool isSlow = false;
    
    [SerializeField]
    private int hp;
    private int initHp;
    
    /// <summary>
    /// Set once the kill rewards have been paid, so that a second Kill in the same activation pays
    /// nothing; OnEnable clears it.
    /// </summary>
    protected bool getReward;

    [SerializeField]
    public EZombieStatus status = EZombieStatus.Unknown;

    /// <summary>
    /// When true, Kill skips the coin effect and coin reward but still adds score and runs the
    /// mission checks.
    /// </summary>
    public bool killbySkill;

    // trcuk setting
    public bool isTruck = false;

    public int HP{
        get { return hp; }
        set { hp = value; }
    }

    public int InitHP{
        get { return initHp; }
        set { initHp = value; }
    }

    /// <summary>
    /// Fraction of starting health left, e.g. hp 3 of initHp 6 gives 0.5; it goes negative once
    /// damage overshoots.
    /// </summary>
    public float HPValue{
        get{ return hp/(float)initHp;}
    }

    public int Value{
        get { return zombieData.Value; }
    }

    public int Reward{
        get { return zombieData.Reward; }
    }

    public int Index{
        get { return zombieData.Index; }
    }

    public ZombieData ZombieData{
        get { return zombieData; }
    }

    public int Score{
        get { return zombieData.Score; }
    }

    public float LifeTime{
        get { return zombieData.LifeTime; }
    }


    void Awake()
    {
        base.Awake();
        // Passes the serialized fields by reference, so a toe is overwritten only if a matching
        // child is found.
        GetToes(ref leftToe, ref rightToe);
    }

    /// <summary>
    /// Runs each time the pooled object is reactivated, clearing state left over from its previous
    /// life.
    /// </summary>
    protected virtual void OnEnable()
    {
        characterModel.transform.localPosition = Vector3.zero;
        
        status = EZombieStatus.Live;

        lastPosition = transform.position;
        
        getReward = false;

        killbySkill = false;

        // Both start at 1 so HPValue divides by a nonzero value until SetZombieData assigns real
        // health.
        initHp = hp = 1;

    }

    protected virtual void OnDisable()
    {
        status = EZombieStatus.Unknown;
        hp = 0;
    }

    // Update is called once per frame
	public virtual void Update () 
    {
        // for calc velocity
        deltaPosition = transform.position - lastPosition;
        // Velocity is measured in distance per frame, not per second.
        velocity = deltaPosition.magnitude;
        lastPosition = transform.position;

        // Divides by the x scale so that larger models report a lower animation speed for the same
        // ground distance.
        velocity = velocity * speedMultiplier / transform.localScale.x;
        // Exponential smoothing. For example, moving 0.1 with multiplier 1 and scale 2 gives 0.05,
        // and with lastVelocity 0.1 the result is 0.045 + 0.01 = 0.055.
        velocity = velocity * 0.9f + lastVelocity * 0.1f;

        if (hp <= 0) {
            velocity = 0;
        }

        lastVelocity = velocity;

        // A zero vector stays zero after Normalize, so the magnitude check below skips turning
        // when the zombie did not move.
        deltaPosition.Normalize();



        if (hp > 0 && deltaPosition.magnitude > 0.0f)
        {
            transform.forward = deltaPosition; 
        }
        
        // apply to animation





        animator.SetFloat("velocity", velocity);

        animator.SetInteger("hp", hp);
	}

    /// <summary>
    /// Must be called after activation and before Move, because the road coroutine reads
    /// zombieData.Speed and Option.
    /// </summary>
    public void SetZombieData(ZombieData data)
    {
        zombieData = data;

        // set hp
        if (zombieData.Hp == -1) {
            // Outer zombies scale with the board's largest block value. For example, max 20 gives
            // 5 and Random.Range(2,5) yields 2 to 4. Max 8 gives 2, which is raised to 3, so the
            // result is always 2, because the integer upper bound is exclusive.
            if (zombieData.Option.Contains("outer")) {
                int max = SceneSingleton<BlockManager>.Instance.GetMaxBlockValue();
                int value = (max / 4);
                
                value = Math.Max(3, value);
                hp = UnityEngine.Random.Range(2,value);
            } else {
                ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
                
                // A wave Balance of 0 skips the wave formula and uses a fixed 1000 hp.
                if ( zombieWaveData.Balance != 0 ){
                    
                    hp = ZombieWaveDataGenerator.GeneratorZombieHpFromWaveData(zombieWaveData);
                    
                }else{
                    // treasure
                    // 不依 zombie wave data
                    hp = 1000;
                }
            }
        } else {
            hp = zombieData.Hp;
        }
        
        // Recording the starting health here is what makes HPValue 1.0 at spawn.
        initHp = hp;
        
        // post notification zombie initialized
        Dictionary<string, object> obj = new Dictionary<string, object>();

        obj.Add("zombie", this);
        // Listeners receive this zombie under the "zombie" key.
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Zombie_Initialized, obj);
    }

    public void Kill()
    {
        // Pooled, inactive objects are ignored so that no coroutines are started on them.
        if (!gameObject.activeSelf) {
            return;
        }

        if (getReward == false)
        {
            if(killbySkill == false){
                SceneSingleton<EffectManager>.Instance.CoinEffect(transform.position);
                SceneSingleton<CoinManager>.Instance.AddCoin(Reward);
            }

            SceneSingleton<ScoreManager>.Instance.AddScore(Score);

            Singleton<MissionManager> .Instance.Check("kill_zombie", zombieData.PrefabName, string.Empty);

            // check has hammer item
            if( !string.IsNullOrEmpty( zombieData.Item ) ){
                if( zombieData.Item.Contains( "Hammer" ) ){
                    Singleton<MissionManager> .Instance.Check("kill_zombie", "Item_Hammer", string.Empty);
                }
            }

            getReward = true;
        }

        // Stops the world-space move coroutine, which is named after the moveWorldFunc delegate's
        // method, along with road movement, so the body stays where it fell.
        StopCoroutine(moveWorldFunc.Method.Name);
        StopCoroutine(nameof(ZombieRoadMoveCoroutine));

        OnKill();
    }

    /// <summary>
    /// Overridable death presentation; the base version ends by scheduling removal through
    /// CheckZombieKillAnimationEndCoroutine.
    /// </summary>
    public virtual void OnKill()
    {
        SceneSingleton<EffectManager>.Instance.GroundBloodBigEffect(transform.position);

        GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieDead);

        StartCoroutine(nameof(CheckZombieKillAnimationEndCoroutine));
    }
    
    /// <summary>
    /// Runs the same stop-and-remove sequence as Kill, but pays no reward, adds no score and shows
    /// no ground blood.
    /// </summary>
    public void KillGoldZombie() {
        if (!gameObject.activeSelf) {
            return;
        }
        
        
        
        StopCoroutine(moveWorldFunc.Method.Name);
        StopCoroutine(nameof(ZombieRoadMoveCoroutine));
        
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieDead);

        StartCoroutine(nameof(CheckZombieKillAnimationEndCoroutine));
    }

    /// <summary>
    /// Stops movement and town wandering but leaves the road coroutine and toe dust running.
    /// </summary>
    public void Idle()
    {
        StopCoroutine(moveLocalFunc.Method.Name);
        StopCoroutine(moveWorldFunc.Method.Name);
        StopCoroutine(nameof(StartIdleAnimation));
        StopCoroutine(nameof(StartZombieTownMoveAnimation));
    }
    public void Move()
    {
        if( !gameObject.activeSelf ){
            return;
        }
        // Stopping first means repeated calls restart the path from its first node instead of
        // running two walkers at once.
        StopCoroutine(nameof(ZombieRoadMoveCoroutine));
        StartCoroutine(nameof(ZombieRoadMoveCoroutine));
        
        if (!string.IsNullOrEmpty(zombieData.Option) &&
            zombieData.Option.Contains("heavy"))
        {
            HeavyEffect();
        }
    }

    public void InCage()
    {
        status = EZombieStatus.InCage;
        // Halts road movement, slowing, toe dust and any death sequence before the cage routine
        // begins.
        StopAllCoroutines();

        // Restores normal speed, because the stopped SlowCoroutine can no longer reset TimeScale
        // itself.
        this.TimeScale = 1.0f;



        StopCoroutine(nameof(InCageCoroutine));
        StartCoroutine(nameof(InCageCoroutine));

        Dictionary<string, object> obj = new Dictionary<string, object>();
        obj.Add("zombie", this);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Zombie_ArrivedCage, obj);

    }

    public void Slow(float time)
    {
        // Duration is in real seconds; each call starts its own coroutine.
        StartCoroutine(nameof(SlowCoroutine), time);
        SceneSingleton<EffectManager>.Instance.ZombieSlowEffect(this);
    }

    public void MakeDamage(int damage, bool isCritical)
    {
        if (zombieData == null)
        {
            return;
        }

        // Hits on a gold zombie give coins and return before hp is touched, so MakeDamage never
        // kills it; KillGoldZombie is its separate way out.
        if (!string.IsNullOrEmpty(this.zombieData.Option) &&
            this.zombieData.Option.Contains("gold"))
        {
            SceneSingleton<EffectManager>.Instance.CoinEffect(transform.position);
            SceneSingleton<CoinManager>.Instance.AddCoin(PassiveData.GOLD_ZOMBIE_COIN);
            Singleton<MissionManager> .Instance.Check("hit_zombie", string.Empty, string.Empty);
            return;
        }
        Singleton<MissionManager> .Instance.Check("damage", MissionData.EQUAL_OR_GREATER_THEN, damage);
        
        if (SceneSingleton<ZombieManager>.Instance.zombieDifficulty == EZombieDifficulty.Hard)
        {
            // Integer division: 20 damage becomes 2, and anything under 8 becomes 0.
            damage /= 8;
        }
        hp -= damage;


        // The status check makes Kill run only on the first hit that drops hp to zero or below.
        // Later hits still show effects.
        if (hp <= 0 && status != EZombieStatus.Killed)
        {
            status = EZombieStatus.Killed;
            Kill();
        }
        
        if(isTruck == false){
            SceneSingleton<EffectManager>.Instance.ZombieBloodEffect(transform.position);
            SceneSingleton<EffectManager>.Instance.GroundBloodEffect(transform.position);
        }
        
        if (isCritical)
        {
            SceneSingleton<EffectManager>.Instance.CriticalDamageEffect(transform.position);
        }
    }

    public void BlowBackEffect(Vector3 dir)
    {
        if( !gameObject.activeSelf ){
            return;
        }
        Vector3 dir2 = dir;
        // Converts the world hit direction into local space and flattens it, so the knockback
        // stays horizontal relative to the model.
        dir2 = transform.InverseTransformDirection(dir2);

        dir2.y = 0;
        dir2.Normalize();
        
        // Bounces only characterModel, not the root, so the path position is unaffected; the
        // critical version scales the direction by 0.2 instead of 0.05.
        StartCoroutine(moveLocalFunc.Method.Name, new TransformData<Vector3>(Vector3.zero, dir2 * 0.05f, 0.1f, characterModel, TransformMethod.Bounce));
    }

    public void CriticalBlowBackEffect(Vector3 dir)
    {
        if( !gameObject.activeSelf ){
            return;
        }
        Vector3 dir2 = dir;
        dir2 = transform.InverseTransformDirection(dir2);

        dir2.y = 0;
        dir2.Normalize();

        StartCoroutine(moveLocalFunc.Method.Name, new TransformData<Vector3>(Vector3.zero, dir2 * 0.2f, 0.1f, characterModel, TransformMethod.Bounce));
    }

    public void HeavyEffect()
    {
        // Stopping by name ends every running ToeCoroutine, so a second heavy Move does not stack
        // dust emitters.
        StopCoroutine(nameof(ToeCoroutine));
        if(leftToe != null){
            StartCoroutine(nameof(ToeCoroutine), leftToe);
        }
        if(rightToe != null){
            StartCoroutine(nameof(ToeCoroutine), rightToe);
        }
    }

    private void GetToes(ref GameObject left, ref GameObject right)
    {
        Transform root = transform;

        Component[] components = GetComponentsInChildren(typeof(Transform));
        // Searches every descendant transform. If several share a name, the last one found wins.
        foreach (Component component in components)
        {
            if (component.name.Equals("Bip001 L Toe0Nub"))
            {
                left = component.gameObject;
            }
            else if (component.name.Equals("Bip001 R Toe0Nub"))
            {
                right = component.gameObject;
            }
        }
    }

    public void PlayZombieTownAnimation() {
        action = (EZombieAction)UnityEngine.Random.Range(0, 2);
        if(action == EZombieAction.Move ){
            float xOffset = UnityEngine.Random.Range(-radius, radius);
            float zOffset = UnityEngine.Random.Range(-radius, radius);
            // Target is a random point within plus or minus radius on x and z around the goal
            // object.
            Vector3 goalPos = SceneSingleton<ZombieManager>.Instance.goalPosObject.transform.position + new Vector3(xOffset, 0, zOffset);
            
            StartCoroutine(nameof(StartZombieTownMoveAnimation), goalPos);
        }
        else if(action == EZombieAction.Idle ){
            StartCoroutine(nameof(StartIdleAnimation) );
        }
    }

    private IEnumerator StartZombieTownMoveAnimation(object obj)
    {
        Vector3 pos = (Vector3)obj;

        if(animator != null){
            animator.SetBool("IdleToMove", true);
        }

        const float speed = 3;
        float dis = Vector3.Distance(pos, gameObject.transform.position);
        // Duration grows at 3 seconds per unit of distance, e.g. 4 units takes 12 seconds. The
        // coroutine then chains back into PlayZombieTownAnimation, forming an endless loop.
        float time = speed * dis;
        TransformData<Vector3> tData = TransformData<Vector3>.Init(gameObject.transform.position, pos, time, TransformMethod.Linear);
        PlayAnimation(moveWorldFunc, tData);

        yield return new WaitForSeconds(time);

        PlayZombieTownAnimation();
    }

    public IEnumerator StartIdleAnimation()
    {
        float time = 1f;
        yield return new WaitForSeconds(time);

        PlayZombieTownAnimation();
    }

    private IEnumerator SlowCoroutine(object obj)
    {
        float t = (float) obj;
        float timer = 0.0f;
        // Reapplies the slow rate every frame for t seconds of unscaled game time, then restores
        // normal speed.
        while (timer < t)
        {
            timer += Time.deltaTime;
            TimeScale = PassiveData.SLOW_Rate;
            yield return null;
        }
        TimeScale = 1.0f;
    }

    protected virtual IEnumerator ZombieRoadMoveCoroutine()
    {
        float speed = zombieData.Speed;
        // A random offset of up to 0.15 either way keeps zombies of the same type from moving in
        // lockstep.
        speed += UnityEngine.Random.Range(-0.15f, 0.15f);
        ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
        if (zombieWaveData == null){
            Debug.LogError("zombieWaveData == null");
            yield break;
        }
        
        MoveWay zombieWay = MoveWay.Get(zombieWaveData.ZombieWay);
        
        if (zombieWay == null){
            Debug.LogError("zombieWay == null  " + zombieWaveData.ZombieWay);
            yield break;
        }
        
        GameObject obj = zombieWay.gameObject;
        
        // Walks consecutive child pairs of the path object, so N children give N-1 segments.
        for (int i = 0; i < obj.transform.childCount-1; i++)
        {
            // transform node info
            Transform node0 = obj.transform.GetChild(i);
            Transform node1 = obj.transform.GetChild(i + 1);
            
            // set time
            Vector3 distance = node1.position - node0.position;
            // Example: a 6-unit segment at speed 2 takes 3 seconds of scaled time.
            float time = distance.magnitude / speed;
            
            TransformData<Vector3> tData =
                TransformData<Vector3>.Init(node0.position, node1.position, time, TransformMethod.Linear);
            PlayAnimation(moveWorldFunc, tData);
            
            float timer = 0;
            while (timer < time)
            {
                // Advancing by deltaTime * TimeScale stretches the wait while slowed, e.g. at
                // TimeScale 0.5 those 3 seconds take 6 real seconds.
                timer += Time.deltaTime * TimeScale;
                yield return null;
            }
        }
        
        // Reached only if the whole path completes; Kill and InCage stop the coroutine before this
        // point.
        OnMoveCoroutineFinish();
    }

    protected virtual void OnMoveCoroutineFinish()
    {
        SceneSingleton<ZombieManager>.Instance.ArrivedCage(this);
    }

    protected IEnumerator CheckZombieKillAnimationEndCoroutine()
    {
        // Gives the death animation half a second before ZombieManager is told, then another
        // second before the object goes back to the pool.
        yield return new WaitForSeconds(0.5f);
        SceneSingleton<ZombieManager>.Instance.KillZombie(this);
        yield return new WaitForSeconds(1.0f);
        GameObjectPool.Destroy(this.gameObject);
    }

    protected IEnumerator CheckTruckKillCoroutine()
    {
        // Requires an InfectedTruck component on the same object.
        InfectedTruck truck = this.GetComponent<InfectedTruck>();
        
        float time = truck.deadWaitSecond;
        
        yield return new WaitForSeconds(0.5f);
        SceneSingleton<ZombieManager>.Instance.KillZombie(this);
        
        float timer = 0;
        float tiltDuration = 0.7f;
        float tiltAngle = 0;
        float targetAngle = 90;
        AnimationCurve updateCurve = TransformData.easeInCurve;
        
        while(timer < tiltDuration)
        {
            timer += Time.deltaTime;
            // Rolls the body about z from 0 to 90 degrees over 0.7 seconds, shaped by the ease-in
            // curve, while keeping its current x and y rotation.
            tiltAngle = Mathf.LerpUnclamped(0, targetAngle, updateCurve.Evaluate(timer/tiltDuration));
            
            Vector3 euler = transform.eulerAngles;
            transform.rotation = Quaternion.Euler(euler.x, euler.y, tiltAngle);
            yield return null;
        }
        
        // Waits for the sink to finish before returning the object to the pool.
        yield return StartCoroutine("BuriedInTheGround");
        
        GameObjectPool.Destroy(this.gameObject);
    }
    
    IEnumerator BuriedInTheGround()
    {
        float timer = 0;
        float timerend = 1.5f;
        
        Vector3 startPos = transform.localPosition;
        // Sinks exactly one unit over 1.5 seconds, using the parent's space.
        Vector3 downPos = transform.localPosition + Vector3.down;
        
        while(timer < timerend)
        {
            timer += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(startPos, downPos, timer / timerend);
            
            yield return null;
        }
    }

    private IEnumerator InCageCoroutine()
    {
        Vector3 pos = SceneSingleton<ZombieManager>.Instance.GetCageMovePosition();
        const float speed = 3;
        float dis = Vector3.Distance(pos, transform.position);
        float time = speed * dis;
        // The move itself takes a random 3 to 4 seconds regardless of distance.
        TransformData<Vector3> tData = TransformData<Vector3>.Init(transform.position, pos, UnityEngine.Random.Range(3f,4f), TransformMethod.Linear);
        PlayAnimation(moveWorldFunc, tData);
        
        yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 5f));
        
        // The zombie reports Live after 4 to 5 seconds in the cage, then starts wandering after a
        // further 4 to 5 seconds.
        status = EZombieStatus.Live;
        yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 5f));
        
        PlayZombieTownAnimation();
    }

    #region AfterMath
    private IEnumerator ToeCoroutine(object obj)
    {
        GameObject toeObj = (GameObject) obj;

        float prevPosY = toeObj.transform.position.y;
        // Runs until it is stopped by name or by StopAllCoroutines.
        while (true)
        {
            if(velocity > 0.01f) {
                float currentPos = toeObj.transform.position.y;
                // Emits dust when a toe drops through a height of 0.02 between frames, e.g. from
                // 0.05 to 0.01. The previous height is updated only while velocity exceeds 0.01.
                if(prevPosY > 0.02f && currentPos < 0.02f){
                    SceneSingleton<EffectManager>.Instance.ZombieFootDustEffect(toeObj.transform.position);
                }
                prevPosY = toeObj.transform.position.y;
            }
            yield return null;
        }
    }

    #endregion

    /// <summary>
    /// Empty hook for subclasses to react when the attack animation ends.
    /// </summary>
    public virtual void OnAttackAnimationFinished()
    {
    }
}

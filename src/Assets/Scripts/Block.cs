/*
 * Drives one grid block. A negative value gives it the zombie plate tint and any other value the
 * tower tint. Prefabs are registered once in a static dictionary keyed by the number in their
 * names. When the block holds TowerData that can attack, Attack turns the attacker model toward a
 * zombie and waits out a cooldown. Shot then spawns a pooled bullet, either at once or later from
 * the FireAnimationEffect animation event. SetCoord moves the attacker model to a corner of the
 * block. A watch coroutine makes the model look around, and coroutines are started and stopped by
 * method name through delegate fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Block : TransformBehaviour, ITowerAnimationEvent
{
	/// <summary>
	/// Shared by every Block and filled once. It maps a block value to the prefab that shows it.
	/// </summary>
	private static Dictionary<int, GameObject> _prefabDict;

	public static void LoadPrefabs()
	{
		// After the first load, later calls return at once, so the Resources folder is scanned
		// only once.
		if (_prefabDict != null)
		{
			return;
		}

		_prefabDict = new Dictionary<int, GameObject>();

		var prefabs = Resources.LoadAll<GameObject>("Prefabs/Block");

		for (int i = 0; i < prefabs.Length; ++i)
		{
			var name = prefabs[i].name;
			// A prefab named "Block_8" splits into "Block" and "8" and is registered under 8. A
			// name with no underscore is skipped. A second part that is not a number makes
			// int.Parse throw, and two prefabs with the same number make Dictionary.Add throw.
			var splitted = name.Split('_');

			if (splitted.Length < 2)
			{
				continue;
			}

			var value = int.Parse(splitted[1]);
			var block = prefabs[i].GetComponent<Block>();

			// The value is written onto the prefab's own serialized field, so copies instantiated
			// from that prefab start with it.
			block.Value = value;

			_prefabDict.Add(value, prefabs[i]);
		}
	}

	public static Dictionary<int, GameObject> BlockPrefabDict
	{
		get
		{
			if (_prefabDict == null)
			{
				// Lazy entry point: the first read loads the prefabs, so callers need not call
				// LoadPrefabs first.
				LoadPrefabs();
			}

			return _prefabDict;
		}
	}

    public Bullet bulletPrefabSample;  // 생성될 때 중단 전에 연결할 수 있도록 잠시 설정해둔다.
    // 발사 방식이 직진으로만 고정되지 않을 수도 있으니까 자유로이 대응하기 위해 Bullet 객체 말고 BulletShotData 객체로 다리를 놓는다.

    [SerializeField]
    private Vector2 coord;
    public Vector2 Coord { get { return coord; } }
  
    [SerializeField]
    private int value;
    public int Value { 
		set 
		{ 
			this.value = value; 
		} 
		get 
		{ 			
			return value; 
		} 
	}
    
    [SerializeField]
    private TowerData towerData;

    public MeshRenderer plateMeshRender;

    private float lastAttackTime;
    /// <summary>
    /// Seconds since the last shot. Update adds each frame's deltaTime, and the field is reset to 0
    /// by SetTowerData and by each shot that fires.
    /// </summary>
    private float attackCoolingTime;

    public GameObject attackerModel;
    public Animator attackAnimator;


    /// <summary>
    /// (-1, -1) marks a block that has not been placed. Start and OnDisable reset coord to it, and
    /// MoveAttacker then snaps the attacker into place instead of animating it.
    /// </summary>
    private Vector2 defaultCoord = new Vector2(-1, -1);
    private TowerAnimationEvent towerAnimationEvent;


    [SerializeField]
    public bool CanAttack
    {
        get
        {
            // 타워 공격 비활성화 여부
            if (towerData == null)
                return false;
            // A block with no TowerData never attacks.
            return towerData.CanAttck;

        }
    }
    public TowerData TowerData
    {
        get
        {
            return towerData;
        }
    }

    public bool isAttackerMovePosition = false; // 어태커가 타워중앙이 아닌 옆으로 치우칠 것인지
    public float attackerMoveRadius = 0.35f;    // 옆으로 치우칠 경우 얼마만큼 치우칠 것인지에 대한 반지름 값
    public bool isAttackerUseWatchMode;  // 주위 두리번거리는 애니메이션을 사용할 것인지?

    // 총알이 생성되는 위치
    public GameObject attackStartPoint;
    
    // 클립 애니메이션 이벤트에서 총을 발사할 타이밍에 총알을 생성하기 위해서 잠시 저장해둔다.
    private Zombie queueingTargetZombie;

    // 수면타워 슬립 이펙트가 생성되는 좌표
    public GameObject towerSleepEffectPoint;
    
    // 수면타워 슬립 이펙트 생성물을 묶어둘 객체 
    private GameObject towerSleepEffectObject;  
    // 공격속도 증가 보너스 이펙트 객체
    private GameObject attackSpeedUpEffect;     

    // 블록 상태 색상 표현용
    protected readonly Color colorTower = Color.white;
    protected readonly Color colorZombie = new Color(1.0f, 0.6313726f, 0.52156866f); // new Color(223, 182, 154)
    protected readonly Color colorDisableTower = new Color(0.34901962f, 0.43529412f, 0.26666668f); // new Color(89, 111, 68)
    protected readonly Color colorDisableZombie = new Color(0.47058824f, 0.23921569f, 0.17254902f); // new Color(120, 61, 44);

    public List<Material> materialList;

	protected void Awake()
	{
		base.Awake();
        
        // The delegate is kept only so its method name can be passed to StartCoroutine and
        // StopCoroutine. Coroutines started by a string name can be stopped only by that same
        // name.
        watchModeFunc = WatchModeCoroutine;
	}

    void Start() 
    {
        coord = defaultCoord;
    }

    void Update()
    {
        // 쿨타임 시간 흐른 만큼 계산
        attackCoolingTime += Time.deltaTime;
    }

    protected void OnEnable() 
    {
        // The plate material comes from the game mode: Stage_01 uses index 0, Stage_02 index 1,
        // Stage_03 index 2, and any other mode index 1. materialList therefore needs at least
        // three entries.
        if( Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01 ) {
            this.plateMeshRender.material = this.materialList[0];
        } else if( Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_02 ) {
            this.plateMeshRender.material = this.materialList[1];
        } else if( Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_03 ) {
            this.plateMeshRender.material = this.materialList[2];
        } else {
            this.plateMeshRender.material = this.materialList[1];
        }
        
        if( this.value < 0 ) {
            this.plateMeshRender.material.color = this.colorZombie;
        } else {
            this.plateMeshRender.material.color = this.colorTower;
        }

        if (CanAttack)
        {
            // The attack-speed aura is shown only on blocks that can attack, and only while the
            // skill is active.
            if( SceneSingleton<SkillManager>.Instance.IsAttakSpeedSkillEnabled ) {
                AttackSpeedUpEffect( true );
            } else {
                AttackSpeedUpEffect( false );
            }
        }

        // Watch mode is restarted on every enable, because OnDisable stops all coroutines.
        StartCoroutine(this.watchModeFunc.Method.Name);
    }
    private void OnDisable()
    {
        AttackSpeedUpEffect(false);
        DestoryTowerSleepEffect();

        StopCoroutine(nameof(ZombieMergeEffectCoroutine));
        StopAllCoroutines();
        // Resetting coord means the first SetCoord after the block is reused counts as a first
        // placement.
        coord = defaultCoord;
    }

    public void SetTowerData(TowerData towerData)
    {
        this.towerData = towerData;
        
        // Zeroing the cooldown means a newly assigned tower waits one full attack interval before
        // its first shot.
        lastAttackTime = 0;
        attackCoolingTime = 0;

        if ( attackerModel != null )
        {
            // 공격 어태처 검색 
            var attacker = attackerModel.GetComponent<Animator>();
            if (attacker != null)
            {
                attackAnimator = attacker;
                towerAnimationEvent = attackAnimator.GetComponent<TowerAnimationEvent>();
                if( towerAnimationEvent != null ) {
                    // Registering this block as listener is what makes the animation event call
                    // FireAnimationEffect. Shot checks this same field to decide whether to defer
                    // the bullet.
                    towerAnimationEvent.SetAnimationEventListener( this );
                }
            }
            // 바라보는 방향 설정
            attackerModel.transform.forward = Vector3.right;
        }
        // 수면 타워 슬립 이펙트 제거
        DestoryTowerSleepEffect();
    }

    public void InitZombieBlock() 
    {
        // Zombie blocks, which have negative values, start their Attack animation when
        // initialised. Any sleep effect left from a previous use is removed.
        if( this.value < 0 ) {
            if( attackAnimator != null ) {
                attackAnimator.Play("Attack");
            }
        }
        if( towerSleepEffectObject != null ) {
            GameObjectPool.Destroy( towerSleepEffectObject );
            towerSleepEffectObject = null;
        }
    }

    // 블록 좀 비 머지 이펙트 생성
    public void CreateZombieMergeEffect(int towerValue) 
    {
        // Stopping first means a second merge restarts the blink instead of running two blinks at
        // once.
        StopCoroutine(nameof(ZombieMergeEffectCoroutine));
        StartCoroutine(nameof(ZombieMergeEffectCoroutine), towerValue);
    }
    public void SetTowerSelectUI(bool enable) 
    {
        // Passing false restores the normal tint. Passing true switches to the darker disabled
        // tint of the block's kind.
        if( !enable ) {
            if( value < 0 ) {
                this.plateMeshRender.material.color = colorZombie;
            } else {
                this.plateMeshRender.material.color = colorTower;
            }
        } else {
              if( value < 0 ) {
                this.plateMeshRender.material.color = colorDisableZombie;
            } else {
                this.plateMeshRender.material.color = colorDisableTower;
            }
        }
    }
    /// <summary>
    /// The base blink runs 3 cycles of 0.1 s zombie colour then 0.1 s tower colour, 0.6 s in all,
    /// and ends on the tower colour. Subclasses override it.
    /// </summary>
    public virtual IEnumerator ZombieMergeEffectCoroutine(object obj)
    {
        // 머지 됐을때 이펙트는 일반 블록일 때만 활성화 하자.
        int towerValue = (int)obj;

        for( int i = 0; i < 3; i++ ) 
        {
            this.plateMeshRender.material.color = colorZombie;
            yield return new WaitForSeconds(0.1f);

            this.plateMeshRender.material.color = colorTower;
            yield return new WaitForSeconds(0.1f);
        }
        yield return null;
    }

    // 어태커 움직이기 
    public void MoveAttacker( Vector2 coord, Vector2 oldCoord ) {
		if (attackerModel == null || !isAttackerMovePosition)
		{
			return;
		}

		// 타일의 왼쪽하단
		Vector3 movePos;
		// The corner comes from the block's grid coordinate. With attackerMoveRadius 0.35, coord
		// (3, 0) has y < 2 and x >= 2, so the model goes to local (0.35, -0.001, 0.35). Coord (0,
		// 3) gives (-0.35, -0.001, -0.35).
		if (coord.y < 2)
		{
			if (coord.x < 2)
			{
				movePos = new Vector3(attackerMoveRadius, -0.001f, -attackerMoveRadius);
			}
			// 타일의 오른쪽하단
			else
			{
				movePos = new Vector3(attackerMoveRadius, -0.001f, attackerMoveRadius);
			}
		}
		else
		{

			// 타일의 왼쪽상단
			if (coord.x < 2)
			{
				movePos = new Vector3(-attackerMoveRadius, -0.001f, -attackerMoveRadius);
			}
			// 타일의 오른쪽상단
			else
			{
				movePos = new Vector3(-attackerMoveRadius, -0.001f, attackerMoveRadius);
			}
		}

		// On first placement the model jumps straight to its corner. Later moves animate only when
		// the corner actually changes, and watch and look are stopped so they don't fight the
		// move.
		if (oldCoord == defaultCoord)
		{
			attackerModel.transform.localPosition = movePos;
		}
		else if (attackerModel.transform.localPosition != movePos)
		{
			StopCoroutine(watchModeFunc.Method.Name);
            StopCoroutine( this.lookForwardFunc.Method.Name );
			StartCoroutine(nameof(MoveAttackerCoroutine), movePos);
            StartCoroutine( this.watchModeFunc.Method.Name );
		}
	}

    /// <summary>
    /// Returns false when the block cannot attack or the cooldown has not passed. Otherwise it
    /// returns true, even if the target was already killed and nothing was fired. The model turns
    /// toward the target on every call, including calls made during the cooldown.
    /// </summary>
    public bool Attack(Zombie targetZombie) 
    {
        // 블록이 공격 블록이 아닐 경우
        if( !CanAttack ) {
            return false;
        }
        // 공격 어태쳐 객체가 설정가능하면 바라보는 방향.
        Vector3 lookAtVector;

        if ( attackerModel != null)
        {
            StopCoroutine( this.watchModeFunc.Method.Name );
            StopCoroutine( this.lookForwardFunc.Method.Name );
           

            Debug.DrawRay(this.attackerModel.transform.position, targetZombie.characterModelBody.transform.position);
            lookAtVector = targetZombie.transform.position - transform.position;
            // Zeroing y keeps the turn horizontal. The look coroutine eases the facing over 0.1 s,
            // then watch mode is restarted.
            lookAtVector.y = 0;
            StartCoroutine( this.lookForwardFunc.Method.Name, new TransformData<Vector3>( this.attackerModel.transform.forward, lookAtVector, 0.1f, this.attackerModel ) );
            StartCoroutine( this.watchModeFunc.Method.Name);
        }

        // 공격 쿨타임이 지나지 않았으면 대기.
        var waitTime = towerData.AttackSpeed;
        // The cooldown threshold is the tower's AttackSpeed scaled by PassiveData.ATTACK_SPEED.
        // For example, an AttackSpeed of 1.0 with a scale of 0.8 fires once 0.8 s have built up.
        if (attackCoolingTime < waitTime*PassiveData.ATTACK_SPEED) 
        {
            return false;
        }
        // A killed target leaves the cooldown running, so the next live target can be shot without
        // waiting again.
        if (targetZombie.status != Zombie.EZombieStatus.Killed) // 타겟이 살아 있으면
        {
            // 공격 후 마무리는 정한 쿨타임 초기화.
            attackCoolingTime = 0;
            
            // 공격 실행
            Shot(targetZombie);
        }
       
        return true;
    }

    // 총알 생성타이밍은 애니메이션 이벤트 타이밍에.
    public void FireAnimationEffect() 
    {
        if( queueingTargetZombie != null ) {
            // The bullet is created only while the queued target's status equals the enum's
            // default value.
            if( queueingTargetZombie.status != default( Zombie.EZombieStatus ) ) {
                return;
            }
            var target = queueingTargetZombie;
            if( target != null ) {
                CreateBulletFromTower( target );
            }
        }
    }

    // 총알 생성
    void Shot( Zombie targetZombie ) 
    {
        var dir = targetZombie.transform.position - transform.position;
        // 적이 정해졌으면 타일은 해당 적을 바라본다.
        if( attackerModel != null ) 
        {
            // 바라보는 방향만(y) 바꿔준다. 
            attackerModel.transform.forward = dir.normalized;

            // 애니메이션이 있으면 애니메이션 실행.
            if( attackAnimator != null ) {
                // When an animation event listener exists, the target is stored and the bullet
                // comes later from FireAnimationEffect. Without one, the bullet is made now and
                // the animation only plays alongside it.
                if( towerAnimationEvent != null ) {
                    queueingTargetZombie = targetZombie;
                } else {
                    CreateBulletFromTower( targetZombie );
                }
                attackAnimator.Play("Attack");
            } 
            else 
            {
                CreateBulletFromTower( targetZombie );
            }
        } 
        else 
        {
            CreateBulletFromTower( targetZombie );
        }
    }
   
    public void CreateBulletFromTower( Zombie targetZombie ) 
    {
        // 총알 인스턴스 생성
        if( bulletPrefabSample == null ) {
            return;
        }
        // The bullet comes from the pool. BulletShotData gives it the target, this block and its
        // TowerData, and Bullet.Shot takes over from there.
        var bullet = GameObjectPool.Instantiate<Bullet>( bulletPrefabSample.gameObject );
        var bulletShotData = new BulletShotData();
        bulletShotData.target = targetZombie;
        bulletShotData.tower = this;
        bulletShotData.towerData = towerData;
        bullet.Shot(bulletShotData);
    }
    
    public void CreateTowerSleepEffect() 
    {
        // Only one sleep effect object is kept per block, so repeated calls just reposition it.
        if( towerSleepEffectObject == null ) {
            var obj = SceneSingleton<EffectManager>.Instance.TowerSleepEffect( gameObject.transform.position );
            if( obj == null ) {
                return;
            }
            towerSleepEffectObject = obj;
        }

        if( towerSleepEffectPoint != null ) {
            towerSleepEffectObject.transform.position = towerSleepEffectPoint.transform.position;
        } else {
            towerSleepEffectObject.transform.position = gameObject.transform.position;
            // Without a marker point, the effect is placed at the block and then raised 1.75 on y.
            towerSleepEffectObject.transform.localPosition += new Vector3( 0.0f, 1.75f, 0.0f );
        }
        // 이펙트 방향 타워방향으로 고정.
        towerSleepEffectObject.transform.forward = Vector3.right;
    }
    public void DestoryTowerSleepEffect() 
    {
        if( towerSleepEffectObject != null ) {
            GameObjectPool.Destroy( towerSleepEffectObject );
            towerSleepEffectObject = null;
        }
    }
    public void AttackSpeedUpEffect( bool enable ) 
    {
        // Nothing happens if no EffectManager exists in the scene.
        if( SceneSingleton<EffectManager>.Instance == null ) {
            return;
        }

        if( enable ) {
            // A missing or inactive effect is replaced by a new pooled instance parented to the
            // block at its origin, not reactivated. An inactive block gets none.
            if( attackSpeedUpEffect == null || attackSpeedUpEffect.activeSelf == false ) {
                if( gameObject.activeSelf == false ) { 
                    return;
                }
                attackSpeedUpEffect = GameObjectPool.Instantiate( SceneSingleton<EffectManager>.Instance.attackSpeedEffectPrefab.gameObject );
                attackSpeedUpEffect.transform.parent = transform;
                attackSpeedUpEffect.transform.localPosition = Vector3.zero;
            }  
            attackSpeedUpEffect.SetActive( enable );
        } else if( attackSpeedUpEffect != null ){          
            attackSpeedUpEffect.SetActive( enable );
        }
    }

    public void SetCoord(Vector2 coord)
    {
        // The old coordinate is passed on so MoveAttacker can tell a first placement from a move.
        var oldCoord = this.coord;
        this.coord = coord;
        MoveAttacker(coord, oldCoord);
    }



    // 주위 몇 초 걸쳐 두리번 거리는 연출
    private System.Func<IEnumerator> watchModeFunc;

    IEnumerator WatchModeCoroutine()
    {
        // 잠깐 대기 했다가 두리번거리는 모션 수행
        if( attackerModel == null || isAttackerUseWatchMode == false ) {
            yield break;
        }
        // After a 2 s pause, the loop keeps choosing a random horizontal direction and eases
        // toward it over 4 to 5 s. It then waits that long before choosing again, until the
        // coroutine is stopped.
        yield return new WaitForSeconds(2);

        while( true )
        {
            var nextLookatPos = new Vector3(Random.Range(-10f, 10f), 0, Random.Range(-10f, 10f));
            nextLookatPos.Normalize();
            var moveLookatPosSpeed = Random.Range(4.0f, 5.0f);

            // 타일이 목표를 바라본다.
            StartCoroutine(lookForwardFunc.Method.Name, new TransformData<Vector3>(attackerModel.transform.forward, nextLookatPos, moveLookatPosSpeed, attackerModel));
            yield return new WaitForSeconds(moveLookatPosSpeed);
        }
    }



    private IEnumerator MoveAttackerCoroutine(object targetPos)
    {
        if (isAttackerMovePosition)
        {
            // StartCoroutine runs this body up to its first yield at once. These stops therefore
            // happen before MoveAttacker restarts watch mode, and the new watch run starts its 2 s
            // wait during the 0.4 s move.
            StopCoroutine(watchModeFunc.Method.Name);
            StopCoroutine( this.lookForwardFunc.Method.Name );

            var effector = attackerModel.GetComponent<TransformBehaviour>();
            var tp = (Vector3)targetPos;
            var lookAtVec = tp - attackerModel.transform.localPosition;
            attackerModel.transform.forward = lookAtVec.normalized;
            attackAnimator.Play("Run");

            // The linear local move lasts 0.4 s to match the wait below. Setting the position
            // afterwards puts the model exactly on target whatever the tween reached.
            var data = TransformData<Vector3>.Init(attackerModel.transform.localPosition, tp, 0.4f, TransformMethod.Linear);
            effector.PlayAnimation(effector.moveLocalFunc, data);

            yield return new WaitForSeconds(0.4f);
            attackerModel.gameObject.transform.localPosition = tp;       

            attackAnimator.Play("Idle");
        }
        yield break;
    }

}

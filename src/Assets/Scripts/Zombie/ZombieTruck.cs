/*
 * Moves a zombie truck in along waypoint paths, opens its doors for a wave and drives it out
 * afterwards, posting a notification at each stage. A static list of all trucks works as a queue.
 * Only the truck at its head may move in, and a truck that moves out from the head is sent to the
 * back. Notification handlers drive the cycle: the timer starts the move-in at five seconds or
 * less, wave start opens the doors, and wave finish starts the move-out. Each frame, Update
 * measures the truck's movement to turn it toward its heading and to set the animator's speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum ETruckState
{
    MoveIn = 1,
    Wait , 
    MoveOut
}

public class ZombieTruck : MonoBehaviour
{
    /// <summary>
    /// Trucks are added in Awake order and removed in OnDestroy. Index 0 is the only truck allowed
    /// to start a move-in.
    /// </summary>
    private static List< ZombieTruck >  zombieTruckList = new List< ZombieTruck >();
    public Animator animator;
    public GameObject doorL;
    public GameObject doorR;
    public List<ParticleSystem> particles;

    public Vector3 lastPosition;
    public Vector3 deltaPosition;
    public Vector3 lastDeltaPosition;
    public float velocity;
    public float lastVelocity;

    public bool canRotate = true;
    public float tRotationScale = 0.1f;
    /// <summary>
    /// Set when a move-in starts and cleared only when a move-out completes. While it is true, the
    /// timer handler starts no new move-in and the wave handlers act on this truck.
    /// </summary>
    private bool isTruckMoved = false;
    private TransformBehaviour tb;

    public TransformMethod tm;
    /// <summary>
    /// World units per second along each waypoint segment, so a 4.2-unit segment takes 4.2 / 2.1 =
    /// 2 seconds.
    /// </summary>
    private float truckSpeed = 2.1f;
    
    void Awake()
    {
        zombieTruckList.Add( this );

        if ( SceneSingleton<NotificationCenter>.Instance != null )
        {
            var notiCenter = SceneSingleton<NotificationCenter>.Instance;
            notiCenter.AddObserver( On_ZombiekManager_ZombieWave_Start , Message.ZombieManager_ZombieWave_Start , null );
            notiCenter.AddObserver( On_ZombiekManager_ZombieWave_Finish , Message.ZombieManager_ZombieWave_Finish , null );
            notiCenter.AddObserver( On_GameManager_UpdateTimer , Message.GameManager_UpdateTimer , null );
        }

        tb = TransformBehaviour.GetTransformBehaviour( gameObject );
    }

    void OnEnable()
    {
        // Seeds lastPosition so the first Update does not measure a jump from an old position.
        lastPosition = this.transform.position;
        MoveIn();
    }

    void OnDestroy()
    {
        if ( SceneSingleton<NotificationCenter>.Instance != null )
        {
            var notiCenter = SceneSingleton<NotificationCenter>.Instance;
            notiCenter.RemoveObserver( On_ZombiekManager_ZombieWave_Start );
            notiCenter.RemoveObserver( On_ZombiekManager_ZombieWave_Finish );
            notiCenter.RemoveObserver( On_GameManager_UpdateTimer );
        }
        
        zombieTruckList.Remove( this );
    }

    void Update()
    {
        // Velocity is the distance moved this frame and is not scaled by deltaTime.
        deltaPosition = this.transform.position - lastPosition;
        velocity = deltaPosition.magnitude;
        lastPosition = this.transform.position;
        lastVelocity = velocity;
        // Normalizing after velocity is taken leaves a magnitude of 1 when the truck moved and 0
        // when it did not.
        deltaPosition.Normalize();

        // A rotation starts only when the heading changes. The running look-forward coroutine is
        // first stopped by its method name, so two rotations never overlap.
        if ( deltaPosition.magnitude > 0f
            && canRotate
            && lastDeltaPosition != deltaPosition )
        {
            tb.StopCoroutine( tb.lookForwardFunc.Method.Name );
            tb.PlayAnimation( tb.lookForwardFunc,
                                new TransformData<Vector3>( transform.forward , 
                                                            deltaPosition , 
                                                            tRotationScale , 
                                                            tm ) );
            lastDeltaPosition = deltaPosition;
        }

        animator.SetFloat("MoveSpeed",velocity);
    }

    public void MoveIn()
    {
        // Trucks other than the head of the shared list ignore this call.
        if ( zombieTruckList[0] == this )
        {
            StartCoroutine( nameof(MoveInCoroutine) );
        }
    }

    public void MoveOut()
    {
        StartCoroutine( nameof(MoveOutCoroutine) );
    }

    public void OpenDoor(bool door)
    {
        animator.SetBool("OpenDoors",door);

        // ZombieTruck_OpenDoor is posted for closing as well as opening, with this truck stored
        // under "zombieTruck".
        Dictionary< string , object > param = new Dictionary<string, object>();
        param.Add( "zombieTruck" , this );
        SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.ZombieTruck_OpenDoor , param );
    }

    void SetParticleEmittion(bool enable)
    {
        foreach(var particle in particles)
        {
            var emission = particle.emission;
            emission.enabled = enable;
        }
    }

    IEnumerator MoveInCoroutine()
    {
        // StartCoroutine runs up to the first yield at once, so the flag is already true when
        // MoveIn returns.
        isTruckMoved = true;

        yield return null;

        canRotate = true;
        OpenDoor(false);

        MoveWay truckMoveIn = MoveWay.Get("TruckMoveIn");
        MoveWay truckMoveBack = MoveWay.Get("TruckMoveBack");

        // If either path is missing, the coroutine ends with the doors closed and isTruckMoved
        // still true.
        if ( truckMoveIn == null )
            yield break;

        if ( truckMoveBack == null )
            yield break;

        Dictionary< string , object > param = new Dictionary<string, object>();
        param.Add( "zombieTruck" , this );
        SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.ZombieTruck_MoveIn_Start , param );
        string moveWayName = nameof(MoveWayCoroutine);
        yield return StartCoroutine( moveWayName , truckMoveIn );
        // Rotation is off for the backing leg, so the truck keeps its facing instead of turning
        // toward its reverse motion.
        canRotate = false;
        yield return new WaitForSeconds(0.2f);
        yield return StartCoroutine( moveWayName , truckMoveBack );
        SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.ZombieTruck_MoveIn_Finish , param );
        canRotate = true;
    }

    IEnumerator MoveOutCoroutine()
    {
        MoveWay truckMoveWay = MoveWay.Get("TruckMoveOut");
        // Moving this truck from the head to the tail makes the next truck in the list the one
        // allowed to move in.
        if ( zombieTruckList[0] == this )
        {
            zombieTruckList.RemoveAt(0);
            zombieTruckList.Add( this );
        }

        OpenDoor(false);

        if ( truckMoveWay == null )
            yield break;
        
        yield return new WaitForSeconds(0.5f);
        Dictionary< string , object > param = new Dictionary<string, object>();
        param.Add( "zombieTruck" , this );
        SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.ZombieTruck_MoveOut_Start , param );
        yield return StartCoroutine( nameof(MoveWayCoroutine) , truckMoveWay );
        SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.ZombieTruck_MoveOut_Finish , param );
        isTruckMoved = false;
    }

    /// <summary>
    /// The MoveWay's children are ordered waypoints, and each neighbouring pair is one linear
    /// segment. With n children there are n - 1 segments, so fewer than two children only toggles
    /// the particles.
    /// </summary>
    IEnumerator MoveWayCoroutine( object obj )
    {
        MoveWay truckWay = ( MoveWay )obj;
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour( gameObject );
        
        if ( truckWay == null )
        {
            Debug.LogError("truckWay == null  ");
            yield break;
        }
        GameObject wayObj = truckWay.gameObject;

        SetParticleEmittion(true);
        for ( int i = 0 ; i < wayObj.transform.childCount - 1 ; i++ )
        {
            Transform trA = wayObj.transform.GetChild(i);
            Transform trB = wayObj.transform.GetChild(i+1);
            Vector3 direction = trB.position - trA.position;
            float totalTime = direction.magnitude / truckSpeed;
            TransformData< Vector3 > data = 
                TransformData< Vector3 >.Init( trA.position , trB.position , totalTime , TransformMethod.Linear );
            tb.PlayAnimation( tb.moveWorldFunc , data );
            // Waits out the segment's duration, scaled by the TransformBehaviour's TimeScale,
            // before starting the next segment.
            float t = 0;
            while( t < totalTime )
            {
                t += Time.deltaTime * tb.TimeScale;
                yield return null;
            }
        }
        SetParticleEmittion(false);
    }

    void On_ZombiekManager_ZombieWave_Start( Notification notification )
    {
        if ( isTruckMoved )
        {
            OpenDoor(true);
        }
    }

    void On_ZombiekManager_ZombieWave_Finish( Notification notification )
    {
        if ( isTruckMoved )
        {
            MoveOut();
        }
    }
    
    void On_GameManager_UpdateTimer( Notification notification )
    {
        // The boxed userInfo value is unboxed as int.
        int remainTime = (int)notification.userInfo["remainTime"];
        if ( remainTime <= 5f && !isTruckMoved )
            MoveIn();
    }
}

/*
 * Drives an NPC through an endless random cycle of idle, look-around and small wander animations.
 * PlayAnimation picks an action and starts its coroutine. Each coroutine plays its clip, waits,
 * then calls PlayAnimation again, so a single call keeps the cycle running. SetCoord stops these
 * coroutines by name and records the grid coordinate. Moves tween the transform through the
 * inherited PlayAnimation overload.
 */
using System; 
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 

public class Npc : TransformBehaviour
    { 
    public enum ENpcAction 
        {
        LookAround = 0, 
        Move = 1, 
        Idle = 2, 
        }

    [SerializeField]
    ENpcAction action; 
    [SerializeField] 
    Vector2 coord;

    public Vector2 Coord { 
        get { return coord; } 
        }

    public Animator animator;

    void Start()
        { 
        } 
    void Update()
        {
        }

    public void SetCoord(int col, int row)
        {
        // Coroutines started by string name are stopped by the same name, which ends the random
        // cycle until PlayAnimation is called again.
        StopCoroutine("StartNpcOutsideMoveAnimation");
        StopCoroutine("StartMoveAnimation");
        StopCoroutine("StartLookAroundAnimation");
        StopCoroutine("StartIdleAnimation");
        coord = new Vector2(col, row);
        } 
    public void PlayAnimation()
        {
        // The int overload excludes the upper bound, so the values 0 to 2 give each of the three
        // actions an equal chance.
        action = (ENpcAction)UnityEngine.Random.Range(0, 3);
        // Each axis offset falls within plus or minus 0.15, so a wander step is at most about 0.21
        // units.
        float da = 0.15f; 
        if (action == ENpcAction.Move)
            {
            float dx = UnityEngine.Random.Range(-da, da); 
            float dz = UnityEngine.Random.Range(-da, da); 
            Vector3 movePos = gameObject.transform.position + new Vector3(dx, 0, dz);
            StartCoroutine("StartNpcOutsideMoveAnimation", movePos); 
            }
        else if (action == ENpcAction.LookAround)
            {
            StartCoroutine("StartLookAroundAnimation"); 
            }
        else if (action == ENpcAction.Idle)
            {
            StartCoroutine("StartIdleAnimation");
            } 
        }

    IEnumerator StartNpcOutsideMoveAnimation(object obj)
        { 
        Vector3 dest = (Vector3)obj; 
        if (animator != null) 
            {
            animator.Play("Walk"); 
            } 

        float speed = 3.0f; 
        float distance = Vector3.Distance(dest, gameObject.transform.position); 
        Vector3 dir = dest - gameObject.transform.position; 
        gameObject.transform.forward = dir.normalized; 
        // Duration grows with distance at 3 seconds per unit, so a 0.2-unit step takes 0.6
        // seconds.
        float duration = speed * distance;

        var destData = TransformData<Vector3>.Init(gameObject.transform.position, dest, duration, TransformMethod.Linear);
        PlayAnimation(moveWorldFunc, destData);

        // Waits for the tween to finish before choosing the next action, so moves don't overlap.
        yield return new WaitForSeconds(duration);

        PlayAnimation();
        yield return null; 
        }


    IEnumerator StartMoveAnimation(object obj)
        {
        Vector2 coord = (Vector2)obj;
        if (animator != null)
            {
            animator.Play("Walk");
            }

        GameObject objCoord = SceneSingleton<NpcManager>.Instance.GetRoadPointObject(coord); 
        if (objCoord == null)
            {
            Debug.LogError("targetRoadPoint is null coord -> " + coord); 
            } 

        float speed = 3.0f;
        // This distance is measured in grid coordinates rather than world units, so each grid step
        // takes 3 seconds.
        float distance = Vector2.Distance(coord, this.coord);

        Vector3 dir = objCoord.transform.position - transform.position;
        gameObject.transform.forward = dir.normalized;
        float duration = speed * distance;

        var destData = TransformData<Vector3>.Init(gameObject.transform.position, objCoord.transform.position, duration, TransformMethod.Linear);
        PlayAnimation(moveWorldFunc, destData);

        yield return new WaitForSeconds(duration);

        // The stored coordinate changes only after the walk has finished.
        this.coord = coord;
        PlayAnimation();
        yield return null;
        }


    IEnumerator StartLookAroundAnimation()
        {
        if (animator != null)
            {
            animator.Play("LookAround");
            }

        float duration = 5.0f;
        yield return new WaitForSeconds(duration);

        PlayAnimation();
        yield return null;
        }

    IEnumerator StartIdleAnimation()
        {
        if (animator != null)
            {
            animator.Play("Idle");
            }

        float duration = 1.0f;
        yield return new WaitForSeconds(duration);

        PlayAnimation();
        yield return null;
        } 
    }

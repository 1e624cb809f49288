/*
 * Plays a scripted scene each time this object is enabled. A giant zombie is placed on the first
 * child of waypoint and walks to each following child in order. At each child whose name contains
 * "[Attack]", it uses the next entry of coordsList to destroy that tile's block. isAnimationEnd
 * turns true after the last child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CinemaActor : MonoBehaviour {

    public Zombie giantZombie;
    public GameObject waypoint;

    /// <summary>
    /// One entry is used per "[Attack]" waypoint, in order, so the list needs at least as many
    /// entries as there are attack waypoints.
    /// </summary>
    public List<Vector2> coordsList;

    int attackIndex;

    public bool isAnimationEnd;

    void OnEnable ()
    {
        attackIndex = 0;
        isAnimationEnd = false;
        // The waypoint object is hidden; its child transforms are still read for positions.
        waypoint.SetActive(false);
        StartCoroutine(CinemaCoroutine());
    }

    float GetTime (Vector3 startPos, Vector3 targetPos, float moveSpeed)
    {
        float distance = Vector3.Distance(targetPos, startPos);
        // Travel time is distance over speed, e.g. 10 units at speed 2 takes 5 seconds.
        return distance / moveSpeed;
    }

    /// <summary>
    /// 웨이포인트를 따라 이동하며 블럭 파괴
    /// </summary>
    /// <returns></returns>
    IEnumerator DestroyBuildingCoroutine()
    {
        var aniController = giantZombie.GetComponent<ZombieAnimationController>();
        var tb = TransformBehaviour.GetTransformBehaviour(giantZombie.gameObject);

        var targetWayPoint = waypoint.transform.GetChild(0);

        // 좀비의 위치를 포인트마다 이동 시킴
        giantZombie.transform.position = targetWayPoint.position;

        yield return null;

        // 무조건 시작 지점부터 이동해야 한다.
        for (int i = 1; i < waypoint.transform.childCount; i ++)
        {
            targetWayPoint = waypoint.transform.GetChild(i);
            float time = GetTime(giantZombie.transform.position, targetWayPoint.position, aniController.moveSpeed);
            // 좀비의 위치를 포인트마다 이동 시킴
            tb.PlayAnimation(tb.moveWorldFunc, new TransformData<Vector3>(giantZombie.transform.position, targetWayPoint.position, time));

            // Waits for the full tween time so the next leg starts from the reached point.
            yield return new WaitForSeconds(time);

            // attack 이름이 있으면 공격 모션을 실행 시킴
            if (targetWayPoint.name.Contains("[Attack]"))
            {
                // 공격할 블럭이 있으면 그곳으로 공격
                var coords = coordsList[attackIndex];
                var tile = SceneSingleton<TileManager>.Instance.GetTile(coords);

                // The attack plays only when the tile exists, holds a block and the block's value
                // is above zero.
                if (tile != null && !tile.IsEmpty() && tile.CurrentBlock.Value > 0)
                {
                    giantZombie.animator.Play("Attack");
                    yield return new WaitForSeconds(1f);

                    // 블럭 파괴
                    var block = tile.CurrentBlock;
                    SceneSingleton<EffectManager>.Instance.BlockDestroyEffect(tile.transform.position, block.Value);
                    GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);
                    GameObjectPool.Destroy(block.gameObject);
                    tile.MakeEmpty();
                    yield return new WaitForSeconds(0.5f);
                }

                // The index advances even when nothing was attacked, so coordinates stay paired
                // with their attack waypoints.
                attackIndex++;
            }
        }

        isAnimationEnd = true;
    }

    IEnumerator CinemaCoroutine()
    {
        yield return StartCoroutine(DestroyBuildingCoroutine());
    }
}

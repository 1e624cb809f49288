/*
 * Fires a missile from a tower to its shot target as a coroutine, then deals damage and removes
 * the bullet. Flight time is fixed at launch from the distance to the target's body and
 * bulletSpeed. Each frame, two curves turn elapsed progress into separate horizontal and vertical
 * fractions of the way to the target's current model position, so the path bends and follows a
 * moving target. After landing it plays an explosion, calls MakeDamage, hides the mesh, waits 0.5
 * seconds and calls DestoryBullet.
 */
using System.Collections;
using UnityEngine;

public class BulletMissile : Bullet
{
    /// <summary>
    /// Maps flight progress to the horizontal fraction of the way to the target; it is read with
    /// LerpUnclamped, so values outside 0..1 overshoot or fall short of the line.
    /// </summary>
    public AnimationCurve curveXZ;

    public AnimationCurve curveY;

    public MeshRenderer meshRenderer;

    /// <summary>
    /// Shows the mesh again after the end of the previous flight hid it.
    /// </summary>
    private void OnEnable()
    {
        if (meshRenderer != null)
        {
            meshRenderer.enabled = true;
        }
    }

    public override IEnumerator ShotBulletCoroutine()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotMissile);
        float moveSpeed = 0.8f;
        transform.parent = SceneSingleton<BlockManager>.Instance.blockParent.transform;
        transform.localScale = Vector3.one;

        if (shotData.tower.attackStartPoint != null)
        {
            transform.position = shotData.tower.attackStartPoint.transform.position;
        }
        else
        {
            transform.position = shotData.tower.gameObject.transform.position;
        }

        // 총알 초기좌표 고정
        var destDir = ((shotData.target.characterModelBody.transform.position - transform.position));
        var timer = 0.0f;
        // For example, 10 units at bulletSpeed 5 gives a 2 second flight, and a moving target does
        // not change it.
        var destIsTime = destDir.magnitude / bulletSpeed;
        var sPosition = transform.position;
        var prePos   = Vector3.zero;
        transform.forward = Vector3.up;

        var prevPos = transform.position;
        var prevTimer = 0.0f;

        meshRenderer.enabled = true;

        while (timer < destIsTime)
        {
            timer += Time.deltaTime;

            prevTimer = timer + 0.1f;
            
            var per = timer    / destIsTime;
            var prePer = prevTimer / destIsTime;

            var perY = curveY.Evaluate(per);
            var prePerY = curveY.Evaluate(prePer);

            var perXZ = curveXZ.Evaluate(per);
            var prePerXZ = curveXZ.Evaluate(prePer);

            // Read every frame, so the missile ends at wherever the target's model now stands.
            prePos = shotData.target.characterModel.transform.position;
            var aPos = Vector3.LerpUnclamped(sPosition, prePos, perXZ);
            var bPos = Vector3.LerpUnclamped(sPosition, prePos, perY);
                        
            var cPos = Vector3.LerpUnclamped(sPosition, prePos, prePerXZ);
            var dPos = Vector3.LerpUnclamped(sPosition, prePos, prePerY);
            // Y는 bPos만
            aPos.y = bPos.y;
            cPos.y = dPos.y;

            transform.position = aPos;
            transform.forward  = transform.position - prevPos;
            prevPos = transform.position;
            transform.forward = cPos - aPos;
            yield return null;
        }

        SceneSingleton<EffectManager>.Instance.MissileExplosionEffect(shotData.target.characterModelBody.transform.position);
        MakeDamage();

        if(meshRenderer != null)
        {
            meshRenderer.enabled = false;
        }
        transform.forward = Vector3.down;
        // The hidden missile stays for 0.5 seconds before DestoryBullet.
        yield return new WaitForSeconds(0.5f);

        DestoryBullet();
    }

}

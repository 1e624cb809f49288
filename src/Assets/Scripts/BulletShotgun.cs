/*
 * Fires a shotgun bullet from a tower to its shot target as a coroutine. It aims along the line to
 * the target's body, plays a muzzle effect, then slides straight toward the target's current model
 * position over a flight time fixed at launch. On arrival it plays hit and explosion effects,
 * calls MakeDamage, waits 0.2 seconds, moves under the root and destroys the bullet.
 */
using System.Collections;
using UnityEngine;

public class BulletShotgun : Bullet
{
    public GameObject flare;

    public override IEnumerator ShotBulletCoroutine()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotShotgun);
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
        var destDir = (shotData.target.characterModelBody.transform.position - transform.position);
        transform.forward = destDir.normalized;
        SceneSingleton<EffectManager>.Instance.RiffleShotEffect(transform.position, transform.forward);

        var timer = 0.0f;
        // The flight time comes from the distance at launch, so a moving target changes the end
        // point but not the duration.
        var destIsTime = destDir.magnitude / bulletSpeed;
        var sPosition = transform.position;
        var prePos   = Vector3.zero;

        while (timer < destIsTime)
        {
            timer += Time.deltaTime;
            var per = timer / destIsTime;
            prePos = shotData.target.characterModel.transform.position;
            // Lerp clamps per at 1, so the bullet does not pass the target even when the last
            // frame pushes timer beyond destIsTime.
            var dPos = Vector3.Lerp(sPosition, prePos, per);

            transform.position = dPos;
            transform.forward  = prePos - sPosition;
            yield return null;
        }

        SceneSingleton<EffectManager>.Instance.BulletDamageEffect(transform.position);
        SceneSingleton<EffectManager>.Instance.ShotgunExplosionEffect(transform.position);

        MakeDamage();

        // A short pause after damage, before the bullet is moved to the root and destroyed.
        yield return new WaitForSeconds(0.2f);

        transform.parent = transform.root;
        DestoryBullet();
    }
}

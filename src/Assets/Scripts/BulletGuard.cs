/*
 * Fires a rifle bullet from a tower straight toward its target, with a muzzle effect at launch.
 * Each frame the bullet is moved toward the target model's current position. After distance over
 * bulletSpeed seconds, the hit effect plays, damage applies and the bullet is destroyed at once.
 */
using UnityEngine;
using System.Collections;

public class BulletGuard : Bullet
{
    public override IEnumerator ShotBulletCoroutine()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotRiffle);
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
        Vector3 dir = shotData.target.characterModelBody.transform.position - gameObject.transform.position;
        gameObject.transform.forward = dir.normalized;
        SceneSingleton<EffectManager>.Instance.RiffleShotEffect(gameObject.transform.position, gameObject.transform.forward);
        Vector3 current = gameObject.transform.position;
        var next = Vector3.zero;
        float ptime = 0f;
        // Flight time is fixed at launch from the distance to the body: 8 units at bulletSpeed 16
        // gives 0.5 s.
        var etime = dir.magnitude / bulletSpeed;

        while (ptime < etime)
        {
            ptime += Time.deltaTime;
            float t = ptime / etime;
            next = shotData.target.characterModel.transform.position;

            Vector3 pos = Vector3.Lerp(current, next, t);
            transform.position = pos;
            yield return null;
        }
        SceneSingleton<EffectManager>.Instance.BulletDamageEffect(transform.position);
        MakeDamage();
        DestoryBullet();
    }
}

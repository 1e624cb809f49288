/*
 * A homing rifle bullet that plays the rifle sound and muzzle effects at the firing point. Each
 * frame it lerps from that fixed start to the target's current model body position, over a time
 * equal to the starting distance divided by bulletSpeed. At impact it spawns a hit effect, applies
 * damage and is pooled at once, with no delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletBalkan : Bullet 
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

        var dir = shotData.target.characterModelBody.transform.position - gameObject.transform.position;
        gameObject.transform.forward = dir.normalized;

        // Muzzle flash and smoke are placed after the bullet has been moved to its start point and
        // turned toward the target.
        SceneSingleton<EffectManager>.Instance.RiffleShotEffect(gameObject.transform.position, gameObject.transform.forward);
        SceneSingleton<EffectManager>.Instance.GunSmokeEffect(gameObject.transform.position);

        var distance = dir.magnitude;
        var animationDuration = distance / bulletSpeed;
        var animationTime = 0f;
        float lerpValue = 0f;
        var startPosition = gameObject.transform.position;
        var destination = Vector3.zero;
        var targetPosition = Vector3.zero;

        while (animationTime < animationDuration)
        {
            animationTime += Time.deltaTime;
            lerpValue = animationTime / animationDuration;

            destination = shotData.target.characterModelBody.transform.position;

            targetPosition = Vector3.Lerp(startPosition, destination, lerpValue);

            transform.position = targetPosition;
            // Facing follows the start-to-target line, not the frame's movement. If the starting
            // distance is zero, the loop is skipped and damage lands immediately.
            transform.forward = destination - startPosition;

            yield return null;
        }

        SceneSingleton<EffectManager>.Instance.BulletDamageEffect(transform.position);

        MakeDamage();
        DestoryBullet();
    }
}

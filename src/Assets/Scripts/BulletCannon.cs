/*
 * Flies a cannonball from a tower to its target along a curved path, then explodes and damages it.
 * ShotBulletCoroutine places the ball at the tower's attack start point, or at the tower itself,
 * and steps it each frame until a flight time of distance over bulletSpeed has passed, re-reading
 * the target's position every frame.
 */
using UnityEngine;
using System.Collections;

public class BulletCannon : Bullet
{
    public AnimationCurve curve;
    public ParticleSystem smokeParticleSystem;
    public GameObject cannonBall;

    public override IEnumerator ShotBulletCoroutine()
    {
        cannonBall.SetActive(true);
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotCannon);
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

        float progress = 0;
        // Flight time in seconds: 10 units at bulletSpeed 20 gives 0.5 s. The distance is fixed at
        // launch, even if the target moves.
        float ptime = dir.magnitude / bulletSpeed;
        var startPosition = gameObject.transform.position;
        var next = Vector3.zero;
        SceneSingleton<EffectManager>.Instance.RiffleShotEffect(gameObject.transform.position, gameObject.transform.forward);
        var emission = smokeParticleSystem.emission;
        emission.enabled = true;
        while(progress < ptime)
        {
            progress += Time.deltaTime;
            float t = progress / ptime;
            float h = curve.Evaluate(t);
            next = shotData.target.characterModel.transform.position;
            Vector3 p1 = Vector3.Lerp(startPosition, next, t);
            Vector3 p2 = Vector3.LerpUnclamped(startPosition, next, h);
            // Ground position moves linearly, and Lerp clamps t so the last frame lands on the
            // target. Height follows the curve instead: start y 2, target y 0 and h 0.25 give y
            // 1.5.
            p1.y = p2.y;

            transform.position = p1;
            transform.forward = next - startPosition;
            yield return null;
        }
        SceneSingleton<EffectManager>.Instance.CannonExplosionEffect(shotData.target.characterModelBody.transform.position);
        MakeDamage();
        
        cannonBall.SetActive(false);
        emission.enabled = false;
        // Waits before destroying so the smoke already emitted can linger after the ball is
        // hidden.
        yield return new WaitForSeconds(1f);
        DestoryBullet();
    }
}

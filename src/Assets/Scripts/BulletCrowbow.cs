/*
 * Fires a crossbow bolt that travels in a straight line to the target's body and hits it after a
 * flight time of distance over bulletSpeed. The trail's local offset is captured in Awake and
 * restored whenever the object is enabled or disabled, so each shot's trail starts from the same
 * spot.
 */
using UnityEngine;
using System.Collections;

public class BulletCrowbow : Bullet
{
    public TrailRenderer trail;
    private Vector3 trailOriginPosition = Vector3.zero;

    private void Awake()
    {
        trailOriginPosition = trail.transform.localPosition;
    }

    private void OnEnable()
    {
        trail.transform.localPosition = trailOriginPosition;
    }

    private void OnDisable()
    {
        trail.transform.localPosition = trailOriginPosition;
    }

    private IEnumerator TrailCoroutine(object obj)
    {
        Vector3 targetPosition = (Vector3)obj;
        trail.transform.position = targetPosition;
        yield return null;
    }

    public override IEnumerator ShotBulletCoroutine()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotCrossbow);
        // Overwritten below by the distance-based flight time.
        float ptime = 0.2f;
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
        ptime = dir.magnitude / bulletSpeed;
        float progress = 0;
        float endProgress = ptime;
        var startPosition = gameObject.transform.position;
        var next = Vector3.zero;
        // The start position is captured before this reparenting. Once the loop ends, the bolt
        // therefore keeps moving with the target during the trailing wait.
        gameObject.transform.parent = shotData.target.transform;
        // Clears trail points recorded while the bolt was being placed at the start point.
        trail.Clear();
        while (progress < endProgress)
        {
            progress += Time.deltaTime;
            float t = progress / endProgress;
            next = shotData.target.characterModelBody.transform.position;
            Vector3 p1 = Vector3.Lerp(startPosition, next, t);
            transform.position = p1;
            gameObject.transform.forward = next - startPosition;


            yield return null;
        }
        MakeDamage();
        SceneSingleton<EffectManager>.Instance.BulletDamageEffect(transform.position);
        // Started by name, so the method name must match. The trail's current world position is
        // boxed and written back once.
        StartCoroutine("TrailCoroutine", trail.transform.position);
        yield return new WaitForSeconds(0.5f);
        trail.Clear();
        DestoryBullet();
    }
}

/*
 * Draws a laser beam from the tower's attack start point to the target's body for a fixed 0.2 s,
 * then damages the target once and hides the beam. The line's end and the end light follow the
 * target every frame. Unlike the projectile bullets, it always uses attackStartPoint, with no
 * fallback to the tower itself.
 */
using UnityEngine;
using System.Collections;

public class BulletLaser : Bullet
{
    public LineRenderer lineRenderer;

    public Light startLight;
    public Light endLight;

    private IEnumerable LineRendererCoroutine()
    {
        lineRenderer.SetPosition(0, shotData.tower.attackStartPoint.transform.position);

        while (true)
        {
            lineRenderer.SetPosition(1, shotData.target.transform.position);
            yield return null;
        }
    }

    public override IEnumerator ShotBulletCoroutine()
    {
        lineRenderer.enabled = true;
        startLight.gameObject.SetActive(true);
        endLight.gameObject.SetActive(true);
        lineRenderer.SetPosition(0, shotData.tower.attackStartPoint.transform.position);
        startLight.transform.position = shotData.tower.attackStartPoint.transform.position;

        float progress = 0;
        float time = 0.2f;

        while (progress < time)
        {
            progress += Time.deltaTime;
            var next = shotData.target.characterModelBody.transform.position;
            var dir = shotData.tower.attackStartPoint.transform.position - next;
            dir.Normalize();
            // Pulls the end light 0.25 units back toward the tower: a target 10 units away puts it
            // 9.75 units from the start point.
            dir *= 0.25f;
            lineRenderer.SetPosition(1, next);
            endLight.transform.position = next + dir;
            yield return null;
        }
        MakeDamage();
        lineRenderer.enabled = false;
        startLight.gameObject.SetActive(false);
        endLight.gameObject.SetActive(false);
        SceneSingleton<EffectManager>.Instance.LaserSmokeParticleEffect(shotData.target.transform.position);
        DestoryBullet();
    }
}

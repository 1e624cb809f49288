/*
 * An axe projectile that homes on the target's model body, hides its mesh and animator at impact,
 * and pins its trail renderer at the impact point for half a second. It then clears the trail and
 * returns to the pool. Awake records the trail's local offset, and OnEnable and OnDisable restore
 * it, because pinning moves the trail away from the bullet and pooled objects are reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletAxe : Bullet 
{
	public TrailRenderer trail;
	public Animator animator;
	public MeshRenderer meshRenderer;
	private Vector3 trailOriginPosition = Vector3.zero;

	private void Awake()
	{
		base.Awake();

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

    /// <summary>
    /// Runs until DestoryBullet stops all coroutines; the position arrives boxed through the
    /// string-named StartCoroutine overload, which is why it is cast.
    /// </summary>
    private IEnumerator TrailCoroutine(object obj)
	{
		var destination = (Vector3)obj;
		while (true)
		{
			trail.transform.position = destination;
			yield return null;
		}
	}

    public override IEnumerator ShotBulletCoroutine()
	{
        // 사운드 출력 // 도끼
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotAxe);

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

		var distance = dir.magnitude;
		// Duration comes from the starting distance: 5 units at speed 10 take 0.5 seconds, even if
		// the target then moves.
		var animationDuration = distance / bulletSpeed;
		var animationTime = 0f;
		float lerpValue = 0f;
		var startPosition = gameObject.transform.position;
		var destination = Vector3.zero;
		var targetPosition = Vector3.zero;

		meshRenderer.enabled = true;
		animator.enabled = true;

		while (animationTime < animationDuration)
		{
			animationTime += Time.deltaTime;
			lerpValue = animationTime / animationDuration;

            // The destination is re-read every frame so the axe follows a moving target, while the
            // fixed start keeps it on the line from the firing point. Vector3.Lerp clamps a final
            // lerpValue above 1.
            destination = shotData.target.characterModelBody.transform.position;

			targetPosition = Vector3.Lerp(startPosition, destination, lerpValue);

			transform.position = targetPosition;
			transform.forward = destination - startPosition;

			yield return null;
		}

		meshRenderer.enabled = false;
		animator.enabled = false;

		SceneSingleton<EffectManager>.Instance.BulletDamageEffect(transform.position);

        StartCoroutine(nameof(TrailCoroutine), trail.transform.position);
		// trail의 생명주기는 배.. 여기서 연출 끝나자마자 데미지 적용
		// trail이 생성되고 재생이 끝난 후 바로 꺼지는 현상..
        MakeDamage();

		yield return new WaitForSeconds(0.5f);
		trail.Clear();
		DestoryBullet();
	}
}

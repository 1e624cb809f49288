/*
 * Runs a zombie's behaviour outside the wall as a loop of coroutines. The idle and wander
 * coroutines each end by calling PlayZombieOutsideAnimation again, which picks the next step. The
 * action is set to Attack, so the choice depends on the tutorial state and on whether a line
 * toward a random tile crosses a wall boundary segment. If it does, the zombie walks to the
 * nearest crossing point and plays Attack. If not, it wanders to a random point and chooses again.
 * OnKill stops the loop, and OnAttackAnimationFinished damages the wall in one game mode.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ZombieNPC : Zombie
{
	public Vector3 moveTargetWorldPosition;

	void Start()
	{
		// Start runs once per object, so the loop begins here, while OnEnable only resets state.
		PlayZombieOutsideAnimation();
	}

	void OnEnable()
	{
		status = EZombieStatus.Live;

		// Vector3.zero stands for "no target", and Update skips drawing the debug line in that
		// case.
		moveTargetWorldPosition = Vector3.zero;

		getReward = false;
		killbySkill = false;
	}

	
	// Update is called once per frame
	void Update()
	{
		base.Update();

		if (moveTargetWorldPosition != Vector3.zero)
		{
			Debug.DrawLine(gameObject.transform.position, moveTargetWorldPosition, Color.blue);
		}
	}
	
	public void PlayZombieOutsideAnimation()
	{
		action = EZombieAction.Attack;
		
		if (action == EZombieAction.Move)
		{
			var x = Random.Range(-radius, radius);
			var z = Random.Range(-radius, radius);

			var worldPoint = gameObject.transform.position + new Vector3(x, 0, z);
			
			
			StopCoroutine(nameof(this.StartZombieOutsideMoveAnimation));
			StartCoroutine(nameof(this.StartZombieOutsideMoveAnimation), worldPoint);
		}
		else if (action == EZombieAction.Idle)
		{
			StopCoroutine(nameof(this.StarttZombieOutsideIdleAnimation));
			StartCoroutine(nameof(this.StarttZombieOutsideIdleAnimation));
		}
		else if (action == EZombieAction.Attack)
		{
			

			// In tutorial mode, until updateGameHp is set, the zombie idles for one second and
			// checks again, so it never approaches the wall.
			if (SceneSingleton<TutorialManager>.Instance.tutorialMode && !SceneSingleton<TutorialManager>.Instance.updateGameHp)
			{
				StopCoroutine(nameof(this.StarttZombieOutsideIdleAnimation));
				StartCoroutine(nameof(this.StarttZombieOutsideIdleAnimation));
			}
			else
			{
				// The integer Random.Range excludes its maximum, so x and y are each 1 or 2, which
				// picks one of four tiles.
				int x = Random.Range(1, 3);
				int y = Random.Range(1, 3);

				var nextTile = SceneSingleton<TileManager>.Instance.GetTile(new Vector2(x, y));
				var current = this.transform.localPosition;
				var next = nextTile.transform.localPosition;
				// Both points are in the parent's local space with y set to zero, so the test
				// becomes a 2D line crossing on the ground plane.
				current.y = next.y = 0;
				
				var targetPosition = Vector3.zero;
				var hasIntersection = false;
				var minValue = 0f;
				// Each pair of neighbouring boundary objects forms one segment, so n points give
				// n-1 segments, and the last point does not link back to the first.
				for (int i = 0; i < SceneSingleton<ZombieManager>.Instance.wallBoundaryList.Count - 1; i++)
				{
					var a = SceneSingleton<ZombieManager>.Instance.wallBoundaryList[i].transform.localPosition;
					var b = SceneSingleton<ZombieManager>.Instance.wallBoundaryList[i+1].transform.localPosition;
					b.y = a.y = 0;
					
					var intersection = Vector3.zero;
					hasIntersection = Math3d.LineLineIntersection(out intersection,
						current, next - current,
						b, a - b);

					// LineLineIntersection works on infinite lines, so this bounds check keeps
					// only hits that fall within the wall segment's extent.
					if (hasIntersection && 
					                  intersection.x >= Mathf.Min(a.x, b.x) && intersection.x <= Mathf.Max(a.x, b.x) &&
					                  intersection.z >= Mathf.Min(a.z, b.z) && intersection.z <= Mathf.Max(a.z, b.z))
					{
						var distance = Vector3.Distance(intersection, this.gameObject.transform.localPosition);
						// A minValue of 0 means no hit has been recorded yet, and later hits
						// replace it only if they are nearer. A hit at exactly distance 0 is
						// treated the same as no hit.
						if (minValue == 0)
						{
							minValue = distance;
							targetPosition = intersection;
						}
						else
						{
							if (minValue > distance)
							{
								minValue = distance;
								targetPosition = intersection;
							}
						}
					}
				}
				
				// When no segment is crossed, the zombie wanders to a point up to radius away on
				// each axis, then chooses again.
				if (minValue == 0)
				{
					var randomX = Random.Range(-radius, radius);
					var randomZ = Random.Range(-radius, radius);

					var worldPoint = transform.position + new Vector3(randomX, 0, randomZ);


					StopCoroutine(nameof(this.StartZombieOutsideMoveAnimation));
					StartCoroutine(nameof(this.StartZombieOutsideMoveAnimation), worldPoint);
				}
				else
				{
					StopCoroutine(nameof(this.StartZombieOutsideAttackAnimation));
					StartCoroutine(nameof(this.StartZombieOutsideAttackAnimation), targetPosition);
				}
			}
		}
	}

	public override void OnKill()
	{
		SceneSingleton<EffectManager>.Instance.GroundBloodBigEffect(base.transform.position);

		GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieDead);
		
		// This coroutine starts before the stops below, and they name only the movement
		// coroutines, so it keeps running.
		StartCoroutine(nameof(CheckZombieKillAnimationEndCoroutine));
		
		// StopCoroutine with a string affects only coroutines that were started with that same
		// name string.
		StopCoroutine(moveLocalFunc.Method.Name);
		StopCoroutine(nameof(this.StartZombieOutsideAttackAnimation));
		StopCoroutine(nameof(this.StartZombieOutsideMoveAnimation));
		StopCoroutine(nameof(this.StarttZombieOutsideIdleAnimation));
	}

	IEnumerator StartZombieOutsideMoveAnimation(object obj)
	{
		var worldPoint = (Vector3) obj;
		
		if (animator != null)
		{
			animator.Play("Walk");
		}
		
		moveTargetWorldPosition = worldPoint;

		var speed = 3f;
		var mag = Vector3.Distance(worldPoint, gameObject.transform.position);
		var direction = worldPoint - gameObject.transform.position;
		gameObject.transform.forward = direction.normalized;

		// speed is multiplied by distance, so 3 works as seconds per unit: a 4-unit walk takes 12
		// s.
		var elapsedTime = speed * mag;
		var transformData = TransformData<Vector3>.Init(
			gameObject.transform.position,
			worldPoint,
			elapsedTime,
			TransformMethod.Linear);
		PlayAnimation(moveWorldFunc, transformData);
		// Waits the same time the tween was given, then lets PlayZombieOutsideAnimation pick the
		// next step.
		yield return new WaitForSeconds(elapsedTime);

		
		PlayZombieOutsideAnimation();
	}

	public IEnumerator StarttZombieOutsideIdleAnimation()
	{
		if (animator != null)
		{
			animator.Play("Idle");
		}
		
		var elapsedTime = 1.0f;
		yield return new WaitForSeconds(elapsedTime);
		
		PlayZombieOutsideAnimation();
		yield break;
	}

	IEnumerator StartZombieOutsideAttackAnimation(object obj)
	{
		var position = (Vector3) obj;
		
		// The target is converted to world space only for the debug line, while the walk itself
		// runs in the parent's local space, like the intersection point.
		moveTargetWorldPosition = transform.parent.transform.TransformPoint(position);
		
		if (animator != null)
		{
			animator.Play("Walk");
		}

		var speed = 3f;
		var mag = Vector3.Distance(position, gameObject.transform.localPosition);
		var direction = position - gameObject.transform.localPosition;
		gameObject.transform.forward = direction.normalized;

		var elapsedTime = speed * mag;
		var transformData = TransformData<Vector3>.Init(
			gameObject.transform.localPosition,
			position,
			elapsedTime,
			TransformMethod.Linear);
		PlayAnimation(moveLocalFunc, transformData);
		yield return new WaitForSeconds(elapsedTime);

		
		if (animator != null)
		{
			animator.Play("Attack");
		}
		
		// Unlike the idle and move coroutines, this one does not call PlayZombieOutsideAnimation
		// again after it starts Attack.
		yield return null;
	}

	public override void OnAttackAnimationFinished()
	{
		// Only in Stage_01 does a finished attack show the wall effect and lower the wall's HP by
		// this zombie's Attack.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			SceneSingleton<EffectManager>.Instance.WallDamageEffect(gameObject.transform.position);
			
			SceneSingleton<GameManager>.Instance.UpdateWallHp(this.zombieData.Attack * -1);
		}
	}
}

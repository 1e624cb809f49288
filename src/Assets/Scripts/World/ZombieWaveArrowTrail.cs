/*
 * Moves a trail object along the child points of the scene object named by the wave's way. It
 * moves one segment at a time at a constant speed, then waits a second and starts again while
 * enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 좀비 방향 화살표 트레일
/// </summary>
public class ZombieWaveArrowTrail : TransformBehaviour
{
	private ZombieWaveData zombieWaveData;

	public float speed = 1.0f;
		
	private void Awake()
	{
		base.Awake();
	}
	private void OnEnable()
	{
		StartCoroutine(MoveCoroutine());
	}
	public void SetZombieWaveData(ZombieWaveData zombieWaveData)
	{
		this.zombieWaveData = zombieWaveData;
	}
	private IEnumerator MoveCoroutine()
	{
		TrailRenderer tr = gameObject.GetComponent<TrailRenderer>();
		tr.Clear();
		// Waiting one frame lets wave data set right after enabling be picked up.
		yield return null;

		if (zombieWaveData == null)
		{
			yield break;
		}
		GameObject go = GameObject.Find(zombieWaveData.ZombieWay);
		if (go == null)
		{
			yield break;
		}
		for (int i = 0; i < go.transform.childCount - 1; ++i)
		{
			Transform tr2 = go.transform.GetChild(i);
			Transform tr3 = go.transform.GetChild(i + 1);

			Vector3 pos1 = tr2.transform.position;
			Vector3 pos2 = tr3.transform.position;

			float elapsedDistance = Vector3.Distance(pos1, pos2);
			// For example, a 4-unit segment at speed 2 takes 2 s.
			float elapsedTime = elapsedDistance / speed;
			
			StartCoroutine(moveWorldFunc.Method.Name, new TransformData<Vector3>(pos1, pos2, elapsedTime));
			yield return new WaitForSeconds(elapsedTime);
		}
		yield return new WaitForSeconds(1.0f);
		// The loop repeats by starting a fresh run of itself.
		StartCoroutine(MoveCoroutine());
	}
}

/*
 * Drives an infected truck enemy along a waypoint path and then damages the wall. Update derives a
 * smoothed, scale-normalized speed from frame-to-frame movement, feeds it to the animator and
 * turns the truck toward its heading. The road coroutine moves the truck between consecutive
 * children of the current wave's MoveWay and swaps the rush sound for a charge sound on the last
 * leg. It then posts a crush notification and runs ThrowDamageToWall, which splits the truck's
 * Value into two wall hits separated by a LifeTime delay. fireEffect is set by
 * ChoiceSmokeEffectNStart and released in OnDisable in a way that depends on the truck type.
 */
using System;
using System.Collections;
using UnityEngine;

public class InfectedTruck : Zombie {
	public enum ETruckType { iceCreamTruck, DumpTruck }
	public InfectedTruck.ETruckType truck;
	public bool canRotate = true;
	public float tRotationScale = 0.1f;
	public float deadWaitSecond = 4f;
	public System.Collections.Generic.List<ParticleSystem> particles;
	public System.Collections.Generic.List<TrailRenderer> trails;
	public GameObject fireEffect;

	public Vector3 lastDeltaPosition;

	private void Start() {
	}

	public override void Update() {
		if(status == EZombieStatus.Killed)
			return;
		deltaPosition = transform.position - lastPosition;
		velocity = deltaPosition.magnitude;
		lastPosition = transform.position;
		// Speed is divided by the x scale, so a truck scaled twice as large reports half the
		// animator velocity for the same world movement.
		velocity = velocity * speedMultiplier / transform.localScale.x;
		// Blends 90% of this frame with 10% of the last, e.g. raw 1.0 after 0.5 gives 0.95,
		// damping frame jitter.
		velocity = velocity * 0.9f + lastVelocity * 0.1f;
		if(HP <= 0)
			velocity = 0f;
		lastVelocity = velocity;
		deltaPosition.Normalize();
		// The turn animation is restarted only when the normalized heading changes, so a straight
		// drive does not restart it every frame.
		if((deltaPosition.magnitude > 0f && canRotate) && lastDeltaPosition != deltaPosition) {
			StopCoroutine(lookForwardFunc.Method.Name);
			PlayAnimation<Vector3>(lookForwardFunc, new TransformData<Vector3>(transform.forward, deltaPosition, tRotationScale, TransformMethod.Linear));
			lastDeltaPosition = deltaPosition;
		}
		animator.SetFloat("velocity", velocity);
	}

	protected override void OnDisable() {
		base.OnDisable();
		if(fireEffect != null) {
			if(truck == ETruckType.DumpTruck) {
				var mainModule = fireEffect.GetComponent<ParticleSystem>().main;
				mainModule.loop = false;
				// Looping is turned off and removal is delayed two seconds, presumably so the
				// emitted dump smoke can fade instead of vanishing.
				Invoke(nameof(DestroyDumpSmoke), 2f);
			} else
				if(truck == ETruckType.iceCreamTruck) {
				GameObjectPool.Destroy(fireEffect);
			}
		}
	}

	public void DestroyDumpSmoke() {
		if(fireEffect != null) {
			GameObjectPool.Destroy(fireEffect);
		}
	}

	private void SetParticleEmittion(bool enable) {
		foreach(var particle in particles) {
			var emission = particle.emission;
			emission.enabled = enable;
		}
	}

	protected override IEnumerator ZombieRoadMoveCoroutine() {
		var truckMove = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
		float speed = zombieData.Speed;
		MoveWay truckWay = MoveWay.Get(truckMove.ZombieWay);
		if(truckWay == null) {
			Debug.LogError("truckWay == null  ");
			yield break;
		}
		var gameObject = truckWay.gameObject;
		SetParticleEmittion(true);
		GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckRush, true);
		// With N waypoint children there are N-1 segments, each from child i to child i+1; i ==
		// N-2 marks the final segment.
		for(int i = 0; i < gameObject.transform.childCount - 1; i++) {
			var child1 = gameObject.transform.GetChild(i);
			var child2 = gameObject.transform.GetChild(i + 1);
			var vector = child2.position - child1.position;
			TransformMethod transformMethod;
			if(i == gameObject.transform.childCount - 2) {
				// The final leg eases out only if the zombie's Option contains "easeout";
				// otherwise it eases in at doubled speed.
				if(!string.IsNullOrEmpty(zombieData.Option) && zombieData.Option.Contains("easeout")) {
					transformMethod = TransformMethod.EaseOut;
				}
				else {
					transformMethod = TransformMethod.EaseIn;
					speed *= 2;
				}
				GameSceneSound.Instance.StopSound(EGameSceneSound.TruckRush);
				GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckCharge);
			}
			else {
				transformMethod = TransformMethod.Linear;
			}
			// Duration is distance over speed, e.g. a 10-unit leg at speed 5 takes 2 seconds, or 1
			// second on a doubled final leg.
			float duration = vector.magnitude / speed;
			var moveData = TransformData<Vector3>.Init(child1.position, child2.position, duration, transformMethod);
			PlayAnimation<Vector3>(moveWorldFunc, moveData);
			float time = 0f;
			// The wait advances by scaled time, so slowing TimeScale stretches each leg to match
			// the tween.
			while(time < duration) {
				time += Time.deltaTime * TimeScale;
				yield return null;
			}
		}
		SetParticleEmittion(false);
		var data = new System.Collections.Generic.Dictionary<string, Zombie>();
		// Listeners receive this truck under the key "Zombie".
		data.Add("Zombie", GetComponent<Zombie>());
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, data);
		yield return StartCoroutine(nameof(ThrowDamageToWall));
	}

	protected override void OnMoveCoroutineFinish() {
	}

	private IEnumerator ThrowDamageToWall() {
		int throwDamage = Value;
		// The integer cast truncates, but the remainder goes to shakeDamage, so both hits always
		// sum to Value, e.g. 100 splits into 30 and 70.
		int wallDamage = (int)(throwDamage * 0.3f);
		int shakeDamage = throwDamage - wallDamage;
		Vector3 position = transform.position + Vector3.up;
		ChoiceSmokeEffectNStart();
		GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);
		SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionFirstEffect(position);
		SceneSingleton<GameManager>.Instance.UpdateWallHp(-wallDamage);
		SceneSingleton<CameraEffectController>.Instance.Shake(30f);
		// The second, larger hit lands only after LifeTime seconds, unless OnKill stops this
		// coroutine first.
		yield return new WaitForSeconds(zombieData.LifeTime);
		SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionLastEffect(position);
		GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckExplosion);
		GameObjectPool.Destroy(gameObject);
		gameObject.transform.localPosition = Vector3.zero;
		SceneSingleton<GameManager>.Instance.UpdateWallHp(-shakeDamage);
		SceneSingleton<CameraEffectController>.Instance.Shake(70f);
	}

	private void ChoiceSmokeEffectNStart() {
		switch(truck) {
			case ETruckType.iceCreamTruck:
				fireEffect = SceneSingleton<EffectManager>.Instance.InfectedTruckSmokeEffect(transform);
				break;
			case ETruckType.DumpTruck:
				fireEffect = SceneSingleton<EffectManager>.Instance.InfectedDumpTruckSmokeEffect(transform.position);
				break;
		}
	}

	public override void OnKill() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieDead);
		// Both running sequences are halted by name before the kill check starts, so a killed
		// truck deals no further wall damage from them.
		StopCoroutine(nameof(ThrowDamageToWall));
		StopCoroutine(nameof(ZombieRoadMoveCoroutine));
		StartCoroutine(nameof(CheckTruckKillCoroutine));
	}

	public void CheckTowerInRadius() {
		var allTiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
		var list = new System.Collections.Generic.List<Tile>();
		float value = zombieData.Value;
		// Collects non-empty tiles whose distance from the truck is at most half of
		// zombieData.Value.
		foreach(var item in allTiles) {
			float num = Vector3.Distance(item.transform.position, transform.position);
			if(value / 2f >= num && !item.IsEmpty())
				list.Add(item);
		}
	}
}

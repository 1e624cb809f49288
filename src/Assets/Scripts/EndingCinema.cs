/*
 * Plays the defeat cutscene when this object is enabled, picking one of three sequences by the
 * current game mode, and ends each with a game-over popup whose result is "fail". The Stage_01 and
 * default sequences break the walls with effects, sound and camera shake, then scatter zombies to
 * random tiles. The Stage_04 sequence instead shows the cinema actors and waits for their
 * animations. Disabling the object puts walls, effects, actors and the panel back and stops every
 * coroutine, so the cutscene can play again on the next enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndingCinema : MonoBehaviour {

	public GameObject createPoint;
	public GameObject runPoint;
	public GameObject outerWall;
	public GameObject innerWall;
	public GameObject outerWallDamaged;
	public GameObject innerWallDamaged;
	public GameObject outerDestroyEffect;
	public List<GameObject> innerDestroyEffectList;
	public UIPanel uiPanel;
	public GameObject innerAttakLine;
	public List<CinemaActor> cinemaActorList;

	void Awake () {
	}

	/// <summary>
	/// Stage_01 goes straight to the inner wall attack, Stage_04 plays the actor sequence with a
	/// skip option, and every other mode plays the full outer-then-inner sequence.
	/// </summary>
	void OnEnable () {
		if(GameModeManager.Instance.CurrentGameMode == EGameMode.Stage_01) {
			StartCoroutine(CinemaCoroutine1());
		}
		else if(GameModeManager.Instance.CurrentGameMode == EGameMode.Stage_04) {
			StartCoroutine(CinemaCoroutine3());
			// Stopped by name before starting, so only one skip watcher runs; StopCoroutine with a
			// name can only stop a coroutine that was started with that name.
			StopCoroutine(nameof(SkipCoroutine));
			StartCoroutine(nameof(SkipCoroutine));
		}
		else {
			StartCoroutine(CinemaCoroutine2());
		}
	}

	void OnDestory() {

		if(this.gameObject == null) {
			return;
		}

		StopCoroutine(nameof(SkipCoroutine));
	}

	/// <summary>
	/// Most references are null-checked so the reset still runs when some are unassigned; uiPanel
	/// is not checked.
	/// </summary>
	void OnDisable() {
		if(this.gameObject == null) {
			return;
		}
		
		if(this.outerWall != null) 
			this.outerWall.SetActive(true);
		if(this.outerWallDamaged != null) 
			this.outerWallDamaged.SetActive(false);
		if(this.outerDestroyEffect != null) 
			this.outerDestroyEffect.SetActive(false);
		if(this.innerWall != null) 
			this.innerWall.SetActive(true);
		if(this.innerWallDamaged != null) 
			this.innerWallDamaged.SetActive(false);
		


		if( this.innerDestroyEffectList != null ) {
			foreach(GameObject obj in this.innerDestroyEffectList ) {
				if(obj != null ) {
					obj.SetActive(false);
				}
			}
		}

		if(this.cinemaActorList != null ) {
			foreach(CinemaActor cinemaActor in this.cinemaActorList ) {
				if( cinemaActor != null ) {
					cinemaActor.gameObject.SetActive(false);
				}
			}
		}

		this.uiPanel.alpha = 1.0f;

		this.StopAllCoroutines();
	}

	/// <summary>
	/// Waits 1, 0.5 and 1 seconds of scaled time, then 2 real seconds, so the popup comes about 4.5
	/// seconds after the start at time scale 1.
	/// </summary>
	IEnumerator CinemaCoroutine1() {
		this.uiPanel.alpha = 0.0f;

		SceneSingleton<CameraEffectController>.Instance.ZoomIn();

		yield return new WaitForSeconds(1);

		List<Zombie> zombieList = SceneSingleton<ZombieManager>.Instance.ZombiesOnOuter;
		for( int i = 0; i < zombieList.Count; ++i) {
			Zombie zombie = zombieList[i];

			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("zombie", zombie);
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Zombie_AttackTown, dic);

			zombie.animator.Play("Attack");
		}
		yield return new WaitForSeconds(0.5f);

		innerWall.SetActive(false);
		innerWallDamaged.SetActive(true);

		foreach( GameObject obj in this.innerDestroyEffectList ) {
			obj.SetActive(true);
		}

		GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);

		SceneSingleton<CameraEffectController>.Instance.Shake(60);

		yield return new WaitForSeconds(1);

		//좀비 흩뿌리기.
		List<Tile> tileList = SceneSingleton<TileManager>.Instance.GetAllTiles();
		for( int i = 0; i < zombieList.Count; ++i) {
			Zombie zombie = zombieList[i];
			// The integer Random.Range excludes its max, so the index stays within 0 to Count-1;
			// the tile list needs at least one tile.
			Transform randomNavigation = tileList[ Random.Range( 0 , tileList.Count ) ].transform;
			zombie.animator.Play("Idle");
			zombie.PlayAnimation(zombie.moveWorldFunc, new TransformData<Vector3>(zombie.transform.position, randomNavigation.position, Random.Range(10f, 20f)) );
		}

		yield return new WaitForSecondsRealtime(2);

		//runtime
		Time.timeScale = 1;
		this.uiPanel.alpha = 1.0f;

		Dictionary<string, object> popupParameterList = new Dictionary<string, object>();
		popupParameterList.Add("result", "fail");
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameOver_Popup, popupParameterList);

	}

	/// <summary>
	/// Fast-forwards until the wave is gone and makes sure at least one zombie is in the cage. The
	/// caged zombies then walk to the inner wall, the outer and then the inner wall break, and the
	/// zombies scatter before the popup.
	/// </summary>
	IEnumerator CinemaCoroutine2() {

		this.uiPanel.alpha = 0.0f;

		List<Zombie> outerZombieList = SceneSingleton<ZombieManager>.Instance.ZombiesOnWaveList;
		if( outerZombieList != null ) {
			if(outerZombieList.Count > 0) {
				// At time scale 4, a wave that needs 10 more seconds of game time ends in about
				// 2.5 real seconds. The loop polls once per frame and ends only when the list is
				// emptied.
				Time.timeScale = 4;
			}

			while(outerZombieList.Count > 0) {
				yield return null;
			}

			Time.timeScale = 1;
		}

		//타워를 부수는 객체 띄우기

		List<Zombie> cageZombieList = SceneSingleton<ZombieManager>.Instance.ZombiesInCageList;
		if( cageZombieList != null ) {
			// With an empty cage, the wave is ended and one scripted zombie is spawned, added to
			// the list and run from createPoint to runPoint over 3 seconds. This keeps
			// cageZombieList[0] below valid.
			if(cageZombieList.Count == 0) {

				SceneSingleton<ZombieManager>.Instance.ForceEndWave();

				Zombie inZombie = SceneSingleton<ZombieManager>.Instance.CreateEndingCinameZombie();
				inZombie.transform.position = this.createPoint.transform.position;
				cageZombieList.Add(inZombie);
				inZombie.HeavyEffect();

				inZombie.PlayAnimation(inZombie.moveWorldFunc, new TransformData<Vector3>(this.createPoint.transform.position, this.runPoint.transform.position, 3));
				yield return new WaitForSecondsRealtime(3);
			}
	
			//연출용 좀비 객체 띄우기
			for(int i = 0; i < cageZombieList.Count; ++i) {
				Zombie zombie = cageZombieList[i];
				// Clears the zombie's running movement and resets its own time scale before the
				// scripted walk to a random child of innerAttakLine, which takes 5 to 6 seconds.
				zombie.StopAllCoroutines();
				zombie.TimeScale = 1;
				Transform attackArea = this.innerAttakLine.transform.GetChild(Random.Range(0, this.innerAttakLine.transform.childCount));
				zombie.StopAllCoroutines();
				zombie.PlayAnimation(zombie.moveWorldFunc, new TransformData<Vector3>(zombie.transform.position, attackArea.position, Random.Range(5f, 6f)));

				if(string.IsNullOrEmpty(zombie.ZombieData.Option) == false && zombie.ZombieData.Option.Contains("heavy") == true) {
					zombie.HeavyEffect();
				}

				SceneSingleton<CameraEffectController>.Instance.AddTarget(zombie.gameObject);
			}

			SceneSingleton<CameraEffectController>.Instance.ZoomIn();

			yield return new WaitForSeconds(1);

			outerWall.SetActive(false);
			outerWallDamaged.SetActive(true);
			outerDestroyEffect.SetActive(true);

			GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);

			SceneSingleton<CameraEffectController>.Instance.Shake(80);

			// The 1 and 5 second waits add up to 6, which matches the longest walk duration picked
			// above.
			yield return new WaitForSeconds(5);

			for(int i = 0; i < cageZombieList.Count; ++i) {
				Zombie zombie = cageZombieList[i];
				zombie.animator.Play("Attack");
			}
			yield return new WaitForSeconds(0.5f);

			// Only the first caged zombie's name is checked; if it contains "Giant", the inner
			// wall breaks 0.3 seconds later.
			if(cageZombieList[0].name.Contains("Giant")) {
				yield return new WaitForSeconds(0.3f);
			}			

			innerWall.SetActive(false);
			innerWallDamaged.SetActive(true);

			foreach( GameObject obj in this.innerDestroyEffectList ) {
				obj.SetActive(true);
			}

			GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);

			SceneSingleton<CameraEffectController>.Instance.Shake(60);

			yield return new WaitForSeconds(1);

			//좀비 흩뿌리기.
			List<Tile> tileList = SceneSingleton<TileManager>.Instance.GetAllTiles();
			for(int i = 0; i < cageZombieList.Count; ++i) {
				Zombie zombie = cageZombieList[i];
				Transform randomNavigation = tileList[ Random.Range( 0 , tileList.Count ) ].transform;
				zombie.animator.Play("Idle");
				zombie.PlayAnimation(zombie.moveWorldFunc, new TransformData<Vector3>(zombie.transform.position, randomNavigation.position, Random.Range(10f, 20f)) );
			}

			yield return new WaitForSeconds(1);

			this.StopCoroutine(nameof(SkipCoroutine));
			//runtime
			Time.timeScale = 1;
			this.uiPanel.alpha = 1.0f;

			Dictionary<string, object> popupParameterList = new Dictionary<string, object>();
			popupParameterList.Add("result", "fail");
			SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameOver_Popup, popupParameterList);

			Time.timeScale = 1;
		}

	}

	/// <summary>
	/// Fast-forwards the wave the same way, then activates each actor, adds its giantZombie as a
	/// camera target, and waits for every actor to finish before the popup.
	/// </summary>
	IEnumerator CinemaCoroutine3() {
		this.uiPanel.alpha = 0.0f;

		List<Zombie> outerZombieList = SceneSingleton<ZombieManager>.Instance.ZombiesOnWaveList;
		if( outerZombieList != null ) {
			if(outerZombieList.Count > 0) {
				Time.timeScale = 4;
			}

			while(outerZombieList.Count > 0) {
				yield return null;
			}

			Time.timeScale = 1;
		}

		foreach(CinemaActor cinemaActor in this.cinemaActorList) {
			if(cinemaActor != null) {
				cinemaActor.gameObject.SetActive(true);
				SceneSingleton<CameraEffectController>.Instance.AddTarget(cinemaActor.giantZombie.gameObject);			
			}
		}
		SceneSingleton<CameraEffectController>.Instance.ZoomIn();


		// Rechecks all actors every frame, and a single unfinished actor keeps the wait going.
		// With an empty list the loop ends on its first pass.
		while (true) {
			bool finished = true;
			foreach(CinemaActor cinemaActor in this.cinemaActorList) {
				if( cinemaActor.isAnimationEnd == false ) {
					finished = false;
					break;
				}
			}

			if(finished == false) {
				yield return null;
				continue;
			}
			else {
				break;
			}
		}

		// The skip watcher may have set the time scale to 4, so it is reset here.
		Time.timeScale = 1;
		this.uiPanel.alpha = 1.0f;

		Dictionary<string, object> popupParameterList = new Dictionary<string, object>();
		popupParameterList.Add("result", "fail");
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameOver_Popup, popupParameterList);
	}

	/// <summary>
	/// Ignores input for the first 2 seconds of scaled time. It then speeds the game up fourfold on
	/// the first frame the left mouse button is held, and never resets the time scale itself.
	/// </summary>
	IEnumerator SkipCoroutine() {
		yield return new WaitForSeconds( 2.0f);
		while(!Input.GetMouseButton(0)) {
			yield return null;
		}
		Time.timeScale = 4;
	}
}

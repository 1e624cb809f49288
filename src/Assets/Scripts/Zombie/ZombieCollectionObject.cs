/*
 * Collection card for one zombie type. SetZombieData takes a pooled copy of the zombie's prefab
 * and places it idle under the card plate. It fills localized name and description and shows
 * either the plate or the lock panel, plus the new icon, from the zombie manager's collection
 * state. While enabled with an active zombie, a coroutine spins it, and clicking the plate plays
 * its attack. Disabling stops both coroutines; destroying also hands the zombie to the pool's
 * Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZombieCollectionObject : MonoBehaviour 
{
	// Child Anchor Component
	public UILabel nameLabel	= null;
	public UILabel descLabel	= null;

	public GameObject unlockObject		= null;
	public UILabel unlockWaveLabel	= null;

	public UISprite newIconSprite	= null;

	public GameObject cardPlateObject	= null;
	public UISprite bgSprite	= null;

	/// <summary>
	/// Stays null until SetZombieData finds the prefab; OnEnable and OnDestroy check for null
	/// before using it.
	/// </summary>
	private Zombie zombie		= null;

	void Start()
	{
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		// Coroutines are stopped by name because they were started by name; Unity's string
		// StopCoroutine only stops coroutines started with a string.
		this.StopCoroutine(nameof(RotateZombieCoroutine));
		this.StopCoroutine(nameof(AttackZombieCoroutine));

		if (this.zombie != null)
		{
			GameObjectPool.Destroy(this.zombie.gameObject);
		}
		this.zombie = null;
	}

	void OnDisable()
	{
		this.StopCoroutine(nameof(RotateZombieCoroutine));
		this.StopCoroutine(nameof(AttackZombieCoroutine));
	}

	void OnEnable()
	{
		if (this.zombie == null)
			return;

		// activeSelf ignores parents, so a zombie under an inactive card plate still passes this
		// check.
		if (!this.zombie.gameObject.activeSelf)
			return;

		this.StartCoroutine(nameof(RotateZombieCoroutine));
	}

	public void SetZombieData(ZombieCollectionData zombieCollectionData)
	{
		// An unknown prefab name only logs, leaving the zombie, the labels and the lock state
		// untouched.
		if (ZombieManager.Instance.zombiePrefabSampleDict.ContainsKey(zombieCollectionData.PrefabName) == false)
		{
			Debug.Log("Not Exist Zombie Prefab Name!! -> " + zombieCollectionData.PrefabName);
			return;
		}

		this.zombie = GameObjectPool.Instantiate<Zombie>(ZombieManager.Instance.zombiePrefabSampleDict[zombieCollectionData.PrefabName]);
		if (this.zombie == null)
			return;

		// Reset after parenting so the pooled instance sits at the plate's origin at unit scale,
		// whatever its previous transform was.
		this.zombie.transform.parent = this.cardPlateObject.transform;
		this.zombie.transform.localScale = Vector3.one;
		this.zombie.transform.localPosition = Vector3.zero;
		this.zombie.transform.localRotation = Quaternion.Euler(0, 0, 0);
		this.zombie.Idle();
		this.zombie.HP = 1;


		this.nameLabel.text = string.Format("{0}", Localization.Get(zombieCollectionData.Name));
		this.descLabel.text = string.Format("{0}", Localization.Get(zombieCollectionData.Desc));

		if (ZombieManager.Instance.IsCollectedZombie(zombieCollectionData.PrefabName))
		{
			this.unlockObject.SetActive(false);
			this.cardPlateObject.SetActive(true);
			this.bgSprite.spriteName = "2048_collectionbg01";
		}
		else
		{
			this.unlockObject.SetActive(true);
			this.cardPlateObject.SetActive(false);
			this.bgSprite.spriteName = "2048_collectionbg02";
		}

		if (ZombieManager.Instance.IsNewCollectedZombie(zombieCollectionData.PrefabName))
		{
			this.newIconSprite.gameObject.SetActive(true);
		}
		else
		{
			this.newIconSprite.gameObject.SetActive(false);
		}
	}

	public void OnCollectionPlateClicked()
	{
		// Stopping first makes repeated clicks restart the attack from the beginning instead of
		// running two copies.
		this.StopCoroutine(nameof(AttackZombieCoroutine));
		this.StartCoroutine(nameof(AttackZombieCoroutine));
	}

	IEnumerator RotateZombieCoroutine ()
	{
		float angle = 0;
		float speed = 50;
		float sum = 0;
		while (true)
		{
			// Unscaled time keeps the turntable spinning at the same rate when the game is paused
			// or sped up.
			sum += Time.unscaledDeltaTime;
			// At 50 degrees per unscaled second, one full turn takes 7.2 seconds.
			angle = sum * speed;
			if (angle > 360)
				angle -= 360;

			this.zombie.transform.localRotation = Quaternion.Euler (0, angle, 0);				

			yield return null;
		}
	}

	IEnumerator AttackZombieCoroutine ()
	{
		// The animator speed is divided by the game time scale and the wait is multiplied by it;
		// with a scale of 2, aniSpeed is 0.5 and Idle resumes after 4 seconds of scaled time.
		this.zombie.animator.SetFloat("aniSpeed", 1.0f / GameSpeedManager.Instance.TimeScale);
		this.zombie.animator.Play("Attack");
		yield return new WaitForSeconds(2.0f * GameSpeedManager.Instance.TimeScale);
		this.zombie.animator.Play("Idle");
		// Restores normal animator speed for the idle loop.
		this.zombie.animator.SetFloat("aniSpeed", 1.0f);
	}
}

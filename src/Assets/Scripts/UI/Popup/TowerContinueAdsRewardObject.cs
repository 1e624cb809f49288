/*
 * Shows one tower reward card. SetTower stores the tower value, looks up its data, spawns a block
 * model under the card plate, fills the name and value labels and clears the highlight. SetSelect
 * shows the highlight sprite and loops a bounce-scale animation on it, and CardOpened shows or
 * hides the plate that holds the model.
 */
using UnityEngine;
using System.Collections;

public class TowerContinueAdsRewardObject : MonoBehaviour {
	public int rewardTowerValue = 0;

	public UISprite selectSprite = null;
	public UISprite towerIconSprite = null;
	public UILabel nameLabel = null;
	public UILabel descLabel = null;
	public GameObject cardPlateObject = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void SetTower(int towerValue)
	{
		rewardTowerValue = towerValue;

		TowerData towerData = Singleton<GameDataManager>.Instance.GetTowerData(towerValue);

		// The model comes from the sample prefab for the tower's Value and is parented to the
		// plate, so CardOpened(false) hides the model along with the plate.
		Block block = GameObjectPool.Instantiate<Block>(SceneSingleton<BlockManager>.Instance.blockPrefabSampleDic[towerData.Value]);

		if (block == null)
			return;

		block.transform.parent = cardPlateObject.transform;
		block.transform.localScale = Vector3.one;
		block.transform.localPosition = Vector3.zero;
		block.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

		nameLabel.text = Localization.Get(towerData.Name);
		descLabel.text = string.Format("{0}", towerData.Value.ToString());

		SetSelect(false);
	}

	public void SetSelect(bool selected)
	{
		if (selected)
		{
			selectSprite.alpha = 1f;

			// Stopping the coroutine before starting it keeps a repeated SetSelect(true) from
			// running two bounce loops at once.
			StopCoroutine(nameof(SelectAnimationCoroutine));
			StartCoroutine(nameof(SelectAnimationCoroutine));
		}
		else
		{
			selectSprite.alpha = 0f;
			StopCoroutine(nameof(SelectAnimationCoroutine));
		}
	}

	IEnumerator SelectAnimationCoroutine()
	{
		TransformBehaviour t = TransformBehaviour.GetTransformBehaviour(selectSprite.gameObject);
		if (t != null)
		{
			t.ignoreTimeScale = true;

			float duration = 0.8f;

			// This loops until StopCoroutine. Waiting the full duration in real time lets each
			// bounce finish first, and it keeps running while the game is paused.
			while (true)
			{
				t.PlayAnimation(t.scaleFunc, new TransformData<float>(1f, 1.2f, duration, TransformMethod.Bounce));
				yield return new WaitForSecondsRealtime(duration);
			}
		}
	}

	public void CardOpened(bool opened)
	{
		if(opened)
		{
			cardPlateObject.SetActive(true);
		}
		else
		{
			cardPlateObject.SetActive(false);
		}
	}
}

/*
 * Collection card for one tower. It builds a pooled sample block under the card plate and fills
 * the name, value and unlock text. The card shows as unlocked once the best tower score reaches
 * the tower's value, and a new-icon reflects BlockManager's record.
 */
using UnityEngine;

public class TowerCollectionObject : MonoBehaviour {
	
	public UILabel nameLabel;
	public UILabel descLabel;
	public GameObject cardPlateObject;

	public GameObject unlockObject;
	public UILabel unlockLabel;

	public UISprite newIconSprite;

	public UISprite bgSprite;

	Block block;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The sample block is pooled, so it is returned to GameObjectPool instead of being destroyed
	/// with this card.
	/// </summary>
	void OnDestroy() {
		if(block != null) {
			GameObjectPool.Destroy(block.gameObject);
		}
		block = null;
	}

	public void SetTowerData(TowerData towerData) {
		// The sample prefab is looked up by tower value; a dictionary indexer throws if that value
		// has no entry.
		block = GameObjectPool.Instantiate<Block>(SceneSingleton<BlockManager>.Instance.blockPrefabSampleDic[towerData.Value]);

		if(block == null) {
			return;
		}

		block.transform.parent = cardPlateObject.transform;
		block.transform.localScale = Vector3.one;
		block.transform.localPosition = Vector3.zero;
		// The transform is reset after reparenting so the block sits centred and unscaled on the
		// card regardless of the prefab's own transform.
		block.transform.localRotation = Quaternion.Euler(0, 0, 0);

		nameLabel.text = Localization.Get(towerData.Name);
		descLabel.text = string.Format("{0}", towerData.Value.ToString());

		string descStr = Localization.Get("unlock_tower_desc");
		// The "{level}" placeholder in the localized text is replaced with the level that
		// BlockManager derives from the tower value.
		descStr = descStr.Replace("{level}", BlockManager.GetTowerLvFromValue(towerData.Value).ToString());
		unlockLabel.text = descStr;

		// The tower counts as unlocked once the highest tower score is at least its value, e.g. a
		// max of 512 unlocks every tower worth 512 or less.
		if(SceneSingleton<ScoreManager>.Instance.GetMaxTowerScore() >= towerData.Value) {
			unlockObject.SetActive(false);
			cardPlateObject.SetActive(true);

			bgSprite.spriteName = Config.SPRITE_NAME_COLLECTION_BG01;
		}
		else {
			unlockObject.SetActive(true);
			cardPlateObject.SetActive(false);

			bgSprite.spriteName = Config.SPRITE_NAME_COLLECTION_BG02;
		}

		if(SceneSingleton<BlockManager>.Instance.IsNewCollectionTower(towerData.Index)) {
			newIconSprite.gameObject.SetActive(true);
		}
		else {
			newIconSprite.gameObject.SetActive(false);
		}
	}
}

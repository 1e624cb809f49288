/*
 * Shows tutorial reward items and grants them on OK. SetTutorialData must run first, because it
 * stores the data and fills the item slots. OnOkButtonClicked adds each visible item with a known
 * type and a positive count, closes the popup and posts the tutorial-finished notification with
 * the stored data.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialRewardPopup : MonoBehaviour {
	[SerializeField]
	GameObject rewardObject = null;

	public List<TutorialRewardItem> itemList;

	// Use this for initialization
	void Awake ()
	{
	}
	
	void OnDestroy()
	{
	}
	
	
	// Use this for initialization
	void Start ()
	{
	}

	TutorialData tutorialData;

	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		for(int i = 0; i < itemList.Count; ++i)
		{
			TutorialRewardItem item = itemList[i];
			if(item.gameObject.activeSelf == false || item.itemType == EItemType.Item_Unknown || item.itemValue <= 0)
				continue;
			
			SceneSingleton<ItemManager>.Instance.AddItem(item.itemType, item.itemValue);
		}
		
		SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
		DestroyObject(this.gameObject);	

		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("tutorialData", tutorialData);

		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.TutorialManager_Tutorial_Finished, dic);
	}

	public void SetTutorialData(TutorialData tutorialData)
	{
		this.tutorialData = tutorialData;

		foreach(var item in itemList)
		{
			item.gameObject.SetActive(false);
		}

		// ActionData holds name:count pairs separated by dashes. For example,
		// item_undo:2-item_cleaner:1 fills slots 0 and 1. An entry without a colon or with an
		// unknown name is skipped but still uses up its slot index, and a non-numeric count
		// throws.
		var rewardItemLists = tutorialData.ActionData.Split('-');

		for (int i = 0; i < rewardItemLists.Length; ++i)
		{
			var rewardItem = rewardItemLists[i].Split(':');

			if(rewardItem.Length < 2)
				continue;

			string itemName = rewardItem[0];
			int itemCount = System.Convert.ToInt32(rewardItem[1]);

			EItemType itemType = EItemType.Item_Unknown;
		
			if(itemName == "item_undo")
			{
				itemType = EItemType.Item_Undo;
			}
			else if(itemName == "item_constructor")
			{
				itemType = EItemType.Item_Constructor;
			}
			else if(itemName == "item_cleaner")
			{
				itemType = EItemType.Item_Cleaner;
			}
			else if(itemName == "item_vaccine")
			{
				itemType = EItemType.Item_Vaccine;
			}

			else
			{
				continue;
			}
			
			if(i >= itemList.Count)
				continue;

			TutorialRewardItem uiItem = itemList[i];
			uiItem.gameObject.SetActive(true);

			uiItem.SetItemCount(itemType, itemCount);
		}

		int startPos = -55;

		// Shifts the row left 55 px for each entry after the first so it stays centred. Three
		// entries put it at -110. Skipped entries are counted too.
		rewardObject.transform.localPosition = new Vector3(startPos * (rewardItemLists.Length - 1), 0f, 0f);
	}
}

/*
 * Keeps a count per item type, stores it in the "item.inventory" file through Utility, and shows
 * each count on the ItemButton list. Purchases and additions raise counts and make the matching
 * buttons bounce. UseItem applies Undo, Cleaner and Vaccine at once and spends one of them.
 * Constructor and Hammer instead open a tower select mode, and the item is spent only when
 * CompleteUseItemAtSelectedMode runs. Start loads the file before the first refresh, and each
 * later change refreshes the buttons and usually saves.
 */
using UnityEngine;

using System.Collections.Generic;


public class ItemManager : SceneSingleton<ItemManager>
{
    /// <summary>
    /// Maps item type to owned count. A missing key reads as zero in GetItemCount and
    /// UpdateItemCount. The map is written back after every change except AddItem with saveFile
    /// false.
    /// </summary>
    Dictionary<EItemType, int> itemInventoryDict;
    public List<ItemButton> itemButtonList;
    public GameObject itemUI;
    public GameObject skillUI;
    public ItemTowerSelectUI towerSelectUI;

    /// <summary>
    /// Set together with itemTypeForTowerSelectedMode, and only by SetTowerSelectUI. It is true
    /// from a Constructor or Hammer UseItem until that mode is disabled again.
    /// </summary>
    bool towerSelectedMode = false;
    EItemType itemTypeForTowerSelectedMode = EItemType.Item_Unknown;

    readonly string itemInventoryFilePath = "item.inventory";

    /// <summary>
    /// Counts hammers spent through CompleteUseItemAtSelectedMode. Only Reset clears it.
    /// </summary>
    public int hammerUseCount = 0;

    /// <summary>
    /// The load must run before UpdateItemCount, which reads the dictionary without a null check.
    /// </summary>
    void Start()
    {
        LoadItemInventory();

        UpdateItemCount();
    }

    void Update()
    {
    }

    public void Reset()
    {
        // In Stage_00 the first hammer button is removed from itemButtonList, so later refreshes
        // and GetItemButton no longer see it. The break ends the foreach right after Remove,
        // before the enumerator moves over the changed list.
        if(Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
        {
            foreach(var item in itemButtonList)
            {
                if(item.ItemType == EItemType.Item_Hammer)
                {
                    itemButtonList.Remove(item);
                    break;
                }
            }
        }

        // Hammers are zeroed here as well as on load, so a new round starts with none.
        if (itemInventoryDict.ContainsKey(EItemType.Item_Hammer))
            itemInventoryDict[EItemType.Item_Hammer] = 0;

        // In test mode each of these four items is set to exactly one, not increased by one.
        if (Config.IS_TEST_MODE)
        {
            itemInventoryDict[EItemType.Item_Undo] = 1;
            itemInventoryDict[EItemType.Item_Constructor] = 1;
            itemInventoryDict[EItemType.Item_Cleaner] = 1;
            itemInventoryDict[EItemType.Item_Vaccine] = 1;
        }

        hammerUseCount = 0;

        UpdateItemCount();
        // Restarts every button's remain check after the counts are refreshed.
        StartCheckRemainCoroutine();
    }

    void LoadItemInventory()
    {
        // When no file is stored the inventory starts empty, and every reader treats that as all
        // zero.
        if (Utility.isValueStored(itemInventoryFilePath))
            itemInventoryDict = Utility.loadDictionary<EItemType, int>(itemInventoryFilePath);
        else
            itemInventoryDict = new Dictionary<EItemType, int>();

        if (itemInventoryDict.ContainsKey(EItemType.Item_Hammer))
            itemInventoryDict[EItemType.Item_Hammer] = 0;
    }

    bool SaveItemInventory()
    {
        return Utility.saveDictionary(itemInventoryFilePath, itemInventoryDict);
    }

    public void StartCheckRemainCoroutine()
    {
        for (int i = 0; i < itemButtonList.Count; i++)
        {
            ItemButton itemButton = itemButtonList[i];
            itemButton.StopRemainAnimation();
            itemButton.StartCheckRemainCoroutine();
        }
    }

    /// <summary>
    /// Item_Unknown is ignored. Item_All adds count to each enum value from 0 up to, but not
    /// including, Item_All, and creates any missing key. For example, a stored 3 plus a purchase of
    /// 2 becomes 5.
    /// </summary>
    public void PurchaseItem(EItemType itemType, int count)
    {
        if(itemInventoryDict == null)
            itemInventoryDict = new Dictionary<EItemType, int>();

        if(itemType == EItemType.Item_Unknown)
            return;

        if(itemType == EItemType.Item_All)
        {
            for(int i = 0; i < (int)EItemType.Item_All; i++)
            {
                if(itemInventoryDict.ContainsKey((EItemType)i) == false)
                    itemInventoryDict.Add((EItemType)i, count);
                else
                {
                    int currentCount = itemInventoryDict[(EItemType)i];
                    currentCount += count;
                    itemInventoryDict[(EItemType)i] = currentCount;
                }
            }
        }
        else
        {
            if(itemInventoryDict.ContainsKey(itemType) == false)
                itemInventoryDict.Add(itemType, count);
            else
            {
                int currentCount = itemInventoryDict[itemType];
                currentCount += count;
                itemInventoryDict[itemType] = currentCount;
            }
        }

        // For Item_All, GetItemButton selects the same value range, so every credited button
        // bounces from scale 1.0 to 1.5 over 0.30 seconds.
        List<ItemButton> itemButtonList = GetItemButton(itemType);

        foreach(ItemButton itemButton in itemButtonList)
        {
            TransformBehaviour t = TransformBehaviour.GetTransformBehaviour(itemButton.gameObject);
            t.PlayAnimation(t.scaleFunc, new TransformData<float>(1.0f, 1.5f, 0.30f, TransformMethod.Bounce));
        }

        UpdateItemCount();

        SaveItemInventory();
    }

	/// <summary>
	/// Works like PurchaseItem for one type, but has no Item_Unknown or Item_All handling. With
	/// saveFile false the file stays unchanged until a later save.
	/// </summary>
	public void AddItem(EItemType itemType, int count, bool saveFile = true)
    {
        if(itemInventoryDict == null)
            itemInventoryDict = new Dictionary<EItemType, int>();

		if(itemInventoryDict.ContainsKey(itemType) == false)
			itemInventoryDict.Add(itemType, count);

		else
		{
			int currentCount = itemInventoryDict[itemType];
			currentCount += count;
			itemInventoryDict[itemType] = currentCount;
		}

        List<ItemButton> itemButtonList = GetItemButton(itemType);

        foreach(ItemButton itemButton in itemButtonList)
        {
            TransformBehaviour t = TransformBehaviour.GetTransformBehaviour(itemButton.gameObject);
            t.PlayAnimation(t.scaleFunc, new TransformData<float>(1.0f, 1.5f, 0.30f, TransformMethod.Bounce));
        }

        UpdateItemCount();

        if (saveFile)
            SaveItemInventory();
    }

    /// <summary>
    /// A missing key or a count below 1 opens the store and returns false, except for Item_Hammer,
    /// which only returns false. Undo, Cleaner, Vaccine and any unlisted type are spent here.
    /// Constructor and Hammer only enter tower select mode and return true with the count
    /// unchanged.
    /// </summary>
    public bool UseItem(EItemType itemType)
    {
        Debug.Log("Use Item : " + itemType);

        if (itemInventoryDict == null)
            return false;

        if (itemInventoryDict.ContainsKey(itemType) == false)
        {
            //Hammer Item
            if (itemType == EItemType.Item_Hammer)
                return false;

            SceneSingleton<GameManager>.Instance.OnStoreButtonClicked();

            return false;
        }

        int itemCount = itemInventoryDict[itemType];

        if (itemCount < 1)
        {
            //Hammer Item
            if (itemType == EItemType.Item_Hammer)
                return false;

            SceneSingleton<GameManager>.Instance.OnStoreButtonClicked();

            return false;
        }

        switch (itemType)
        {
            case EItemType.Item_Undo:
                SceneSingleton<GameManager>.Instance.Undo();
                GameSceneSound.Instance.PlaySound(EGameSceneSound.ItemUndo);

                // If game over speed is active, using the item resets the game speed.
                if(SceneSingleton<GameSpeedManager>.Instance.isGameOverSpeed)
                    SceneSingleton<GameSpeedManager>.Instance.Reset();

                break;
            case EItemType.Item_Constructor:
                GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
                SetTowerSelectUI(itemType, true);
                return true;
            case EItemType.Item_Cleaner:
                // The tile snapshot is taken before the blocks are cleared, so it holds the board
                // as it was before the item.
                SceneSingleton<GameManager>.Instance.MakeTileArchiveData();
                SceneSingleton<TileManager>.Instance.ClearAllLowBlocks();
                GameSceneSound.Instance.PlaySound(EGameSceneSound.ItemCleaner);

                if(SceneSingleton<GameSpeedManager>.Instance.isGameOverSpeed)
                    SceneSingleton<GameSpeedManager>.Instance.Reset();

                break;
            case EItemType.Item_Vaccine:
                SceneSingleton<GameManager>.Instance.MakeTileArchiveData();
                SceneSingleton<TileManager>.Instance.ClearAllZombieBlocks();
                GameSceneSound.Instance.PlaySound(EGameSceneSound.ItemVaccine);

                if(SceneSingleton<GameSpeedManager>.Instance.isGameOverSpeed)
                    SceneSingleton<GameSpeedManager>.Instance.Reset();

                break;
		case EItemType.Item_Hammer:
                
            GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
            SetTowerSelectUI(itemType, true);
                
			return true;;
        }

        // Reached only by items spent immediately. For example, a count of 3 becomes 2, and the
        // buttons and the file are updated.
        SceneSingleton<EventTrackingManager>.Instance.EventUseItem(itemType);

        itemCount--;

        itemInventoryDict[itemType] = itemCount;

        UpdateItemCount();

        SaveItemInventory();

        return true;
    }

    /// <summary>
    /// Checks the count again because UseItem did not lower it when it entered the mode. On success
    /// this spends one item, saves and leaves tower select mode. If the check fails, the mode stays
    /// active.
    /// </summary>
    public bool CompleteUseItemAtSelectedMode(EItemType itemType)
    {
        if (itemInventoryDict == null)
            return false;

        if (itemInventoryDict.ContainsKey(itemType) == false)
            return false;

        int itemCount = itemInventoryDict[itemType];

        if (itemCount < 1)
            return false;

        if (itemType == EItemType.Item_Hammer)
            hammerUseCount++;

        SceneSingleton<EventTrackingManager>.Instance.EventUseItem(itemType);

        itemCount--;

        itemInventoryDict[itemType] = itemCount;

        UpdateItemCount();

        SaveItemInventory();

        SetTowerSelectUI(itemType, false);

        return true;
    }

    public void UpdateItemCount()
    {
        // A button whose type has no key shows 0. The enabled state of each button is refreshed
        // only after all counts are set.
        for (int i = 0; i < itemButtonList.Count; i++)
        {
            ItemButton itemButton = itemButtonList[i];

            if (itemInventoryDict.ContainsKey(itemButton.ItemType))
            {
                int itemCount = itemInventoryDict[itemButton.ItemType];//EItemType
                itemButton.SetItemCount(itemCount);
            }
            else
                itemButton.SetItemCount(0);
        }

        UpdateItemButtonStatus();
    }

    public void UpdateItemButtonStatus()
    {
        for (int i = 0; i < itemButtonList.Count; i++)
        {
            itemButtonList[i].UpdateButtonStatus();
        }
    }

    /// <summary>
    /// Enabling hides the item and skill panels, shows the tower picker for this item with its
    /// tutorial, and pauses the game speed. Disabling brings the panels back, switches the tutorial
    /// to GamePlay and resets the speed. TileManager gets the new mode flag in both cases.
    /// </summary>
    public void SetTowerSelectUI(EItemType itemtype, bool enable)
    {
        if (enable)
        {
            itemUI.SetActive(false);
            skillUI.SetActive(false);
            towerSelectUI.gameObject.SetActive(true);

            towerSelectUI.SetItemType(itemtype);

            if(itemtype == EItemType.Item_Constructor)
            {
                SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.ItemConstructor);
            }
            else if(itemtype == EItemType.Item_Hammer)
            {
                SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.ItemHammer);
            }

            towerSelectedMode = true;
            itemTypeForTowerSelectedMode = itemtype;
            SceneSingleton<GameSpeedManager>.Instance.Pause();
        }
        else
        {
            itemUI.SetActive(true);
            skillUI.SetActive(true);
            towerSelectUI.gameObject.SetActive(false);

            towerSelectedMode = false;
            itemTypeForTowerSelectedMode = EItemType.Item_Unknown;

            SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.GamePlay);
            SceneSingleton<GameSpeedManager>.Instance.Reset();
        }

        SceneSingleton<TileManager>.Instance.SetTowerSelectUI(itemtype, towerSelectedMode);
    }

    public bool IsTowerSelectItemMode()
    {
        return towerSelectedMode;
    }

    public EItemType GetItemTypeForTowerSelectMode()
    {
        return itemTypeForTowerSelectedMode;
    }

    /// <summary>
    /// Builds a new list on each call. The list can be empty, and it holds every button whose type
    /// matches.
    /// </summary>
    public List<ItemButton> GetItemButton(EItemType itemType)
    {
        List<ItemButton> returnButtons = new List<ItemButton>();

        for (int i = 0; i < itemButtonList.Count; i++)
        {
            if (itemType == EItemType.Item_All)
            {
                if((int)itemButtonList[i].ItemType < (int)EItemType.Item_All)
                returnButtons.Add(itemButtonList[i]);
            }
            else
            {
                if (itemButtonList[i].ItemType == itemType)
                returnButtons.Add(itemButtonList[i]);
            }
        }

        return returnButtons;
    }

    public int GetItemCount(EItemType itemType)
    {
        // Unlike UpdateItemCount, this is null-safe and returns 0 before the inventory is loaded.
        if (itemInventoryDict == null)
            return 0;

        if (itemInventoryDict.ContainsKey(itemType))
            return itemInventoryDict[itemType];
        else
            return 0;
    }
}

/*
 * Popup for an ad reward. SetAdRewardData stores the item type and amount and displays them. The
 * OK button gives that item to the ItemManager, closes the popup and destroys it. If OK is pressed
 * before SetAdRewardData, the item added is Item_Unknown with amount 0.
 */
using UnityEngine;

public class AdRewardPopup : MonoBehaviour
{
    public TutorialRewardItem rewardItemObject;

    private int itemValue;
    private EItemType itemType = EItemType.Item_Unknown;

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    public void OnOkButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

        SceneSingleton<ItemManager>.Instance.AddItem(itemType, itemValue, true);

        SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
        DestroyObject(gameObject);
    }

    public void SetAdRewardData(EItemType itemType, int itemValue)
    {
        this.itemType = itemType;
        this.itemValue = itemValue;

        rewardItemObject.SetItemCount(itemType, itemValue);
    }
}

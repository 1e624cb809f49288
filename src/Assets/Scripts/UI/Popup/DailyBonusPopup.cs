/*
 * Shows a daily bonus item and grants it when OK is pressed. SetDailyBonusItem chooses an icon and
 * a localized title for four item types and fills them into the localized message's placeholders.
 * It also stores the type and amount that OnOkButtonClicked passes to ItemManager.AddItem before
 * closing and destroying the popup.
 */
using UnityEngine;

public class DailyBonusPopup : MonoBehaviour
{
    public UILabel labelTitle;
    public UILabel labelMessage;
    public UISprite itemIconSprite;

    private int dailyBonusItemAmount;
    private EItemType dailyBonusItemType;

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    public void OnOkButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

        // Uses whatever SetDailyBonusItem stored. Without that call, the type is the enum's
        // default value and the amount is 0.
        SceneSingleton<ItemManager>.Instance.AddItem(dailyBonusItemType, dailyBonusItemAmount, true);
        SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
        DestroyObject(gameObject);
    }

    public void SetDailyBonusItem(EItemType itemType, int amount)
    {
        string itemTitle = string.Empty;
        string itemIconImageName = string.Empty;

        // Types other than these four leave both the icon name and the title empty. The message
        // then gets an empty title and the sprite an empty name.
        if (itemType == EItemType.Item_Undo)
        {
            itemIconImageName = "2048_ui_icon_item01_01";
            itemTitle = Localization.Get("item_undo_title");
        }
        else if (itemType == EItemType.Item_Constructor)
        {
            itemIconImageName = "2048_ui_icon_item02_01";
            itemTitle = Localization.Get("item_constructor_title");
        }
        else if (itemType == EItemType.Item_Cleaner)
        {
            itemIconImageName = "2048_ui_icon_item03_01";
            itemTitle = Localization.Get("item_cleaner_title");
        }
        else if (itemType == EItemType.Item_Vaccine)
        {
            itemIconImageName = "2048_ui_icon_item04_01";
            itemTitle = Localization.Get("item_vaccine_title");
        }

        string message = Localization.Get("dailybonus_message");
        // Placeholders are replaced literally wherever they appear. An amount of 3 becomes the
        // text "3".
        message = message.Replace("{reward_title}", itemTitle);
        message = message.Replace("{reward_count}", amount.ToString());
        labelMessage.text = message;

        itemIconSprite.spriteName = itemIconImageName;

        this.dailyBonusItemType = itemType;
        this.dailyBonusItemAmount = amount;
    }
}

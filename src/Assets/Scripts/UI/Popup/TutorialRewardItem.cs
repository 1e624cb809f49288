/*
 * Shows one tutorial reward entry: SetItemCount stores the item type and count, fills in the name
 * label and icon for four known item types, and writes the count as an "x"-prefixed amount.
 */
using UnityEngine;

public class TutorialRewardItem : MonoBehaviour
{
	public EItemType itemType;

	public int itemValue;

	public UISprite itemIconSprite;

	public UILabel itemNameLabel;

	public UILabel amountLabel;

	public TutorialRewardItem()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetItemCount(EItemType itemType, int count)
	{
		this.itemType = itemType;
		this.itemValue = count;
		if (itemType == EItemType.Item_Undo)
		{
			this.itemNameLabel.text = Localization.Get("item_undo_title", true);
			this.itemIconSprite.spriteName = "2048_ui_icon_item01_01";
		}
		else if (itemType == EItemType.Item_Constructor)
		{
			this.itemNameLabel.text = Localization.Get("item_constructor_title", true);
			this.itemIconSprite.spriteName = "2048_ui_icon_item05_01";
		}
		else if (itemType == EItemType.Item_Cleaner)
		{
			this.itemNameLabel.text = Localization.Get("item_cleaner_title", true);
			this.itemIconSprite.spriteName = "2048_ui_icon_item02_01";
		}
		else if (itemType == EItemType.Item_Vaccine)
		{
			this.itemNameLabel.text = Localization.Get("item_vaccine_title", true);
			this.itemIconSprite.spriteName = "2048_ui_icon_item04_01";
		}
		// This line runs for every type. An unlisted type keeps whatever name and icon were shown
		// before but still gets its amount, so a count of 3 shows as x3.
		this.amountLabel.text = string.Format("x{0}", count);
	}
}

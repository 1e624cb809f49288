/*
 * Drives one item slot button: it shows a localized title, the stored item count and an enabled or
 * disabled look, and it forwards clicks to the item manager. SetItemCount stores the count and
 * then calls UpdateButtonStatus, which asks the game or tile manager whether the item can be used
 * now. Two watcher coroutines poll each frame during the tile manager's game-over state. One
 * starts the icon wobble when the count becomes positive, and the other stops it when the count
 * drops to zero. The vaccine item is locked and skipped in Stage_01 and Tutorial modes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemButton : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; it picks the title, the usability test and the sprite names used by
    /// every method below.
    /// </summary>
    [UnityEngine.SerializeField] private EItemType itemType;

    public UILabel itemCountLabel;
    public UILabel itemTitleLabel;

    public BoxCollider boxCollider;
    public UISprite buttonBgSprite;
    public UISprite countBgSprite;

    /// <summary>
    /// Holds the last value passed to SetItemCount; it is read by UpdateButtonStatus and by the
    /// wobble watchers, so it must be updated before those run.
    /// </summary>
    private int itemCount = 0;
    public UISprite itemIconSprite;
    public UILabel itemNameLabel;
    public UISprite lockIconSprite;

    private readonly Color colorLabelEnable = Color.white;
    /// <summary>
    /// Label tint applied whenever a slot is shown as unusable; colorLabelEnable is restored when
    /// the slot becomes usable again.
    /// </summary>
    private readonly Color colorLabelDisable = new Color(0.15686275f, 0.14117648f, 0.10980392f, 1f);

    public EItemType ItemType
    {
        get { return itemType; }
    }

    // Use this for initialization
    private void Start()
    {
        // Hides the lock icon for every slot first, so only the vaccine branch below can turn it
        // back on.
        if (lockIconSprite != null)
        {
            lockIconSprite.gameObject.SetActive(false);
        }

        if (itemType == EItemType.Item_Undo)
        {
            itemNameLabel.text = Localization.Get("item_undo_title");
        }
        else if (itemType == EItemType.Item_Constructor)
        {
            itemNameLabel.text = Localization.Get("item_constructor_title");
        }
        else if (itemType == EItemType.Item_Cleaner)
        {
            itemNameLabel.text = Localization.Get("item_cleaner_title");
        }
        else if (itemType == EItemType.Item_Vaccine)
        {
            itemNameLabel.text = Localization.Get("item_vaccine_title");
            // The vaccine is locked in Stage_01 and Tutorial; the same mode test appears in
            // UpdateButtonStatus and in each animation entry point, so the slot stays inert in
            // those modes.
            if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01 || Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Tutorial)
            {
                if (lockIconSprite != null)
                {
                    lockIconSprite.gameObject.SetActive(true);
                }
            }
        }
        else if (itemType == EItemType.Item_Hammer)
        {
            itemNameLabel.text = Localization.Get("item_hammer_title");
        }
    }

    private void OnDestroy()
    {
    }

    public void SetItemCount(int count)
    {
        itemCountLabel.text = string.Format("{0}", count);
        // Stored before UpdateButtonStatus runs, because that method reads itemCount to choose the
        // count badge sprite and, for the hammer, to decide whether the slot is usable at all.
        itemCount = count;
        UpdateButtonStatus();
    }


    public void OnItemUseButtonClicked()
    {
        // Reachable only while boxCollider is enabled, since UpdateButtonStatus turns the collider
        // off for any slot it shows as unusable.
        SceneSingleton<ItemManager>.Instance.UseItem(itemType);
    }

    /// <summary>
    /// Each item type has its own usability test: undo asks the game manager, constructor, cleaner
    /// and vaccine ask the tile manager, and the hammer depends only on itemCount. When unusable,
    /// the collider is disabled, the second sprite set is used, and the count badge switches to the
    /// mark02 sprite only if the count is zero. When usable, the collider is re-enabled and the
    /// badge is always the plain mark sprite. For example, undo with a count of 3 but CanUndo false
    /// greys the slot yet keeps the plain badge.
    /// </summary>
    public void UpdateButtonStatus()
    {
        if (itemType == EItemType.Item_Undo)
        {
            if (!SceneSingleton<GameManager>.Instance.CanUndo())
            {
                boxCollider.enabled = false;
                buttonBgSprite.spriteName = "2048_ui_itemslot02";
                itemIconSprite.spriteName = "2048_ui_icon_item01_02";
                itemNameLabel.color = colorLabelDisable;
                if (itemCount == 0)
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark02";
                }
                else
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark";
                }
            }
            else
            {
                boxCollider.enabled = true;
                buttonBgSprite.spriteName = "2048_ui_itemslot01";
                countBgSprite.spriteName = "2048_ui_icon_mark";
                itemIconSprite.spriteName = "2048_ui_icon_item01_01";
                itemNameLabel.color = colorLabelEnable;
            }
        }
        else if (itemType == EItemType.Item_Constructor)
        {
            if (!SceneSingleton<TileManager>.Instance.CanUseContructTower())
            {
                boxCollider.enabled = false;
                buttonBgSprite.spriteName = "2048_ui_itemslot02";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_item05_02";
                }
                itemNameLabel.color = colorLabelDisable;
                if (itemCount == 0)
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark02";
                }
                else
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark";
                }
            }
            else
            {
                boxCollider.enabled = true;
                buttonBgSprite.spriteName = "2048_ui_itemslot01";
                countBgSprite.spriteName = "2048_ui_icon_mark";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_item05_01";
                }
                itemNameLabel.color = colorLabelEnable;
            }
        }
        else if (itemType == EItemType.Item_Cleaner)
        {
            if (!SceneSingleton<TileManager>.Instance.CanUseCleaner())
            {
                boxCollider.enabled = false;
                buttonBgSprite.spriteName = "2048_ui_itemslot02";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_item03_02";
                }
                itemNameLabel.color = colorLabelDisable;

                if (itemCount == 0)
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark02";
                }
                else
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark";
                }
            }
            else
            {
                boxCollider.enabled = true;
                buttonBgSprite.spriteName = "2048_ui_itemslot01";
                countBgSprite.spriteName = "2048_ui_icon_mark";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_item03_01";
                }
                itemNameLabel.color = colorLabelEnable;
            }
        }
        else if (itemType == EItemType.Item_Vaccine)
        {
            // In the locked modes the slot is forced unusable and the badge is always mark02,
            // whatever the count; returning early skips the CanUseVaccine test.
            if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01 || Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Tutorial)
            {
                boxCollider.enabled = false;
                itemIconSprite.spriteName = "2048_ui_icon_item04_02";
                countBgSprite.spriteName = "2048_ui_icon_mark02";
                buttonBgSprite.spriteName = "2048_ui_itemslot02";
                itemNameLabel.color = colorLabelDisable;

                return;
            }

            if (!SceneSingleton<TileManager>.Instance.CanUseVaccine())
            {
                boxCollider.enabled = false;
                buttonBgSprite.spriteName = "2048_ui_itemslot02";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_item04_02";
                }
                itemNameLabel.color = colorLabelDisable;
                if (itemCount == 0)
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark02";
                }
                else
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark";
                }
            }
            else
            {
                boxCollider.enabled = true;
                buttonBgSprite.spriteName = "2048_ui_itemslot01";
                countBgSprite.spriteName = "2048_ui_icon_mark";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_item04_01";
                }
                itemNameLabel.color = colorLabelEnable;
            }

        }
        else if (itemType == EItemType.Item_Hammer)
        {
            // The hammer uses the skill slot sprite in both states and keeps the enable label
            // color, so only the collider, icon and badge show that it is empty.
            if (itemCount == 0)
            {
                boxCollider.enabled = false;
                buttonBgSprite.spriteName = "2048_ui_icon_skillslot";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_skill04_02";
                }
                itemNameLabel.color = colorLabelEnable;

                if (itemCount == 0)
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark02";
                }
                else
                {
                    countBgSprite.spriteName = "2048_ui_icon_mark";
                }
            }
            else
            {
                boxCollider.enabled = true;
                buttonBgSprite.spriteName = "2048_ui_icon_skillslot";
                countBgSprite.spriteName = "2048_ui_icon_mark";
                if (itemIconSprite != null)
                {
                    itemIconSprite.spriteName = "2048_ui_icon_skill04_01";
                }
                itemNameLabel.color = colorLabelEnable;
            }
        }
    }

    /// <summary>
    /// Starts the icon wobble when the count is positive and stops it otherwise. Inactive objects
    /// are skipped because Unity cannot start coroutines on an inactive GameObject.
    /// </summary>
    public void PlayRemainAnimation()
    {
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01 && itemType == EItemType.Item_Vaccine)
        {
            return;
        }

        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Tutorial && itemType == EItemType.Item_Vaccine)
        {
            return;
        }

        if (this.gameObject.activeSelf == false) return;

        if (itemCount > 0)
        {
            // Stopping by name before starting by name keeps at most one wobble loop running when
            // this is called repeatedly; the string form is needed because StopCoroutine by name
            // only affects coroutines that were started by name.
            StopCoroutine("RemainAnimationCoroutine");
            StartCoroutine("RemainAnimationCoroutine");
        }
        else
        {
            StopRemainAnimation();
        }
    }

    public void StopRemainAnimation()
    {
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01 && itemType == EItemType.Item_Vaccine)
        {
            return;
        }

        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Tutorial && itemType == EItemType.Item_Vaccine)
        {
            return;
        }

        if (this.gameObject.activeSelf == false) return;

        // Gets or adds the TransformBehaviour on the icon, so its running coroutines can be
        // stopped even if the wobble never ran.
        var t = itemIconSprite.GetComponent<TransformBehaviour>();
        if (t == null)
        {
            t = itemIconSprite.gameObject.AddComponent<TransformBehaviour>();
        }

        t.StopAllCoroutines();
        // This also ends the watcher coroutines started by StartCheckRemainCoroutine, not only the
        // wobble.
        this.StopAllCoroutines();
        // Without this reset the icon would stay tilted at whatever angle the last swing reached.
        itemIconSprite.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Entry point for the watcher loop; CheckItemAnimationCoroutine exits as soon as the tile
    /// manager's game-over flag is false, so this only has an effect while that flag is set.
    /// </summary>
    public void StartCheckRemainCoroutine()
    {
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01 && itemType == EItemType.Item_Vaccine)
        {
            return;
        }

        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Tutorial && itemType == EItemType.Item_Vaccine)
        {
            return;
        }

        if (this.gameObject.activeSelf == false) return;

        StartCoroutine(CheckItemAnimationCoroutine());
    }

    private IEnumerator CheckItemAnimationCoroutine()
    {
        var tileManager = SceneSingleton<TileManager>.Instance;
        if (tileManager == null)
        {
            yield break;
        }

        // Polls once per frame while the game-over flag holds; if the flag clears while the count
        // is still zero, the coroutine simply ends.
        while (tileManager.isGameOverState)
        {
            if (itemCount > 0)
            {
                PlayRemainAnimation();
                // Hands off to the opposite watcher, so the two alternate: this one waits for a
                // positive count, and the other waits for zero.
                this.StartCoroutine(StopRemainAnimationCoroutine());
                break;
            }
            yield return null;
        }
    }

    private IEnumerator StopRemainAnimationCoroutine()
    {
        var tileManager = SceneSingleton<TileManager>.Instance;
        if (tileManager == null)
        {
            yield break;
        }

        // The vaccine gets no stop watcher, so once its wobble starts it keeps running until
        // StopRemainAnimation is called.
        if (itemType == EItemType.Item_Vaccine)
        {
            yield break;
        }

        while (tileManager.isGameOverState)
        {
            if (itemCount == 0)
            {
                // StopRemainAnimation calls StopAllCoroutines, so the next watcher is started only
                // after it; if the watcher were started first, it would be cancelled at once.
                StopRemainAnimation();
                this.StartCoroutine(CheckItemAnimationCoroutine());
                break;
            }
            yield return null;
        }
    }

    private IEnumerator RemainAnimationCoroutine()
    {
        var tc = TransformBehaviour.GetTransformBehaviour(itemIconSprite.gameObject);
        if (tc == null)
        {
            yield break;
        }
        // Each half swing waits animTime times Time.timeScale; because WaitForSeconds uses scaled
        // time, at timeScale 2 the wait is 0.2 scaled seconds, which is still about 0.1 real
        // seconds.
        float animTime = 0.1f;

        while (true)
        {
            // Rotates the icon from 5 to -5 and then back from -5 to 5, repeating until the
            // coroutine is stopped.
            tc.PlayAnimation(tc.localRotateFunc, new TransformData<float>(5, -5, animTime * Time.timeScale));
            yield return new WaitForSeconds(animTime * Time.timeScale);

            tc.PlayAnimation(tc.localRotateFunc, new TransformData<float>(-5, 5, animTime * Time.timeScale));
            yield return new WaitForSeconds(animTime * Time.timeScale);
        }
    }
}

/*
 * Drives one skill purchase button. SetSkillData stores the next level's data and shows its price,
 * UpdateButtonStatus chooses the collider state and icon sprites, and OnUseSkillButtonClicked
 * spends coins so SkillManager uses the skill at that level. The click path and the display share
 * nextSkillData, skillDataForPrice and isCoolTime. The button is enabled only when next data
 * exists, no cooldown is running and CoinManager reports the price affordable. StartCoolTimeTimer
 * sets the cooldown flag and runs a coroutine that drains the overlay's fill and then refreshes
 * the status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillButton : MonoBehaviour
{
    /// <summary>
    /// Selects which sprite names and which tutorial action this button matches, and is passed to
    /// SkillManager.
    /// </summary>
    public ESkillType type;
    SkillData curSkillData;
    /// <summary>
    /// Level data the button buys next. Null means there is nothing left to buy, which disables the
    /// button and blocks clicks.
    /// </summary>
    SkillData nextSkillData;
    /// <summary>
    /// Price source for the affordability checks. It is set together with nextSkillData and is
    /// copied from it if still null at click time.
    /// </summary>
    SkillData skillDataForPrice;

    public UILabel priceLabel;

    public UILabel titleLabel;
    public UISprite skillIconSprite; //skill 아이콘 sprite
    BoxCollider boxCollider;

    public UISprite buttonBgSprite;

    /// <summary>
    /// True from StartCoolTimeTimer until the cooldown coroutine finishes; it blocks clicks and
    /// selects the cooldown look.
    /// </summary>
    bool isCoolTime;
    float coolTime;
    public UISprite coolTimeSprite;

    public UILabel skillLevelLabel;

    private void Awake()
    {
        // The collider may be absent; every later use checks it for null.
        this.boxCollider = GetComponent<BoxCollider>();

        this.isCoolTime = false;

        // An empty fill hides the cooldown overlay until a cooldown starts.
        if (this.coolTimeSprite != null)
        {
            this.coolTimeSprite.fillAmount = 0.0f;
        }
    }

    /// <summary>
    /// A null next level only changes the label and clears nextSkillData; curSkillData and
    /// skillDataForPrice keep their earlier values.
    /// </summary>
    public void SetSkillData(SkillData currentSkillData, SkillData nextSkillData)
    {
        if (nextSkillData == null)
        {
            this.priceLabel.text = string.Format("{0}", "NO DATA");
            this.nextSkillData = null;
        }
        else
        {
            this.curSkillData = currentSkillData;
            this.nextSkillData = nextSkillData;
            this.skillDataForPrice = nextSkillData;

            // N0 prints the price with group separators and no decimals, for example 12500 as
            // 12,500 under an English culture.
            this.priceLabel.text = string.Format("{0:N0}", nextSkillData.Price);
        }

      

        // Refreshing here makes the collider and icons match the new data right away.
        this.UpdateButtonStatus();
    }

  

    /// <summary>
    /// The guards run in order, and each failure returns before any coins are spent: missing next
    /// data, a running cooldown, an unaffordable price, then a tutorial step that asks for a
    /// different skill.
    /// </summary>
    public void OnUseSkillButtonClicked()
    {
        if (this.nextSkillData == null)
        {
            Debug.Log("this.nextSkillData == null");
            return;
        }

        if (this.isCoolTime == true)
        {
            Debug.Log("this.isCoolTime");
            return;
        }

        if (this.skillDataForPrice == null)
        {
            Debug.Log("this.skillDataForPrice == null");
            this.skillDataForPrice = this.nextSkillData;
        }

        // Affordability is checked before any tutorial step is completed, so an unaffordable click
        // leaves the step pending.
        if (SceneSingleton<CoinManager>.Instance.CanUseCoin(this.skillDataForPrice.Price) == false)
        {
            Debug.Log("!SceneSingleton<CoinManager>.Instance.CanUseCoin(this.skillDataForPrice.Price)");
            return;
        }

        if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
        {
            if (SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
            {
                Debug.Log("SceneSingleton<TutorialManager>.Instance.tutorialMode && SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0");
                foreach (var oneProcessingTutorialData in SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList())
                {
                    if (oneProcessingTutorialData.Type == TutorialType.Type_UseSkill)
                    {
                        // Within each pair && binds tighter than ||, so the test fails only when
                        // the step's ActionData names one of the four skills and this button is a
                        // different one. Example: ActionData "critical" on a Skill_TowerDamage
                        // button alerts and returns, while any unlisted ActionData completes the
                        // step.
                        if (oneProcessingTutorialData.ActionData.Equals("damage") && this.type != ESkillType.Skill_TowerDamage
                        || oneProcessingTutorialData.ActionData.Equals("critical") && this.type != ESkillType.Skill_TowerCriticalHit
                        || oneProcessingTutorialData.ActionData.Equals("repair_wall") && this.type != ESkillType.Skill_RepairWall
                        || oneProcessingTutorialData.ActionData.Equals("clear_zombie") && this.type != ESkillType.Skill_ClearZombie)
                        {
                            SceneSingleton<TutorialManager>.Instance.AlertInvalidInput(oneProcessingTutorialData);
                            return;
                        }
                        else
                        {
                            SceneSingleton<TutorialManager>.Instance.CompleteCurrentTutorial(oneProcessingTutorialData);
                        }
                    }
                }
            }
        }

        // The skill is used only when the spend itself succeeds, and it is used at
        // nextSkillData.Level.
        if (SceneSingleton<CoinManager>.Instance.UseCoin(this.skillDataForPrice.Price) == true)
        {
            Debug.Log("SceneSingleton<CoinManager>.Instance.UseCoin(this.skillDataForPrice.Price)");
            SceneSingleton<SkillManager>.Instance.UseSkill(this.type, this.nextSkillData.Level);
            Debug.Log("SkillManager--this.type==" + this.type + " -this.nextSkillData.Level==" + this.nextSkillData.Level);

            Singleton<MissionManager>.Instance.Check("upgrade_skill", string.Empty, string.Empty); // 스킬 업그레이드 시 upgrade_skill
        }
    }

    /// <summary>
    /// Checks three cases, and the first match wins: no next data, a running cooldown, then
    /// affordability. The first two return early, so the level label below is refreshed only in the
    /// affordability cases.
    /// </summary>
    public void UpdateButtonStatus()
    {
        // Nothing is left to buy, so the button is disabled and shows the icon name ending in 02;
        // types without a branch here keep their current icon.
        if (this.nextSkillData == null)
        {
            if (this.boxCollider != null)
            {
                this.boxCollider.enabled = false;
            }

            if (this.type == ESkillType.Skill_TowerDamage)
            {
                if (this.skillIconSprite != null)
                {
                    this.skillIconSprite.spriteName = "2048_ui_icon_skill01_02";
                }

              
            }
            else if (this.type == ESkillType.Skill_TowerCriticalHit)
            {
                if (this.skillIconSprite != null)
                {
                    this.skillIconSprite.spriteName = "2048_ui_icon_skill02_02";
                }

              
            }
            else if (this.type == ESkillType.Skill_RepairWall)
            {
                if (this.skillIconSprite != null)
                {
                    this.skillIconSprite.spriteName = "2048_ui_icon_skill05_02";
                }

            }
            else if (this.type == ESkillType.Skill_ClearZombie)
            {
                this.skillIconSprite.spriteName = "2048_ui_icon_skill03_02";
            }

            return;
        }
        else
        {
            // During a cooldown the icon gets the 02 name while the overlay gets the 01 name,
            // whose fill the cooldown coroutine drains.
            if (this.isCoolTime == true)
            {
                if (this.boxCollider != null)
                {
                    this.boxCollider.enabled = false;
                }

                if (this.type == ESkillType.Skill_TowerDamage)
                {
                    if (this.skillIconSprite != null)
                    {
                        this.skillIconSprite.spriteName = "2048_ui_icon_skill01_02";
                    }

                    if (this.coolTimeSprite != null)
                    {
                        this.coolTimeSprite.spriteName = "2048_ui_icon_skill01_01";
                    }
                }
                else if (this.type == ESkillType.Skill_TowerCriticalHit)
                {
                    if (this.skillIconSprite != null)
                    {
                        this.skillIconSprite.spriteName = "2048_ui_icon_skill02_02";
                    }

                    if (this.coolTimeSprite != null)
                    {
                        this.coolTimeSprite.spriteName = "2048_ui_icon_skill02_01";
                    }
                }
                else if (this.type == ESkillType.Skill_AttackRange)
                {
                    if (this.skillIconSprite != null)
                    {
                        this.skillIconSprite.spriteName = "2048_ui_icon_skill03_02";
                    }

                    if (this.coolTimeSprite != null)
                    {
                        this.coolTimeSprite.spriteName = "2048_ui_icon_skill03_01";
                    }
                }
                else if (this.type == ESkillType.Skill_RepairWall)
                {
                    if (this.skillIconSprite != null)
                    {
                        this.skillIconSprite.spriteName = "2048_ui_icon_skill05_02";
                    }

                    if (this.coolTimeSprite != null)
                    {
                        this.coolTimeSprite.spriteName = "2048_ui_icon_skill05_01";
                    }
                }
                else if (this.type == ESkillType.Skill_ClearZombie)
                {
                    if (this.skillIconSprite != null)
                    {
                        this.skillIconSprite.spriteName = "2048_ui_icon_skill03_02";
                    }

                    if (this.coolTimeSprite != null)
                    {
                        this.coolTimeSprite.spriteName = "2048_ui_icon_skill03_01";
                    }
                }

                return;
            }
            else
            {
                // Unaffordable, so the button is disabled with the 02 icon. Affordability is read
                // only when this method runs, so the button reflects the coin total at the last
                // call.
                if (SceneSingleton<CoinManager>.Instance.CanUseCoin(this.skillDataForPrice.Price) == false)
                {
                    if (this.boxCollider != null)
                    {
                        this.boxCollider.enabled = false;
                    }

                    if (this.type == ESkillType.Skill_TowerDamage)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill01_02";
                        }
                    }
                    else if (this.type == ESkillType.Skill_TowerCriticalHit)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill02_02";
                        }
                    }
                    else if (this.type == ESkillType.Skill_AttackRange)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill03_02";
                        }
                    }
                    else if (this.type == ESkillType.Skill_RepairWall)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill05_02";
                        }
                    }
                    else if (this.type == ESkillType.Skill_ClearZombie)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill03_02";
                        }
                    }
                }
                else
                {
                    // Affordable, so the collider is enabled and the icon shows the 01 name.
                    if (this.boxCollider != null)
                    {
                        this.boxCollider.enabled = true;
                    }

                    if (this.type == ESkillType.Skill_TowerDamage)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill01_01";
                        }
                    }
                    else if (this.type == ESkillType.Skill_TowerCriticalHit)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill02_01";
                        }
                    }
                    else if (this.type == ESkillType.Skill_AttackRange)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill03_01";
                        }
                    }
                    else if (this.type == ESkillType.Skill_RepairWall)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill05_01";
                        }
                    }
                    else if (this.type == ESkillType.Skill_ClearZombie)
                    {
                        if (this.skillIconSprite != null)
                        {
                            this.skillIconSprite.spriteName = "2048_ui_icon_skill03_01";
                        }
                    }

                    // The bounce plays on every call that reaches this branch while no item
                    // selection or tutorial is active and the skill UI is visible, including the
                    // refresh at the end of a cooldown.
                    if (SceneSingleton<ItemManager>.Instance.IsTowerSelectItemMode() == false && SceneSingleton<TutorialManager>.Instance.tutorialMode == false)
                    {
                        if (this.skillIconSprite != null)
                        {
                            if (SceneSingleton<UIControlManager>.Instance.skillUI.activeSelf == true)
                            {
                                // 타워/컨트롤 GUI가 활성화 된 상태일 때에만 연출한다.
                                TransformBehaviour transformBehaviour = TransformBehaviour.GetTransformBehaviour(this.skillIconSprite.gameObject);
                                transformBehaviour.PlayAnimation<float>(transformBehaviour.scaleFunc, new TransformData<float>(1.0f, 0.7f, 0.3f, TransformMethod.Bounce));
                            }
                        }
                    }
                }
            }
        }

        if (this.skillLevelLabel != null)
        {
            // Mathf.Round rounds to a whole number before formatting, so 13.6 shows as 14%.
            this.skillLevelLabel.text = string.Format("{0}%", Mathf.Round(this.nextSkillData.ValuePercent).ToString());
        }
    }

    /// <summary>
    /// Sets the flag and starts the fill coroutine by name, but does not refresh the button, so the
    /// cooldown look appears only at the next UpdateButtonStatus call.
    /// </summary>
    public void StartCoolTimeTimer(float time)
    {
        this.isCoolTime = true;
        this.coolTime = time;

        StartCoroutine("CreateCoolTimeAnimationCoroutine");
    }

    /// <summary>
    /// Drains the overlay from full to empty over coolTime seconds of scaled time, so setting
    /// Time.timeScale to zero also pauses the cooldown. Example: a coolTime of 5 gives a fill of
    /// 0.6 after 2 s. A coolTime of zero or less skips the loop and ends the cooldown at once.
    /// </summary>
    private IEnumerator CreateCoolTimeAnimationCoroutine()
    {
        float target = 0.0f;
        float current = 0.0f;

        while (current < this.coolTime)
        {
            current += Time.deltaTime;
            target = current / this.coolTime;

            if (this.coolTimeSprite != null)
            {
                this.coolTimeSprite.fillAmount = 1.0f - target;
            }

            yield return null;
        }

        // Clearing the flag before refreshing lets UpdateButtonStatus reach the affordability
        // branch again.
        this.isCoolTime = false;
        this.UpdateButtonStatus();
    }
}

/*
 * Tracks the current level of each skill type in a dictionary and keeps the on-screen skill
 * buttons in step with it. Reset seeds five skill types at level 0 and refreshes their buttons.
 * UseSkill records a new level, plays the matching tutorial, sound and effect, counts the use, and
 * refreshes that skill's button. Level data comes from GameDataManager.GetSkillData, which also
 * backs GetCurrentSkillValue for other code. GetSkillArchiveData and RestoreArchiveData convert
 * the levels to and from an int-keyed dictionary for saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : SceneSingleton<SkillManager>
{
	/// <summary>
	/// Maps skill type to current level. It is created in Awake, so no other method may run before
	/// Awake. A missing key means the skill is not tracked.
	/// </summary>
	private Dictionary<ESkillType, int> skillStatusDict;

	public List<SkillButton> skillButtonList;

	private bool attackSpeedSkillEnabled;

	/// <summary>
	/// These counters record how many times UseSkill ran for each skill type. Only Reset sets them
	/// back to zero, and RestoreArchiveData leaves them untouched.
	/// </summary>
	public int upgradeTowerCount;
	
	public int attackSpeedCount;
	
	public int upgradeCriticalHit;
	
	public int upgradeAttakRange;
	
	public int upgradeRapairWall;
	
	public int upgradeClearZombie;
	
	public ClearZombieObject clearZombieSkillAnimation;

	public bool IsAttakSpeedSkillEnabled
	{
		get
		{
			return this.attackSpeedSkillEnabled;
		}
	}

	private void Awake()
	{
		this.skillStatusDict = new Dictionary<ESkillType, int>();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// The dictionary is cleared before adding so Add does not throw on keys from an earlier round.
	/// Buttons are refreshed only once the five entries exist, so each button of those types shows
	/// level 0 and the level 1 preview. Any other skill type, including one restored earlier, is
	/// dropped.
	/// </summary>
	public void Reset()
	{
		this.skillStatusDict.Clear();
		this.attackSpeedSkillEnabled = false;
		this.skillStatusDict.Add(ESkillType.Skill_TowerDamage, 0);
		this.skillStatusDict.Add(ESkillType.Skill_TowerCriticalHit, 0);
		this.skillStatusDict.Add(ESkillType.Skill_AttackRange, 0);
		this.skillStatusDict.Add(ESkillType.Skill_RepairWall, 0);
		this.skillStatusDict.Add(ESkillType.Skill_ClearZombie, 0);
		this.UpdateSkillButtons(ESkillType.Skill_All);
		this.upgradeTowerCount = 0;
		this.attackSpeedCount = 0;
		this.upgradeAttakRange = 0;
		this.upgradeCriticalHit = 0;
		this.upgradeRapairWall = 0;
		this.upgradeClearZombie = 0;
	}
	
	/// <summary>
	/// level is stored as given, so it is the level to show after this use, not an increment. A
	/// type not yet tracked is added.
	/// </summary>
	public void UseSkill(ESkillType type, int level)
	{
		if (!this.skillStatusDict.ContainsKey(type))
		{
			this.skillStatusDict.Add(type, level);
		}
		else
		{
			this.skillStatusDict[type] = level;
		}
		if (type == ESkillType.Skill_TowerDamage)
		{
			SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.SkillDamageUpgrade);
			GameSceneSound.Instance.PlaySound(EGameSceneSound.SkillTowerUpgrade);
			this.upgradeTowerCount++;
		}
		else if (type == ESkillType.Skill_TowerCriticalHit)
		{
			SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.SkillCriticalHit);
			GameSceneSound.Instance.PlaySound(EGameSceneSound.SkillTowerUpgrade);
			this.upgradeCriticalHit++;
		}
		else if (type == ESkillType.Skill_RepairWall)
		{
			SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.SkillRepairWall);
			GameSceneSound.Instance.PlaySound(EGameSceneSound.SkillAttckSpeed);
			this.upgradeRapairWall++;
			SkillData skillData = Singleton<GameDataManager>.Instance.GetSkillData(type, level);
			// The repair amount is the level's value times Config.WALL_HP_COUNT, rounded to an
			// integer; for example, 1000 and 0.25 give 250.
			int repairHp = Convert.ToInt32(Config.WALL_HP_COUNT * skillData.Value);
			SceneSingleton<GameManager>.Instance.UpdateWallHp(repairHp);
		}
		else if (type == ESkillType.Skill_ClearZombie)
		{
			SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.SkillClearZombie);
			GameSceneSound.Instance.PlaySound(EGameSceneSound.SkillTowerUpgrade);
			this.upgradeClearZombie++;
			this.clearZombieSkillAnimation.StartAnimation();
		}
		// This runs for every type, including those with no branch above.
		SceneSingleton<EventTrackingManager>.Instance.EventUseSkill(type);
		// Comes after the dictionary update so the button shows the new level and the next-level
		// preview.
		this.UpdateSkillButtons(type);
		// Only tiles holding a block that can attack get the effect. Empty tiles are skipped
		// before CurrentBlock is read.
		if (type == ESkillType.Skill_TowerDamage || type == ESkillType.Skill_TowerCriticalHit)
		{
			List<Tile> allTiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
			foreach (Tile current in allTiles)
			{
				if (!current.IsEmpty())
				{
					if (current.CurrentBlock.CanAttack)
					{
						SceneSingleton<EffectManager>.Instance.DamageUpgradeEffect(current.transform.position);
						if (type == ESkillType.Skill_TowerDamage)
						{
							SceneSingleton<UIDamageEffectPanel>.Instance.DamageUpgradeEffect(current.CurrentBlock.gameObject);
						}
						else if (type == ESkillType.Skill_TowerCriticalHit)
						{
							SceneSingleton<UIDamageEffectPanel>.Instance.CriticalUpgradeEffect(current.CurrentBlock.gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Skill_All refreshes every button whose type has an entry and skips the rest. Any other type
	/// is read straight from the dictionary, so it must already be present or the lookup throws.
	/// Only the first button of that type is updated.
	/// </summary>
	public void UpdateSkillButtons(ESkillType targetSkillType)
	{
		if (targetSkillType == ESkillType.Skill_All)
		{
			for (int i = 0; i < this.skillButtonList.Count; i++)
			{
				SkillButton skillButton = this.skillButtonList[i];
				ESkillType key = skillButton.type;
				if (this.skillStatusDict.ContainsKey(key))
				{
					int level = this.skillStatusDict[key];
					SkillData skillData = Singleton<GameDataManager>.Instance.GetSkillData(key, level);
					SkillData nextSkillData = Singleton<GameDataManager>.Instance.GetSkillData(key, level + 1);
					skillButton.SetSkillData(skillData, nextSkillData);
				}
			}
		}
		else
		{
			int level = this.skillStatusDict[targetSkillType];
			SkillData skillData = Singleton<GameDataManager>.Instance.GetSkillData(targetSkillType, level);
			SkillData nextSkillData = Singleton<GameDataManager>.Instance.GetSkillData(targetSkillType, level + 1);
			for (int j = 0; j < this.skillButtonList.Count; j++)
			{
				SkillButton skillButton = this.skillButtonList[j];
				if (skillButton.type == targetSkillType)
				{
					skillButton.SetSkillData(skillData, nextSkillData);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Asks every button to re-evaluate its own state without changing any skill level.
	/// </summary>
	public void UpdateSkillButtonsForCoin()
	{
		for (int i = 0; i < this.skillButtonList.Count; i++)
		{
			this.skillButtonList[i].UpdateButtonStatus();
		}
	}

	public GameObject GetSkillButton(ESkillType skillType)
	{
		for (int i = 0; i < this.skillButtonList.Count; i++)
		{
			if (this.skillButtonList[i].type == skillType)
			{
				return this.skillButtonList[i].gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns 1 both when the skill has no entry and when no data exists for its level, so callers
	/// always get a number.
	/// </summary>
	public float GetCurrentSkillValue(ESkillType skillType)
	{
		if (this.skillStatusDict.ContainsKey(skillType))
		{
			int level = this.skillStatusDict[skillType];
			SkillData skillData = Singleton<GameDataManager>.Instance.GetSkillData(skillType, level);
			if (skillData == null)
			{
				return 1f;
			}
			return skillData.Value;
		}
		else
		{
			return 1f;
		}
	}
	
	/// <summary>
	/// Enum keys are stored as their int values so the result can be saved without the enum type.
	/// </summary>
	public Dictionary<int, int> GetSkillArchiveData()
	{
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		foreach (KeyValuePair<ESkillType, int> current in this.skillStatusDict)
		{
			int key = (int)current.Key;
			int value = current.Value;
			dictionary.Add(key, value);
		}
		return dictionary;
	}

	/// <summary>
	/// Entries are overwritten or added one at a time, and types absent from archiveData keep their
	/// current level. All buttons are refreshed afterwards.
	/// </summary>
	public void RestoreArchiveData(Dictionary<int, int> archiveData)
	{
		foreach (KeyValuePair<int, int> current in archiveData)
		{
			ESkillType key = (ESkillType)current.Key;
			int value = current.Value;
			this.skillStatusDict[key] = value;
		}
		this.UpdateSkillButtons(ESkillType.Skill_All);
	}
}

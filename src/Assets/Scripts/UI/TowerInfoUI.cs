/*
 * Fills a two-column stats panel for a block. The left label lists localized stat names and the
 * right label lists the matching values, one per line. Both sequences must stay in the same order.
 */
using UnityEngine;

public class TowerInfoUI : MonoBehaviour {
	public UILabel infoNameLabel;
	public UILabel infoValueLabel;

	public void Set(Block block)
	{
		TowerData towerData = block.TowerData;

		string towerName 
		= Localization.Get(block.TowerData.Name);
		// Damage is scaled by the current tower-damage skill value and truncated to an int. The
		// other stats use fixed PassiveData factors.
		int damage = (int)(towerData.Damage * SceneSingleton<SkillManager>.Instance.GetCurrentSkillValue(ESkillType.Skill_TowerDamage));

		float attackSpeed = towerData.AttackSpeed * PassiveData.ATTACK_SPEED;
		float towerAttackRange = towerData.AttackRange * PassiveData.ATTACK_RANGE;
		float splashAttackRange = towerData.SplahRange + PassiveData.SPLASH_RAGNE;

		float criticalChance = PassiveData.CRITICAL_CHANCE;
		
		// SLOW_Rate is treated as the fraction of speed kept, so 0.7 shows as a 30% slow.
		float slowRate = (1f - PassiveData.SLOW_Rate) * 100;

		float slowTime = PassiveData.SLOW_TIME;
		
		infoNameLabel.text = string.Empty;

		infoNameLabel.text += Localization.Get("tower_name");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("tower_value");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_tower_damage");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_tower_attackspeed");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_tower_range");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_splash_range");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_tower_critical_rate");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_slow_rate");
		infoNameLabel.text += "\n";
		infoNameLabel.text += Localization.Get("mission_ui_slow_time");

		infoValueLabel.text = string.Empty;

		infoValueLabel.text += towerName;
		infoValueLabel.text += "\n";
		infoValueLabel.text += block.TowerData.Value.ToString();
		infoValueLabel.text += "\n";
		infoValueLabel.text += damage.ToString();
		infoValueLabel.text += "\n";
		infoValueLabel.text += attackSpeed.ToString() + "s";
		infoValueLabel.text += "\n";
		// Ranges are shown as game units times 10, rounded to whole metres by N0. For example, a
		// range of 2.5 shows as 25m.
		infoValueLabel.text += string.Format("{0:N0}m", towerAttackRange * 10f);
		infoValueLabel.text += "\n";
		infoValueLabel.text += string.Format("{0:N0}m", splashAttackRange * 10f);
		infoValueLabel.text += "\n";
		// The critical chance is printed without scaling, unlike the slow rate above.
		infoValueLabel.text += string.Format("{0:N0}%", criticalChance);
		infoValueLabel.text += "\n";
		infoValueLabel.text += string.Format("{0:N0}%", slowRate);
		infoValueLabel.text += "\n";
		infoValueLabel.text += string.Format("{0}s", slowTime);
	}
}

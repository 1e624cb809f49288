/*
 * Fills one stat row of the tower panel with a localized title, a value formatted from
 * PassiveData, and a gauge sprite and text color for the stat group. It also sets a progress bar
 * to the value divided by a fixed maximum for that stat. The towerStat field picks which stat is
 * shown, and UpdateStat runs once in Start and can be called again after passive values change.
 */
using UnityEngine;

public enum ETowerStat {
	Tower_Attack_Power,
	Tower_Attack_Speed,
	Tower_Attack_Range,
	Slow_Time,
	Slow_Rate,
	Splash_Range,
}

public class TowerStatObject : MonoBehaviour {
	public ETowerStat						towerStat;
	public UIProgressBar					progress;
	public UILabel							labelTitle;
	public UILabel							labelValue;
	public UISprite							guageSprite;
	/// <summary>
	/// Value text colors for the three stat groups (tower, slow and splash), each paired with its
	/// own gauge sprite below.
	/// </summary>
	private readonly Color					colorTower								= new Color(255f / 255f, 221f / 255f, 57f / 255f);
	private readonly Color					colorSlow								= new Color(33f / 255f, 197f / 255f, 245f / 255f);
	private readonly Color					colorSplash								= new Color(255f / 255f, 117f / 255f, 49f / 255f);

	// Use this for initialization
	void Start () {
		UpdateStat ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Returns the fraction of the bar to fill, and every caller here passes a nonzero constant
	/// total.
	/// </summary>
	private float GetRate(float cur, float total) {
		return cur / total;
	}

	public void UpdateStat() {
		if (towerStat == ETowerStat.Tower_Attack_Power) {
			labelTitle.text				= Localization.Get ("mission_ui_tower_critical_rate");
			float value					= PassiveData.CRITICAL_CHANCE;
			string valueStr				= string.Format ("{0:N0}%", value);
			labelValue.text				= valueStr;
			guageSprite.spriteName		= "2048_ui_stat bar_01";
			labelValue.color			= colorTower;
			progress.Set				(GetRate (value, 45f), true);
		} else if (towerStat == ETowerStat.Tower_Attack_Speed) {
			labelTitle.text				= Localization.Get ("mission_ui_tower_attackspeed");
			// For example, an ATTACK_SPEED of 0.8 gives (1 - 0.8) * 100 = 20, which is shown as
			// "+20%" and fills 20 / 50 = 0.4 of the bar.
			float value					= (1f - PassiveData.ATTACK_SPEED) * 100f;
			string valueStr				= string.Format ("+{0:N0}%", value);
			labelValue.text				= valueStr;
			guageSprite.spriteName		= "2048_ui_stat bar_01";
			labelValue.color			= colorTower;
			progress.Set				(GetRate (value, 50f), true);
		} else if (towerStat == ETowerStat.Tower_Attack_Range) {
			labelTitle.text				= Localization.Get ("mission_ui_tower_range");
			float value					= PassiveData.ATTACK_RANGE * 100f;
			string valueStr				= string.Format ("{0:N0}%", value);
			labelValue.text				= valueStr;
			guageSprite.spriteName		= "2048_ui_stat bar_01";
			labelValue.color			= colorTower;
			progress.Set				(GetRate (value, 270f), true);
		} else if (towerStat == ETowerStat.Slow_Time) {
			labelTitle.text				= Localization.Get ("mission_ui_slow_time");
			float value					= PassiveData.SLOW_TIME;
			// Unlike the percent rows, this one has no N0 rounding, so the raw float is printed
			// with an "s" suffix, and a 1-second value fills the whole bar.
			string valueStr				= string.Format ("{0}s", value);
			labelValue.text				= valueStr;
			guageSprite.spriteName		= "2048_ui_stat bar_02";
			labelValue.color			= colorSlow;
			progress.Set				(GetRate (value, 1f), true);
		} else if (towerStat == ETowerStat.Slow_Rate) {
			labelTitle.text				= Localization.Get ("mission_ui_slow_rate");
			float value					= (1f - PassiveData.SLOW_Rate) * 100f;
			string valueStr				= string.Format ("{0:N0}%", value);
			labelValue.text				= valueStr;
			guageSprite.spriteName		= "2048_ui_stat bar_02";
			labelValue.color			= colorSlow;
			progress.Set				(GetRate (value, 50f), true);
		} else if (towerStat == ETowerStat.Splash_Range) {
			labelTitle.text				= Localization.Get ("mission_ui_splash_range");
			// Scaled by 10 for display in meters, so 0.5 becomes "5m" and fills 5 / 7 of the bar.
			float value					= PassiveData.SPLASH_RAGNE * 10f;
			string valueStr				= string.Format ("{0}m", value);
			labelValue.text				= valueStr;
			guageSprite.spriteName		= "2048_ui_stat bar_03";
			labelValue.color			= colorSplash;
			progress.Set				(GetRate (value, 7f), true);
		}
	}
}

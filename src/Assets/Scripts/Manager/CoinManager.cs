/*
 * Keeps the player's coin balance, shows it on a label, and saves it to PlayerPrefs under GameCoin
 * every frame and on destroy. Every change goes through UpdateCoin. UpdateCoin raises a negative
 * balance to 0, refreshes the label, checks the get_coin mission and updates the skill buttons.
 */
using UnityEngine;

public class CoinManager : SceneSingleton<CoinManager>
{
    private int coin;

    public UILabel coinLabel;

    void Start()
    {
    }

    void Update()
    {
        PreserveCoin();
    }

    /// <summary>
    /// Reloads the saved balance; a missing key gives 0.
    /// </summary>
    public void Reset() {
        Debug.Log("金币Reset"+PlayerPrefs.GetInt("GameCoin"));
        coin = PlayerPrefs.GetInt("GameCoin");
        UpdateCoin();
    }

    private void UpdateCoin()
    {
        Debug.Log("金币UpdateCoin");
        if (coin < 0)
        {
            coin = 0;
        }

        coinLabel.text = string.Format("{0:N0}",coin);

        Singleton<MissionManager>.Instance.Check("get_coin", MissionData.EQUAL_OR_GREATER_THEN, coin);

        // Update Skill Button
        SceneSingleton<SkillManager>.Instance.UpdateSkillButtonsForCoin();
    }

    public void AddCoin(int amount)
    {
        Debug.Log("添加金币" + amount);
        coin += amount;
        UpdateCoin();
    }

    public void SetCoin(int amount)
    {
        Debug.Log("设置金币" + amount);
        coin = amount;
        UpdateCoin();
    }

    /// <summary>
    /// Spends only when the balance covers the amount, e.g. 50 coins allow spending 50 but not 51;
    /// otherwise nothing changes.
    /// </summary>
    public bool UseCoin(int amount)
    {
        Debug.Log("消耗金币" + amount);
        if (coin >= 0 && (coin - amount) >= 0)
        {
            coin -= amount;
            UpdateCoin();
            return true;
        }
        Debug.Log("金币不足");
        return false;
    }

    public bool CanUseCoin(int amount)
    {
        return coin >= amount;
    }
    
    public void PreserveCoin()
    {
		PlayerPrefs.SetInt("GameCoin",coin);
    }

    void OnDestroy()
    {
        PreserveCoin();
        Debug.Log("金币OnDestroy");
    }

    public int Coin
    {
        get
        {
            Debug.Log("获取金币");
            return coin;
        }
    }
}

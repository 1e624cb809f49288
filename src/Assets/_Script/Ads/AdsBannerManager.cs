using UnityEngine;

/// <summary>
/// 배너 광고.. 보이는지만 가진다. 광고가 꺼져 있거나 광고 제거를 산 유저에게는 띄우지 않는다.
/// </summary>
public class AdsBannerManager : SceneSingleton<AdsBannerManager>
{
	bool bannerShown;

	void Start()
	{
		Load();
	}

	public void Load()
	{
		if (!AdsManager.Instance.adEnabled)
		{
			return;
		}

		if (SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser())
		{
			Debug.Log("AdsBannerManager :: no banner for a no-ad user");
			return;
		}

		bannerShown = true;
		Debug.Log("AdsBannerManager :: banner shown");
	}

	public void Hide()
	{
		if (!bannerShown)
			return;

		bannerShown = false;
		Debug.Log("AdsBannerManager :: banner hidden");
	}
}

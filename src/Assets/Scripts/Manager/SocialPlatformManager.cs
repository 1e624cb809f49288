/*
 * Wraps Unity's Social API for leaderboards and achievements on either Google Play Games or Amazon
 * GameCircle. Awake picks the platform and the default leaderboard id from the device type.
 * InitSocialPlatform must then run to activate that platform, store it in activePlatform and start
 * sign-in. The show methods open the native UI at once when the user is signed in; otherwise they
 * sign in first and open it on success. The report methods pass scores and progress to the active
 * platform.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformManager : Singleton<SocialPlatformManager>
{
	public static string leaderboard_id_google = "YOUR_GOOGLE_LEADERBOARD_ID";
	
	public static string leaderboard_id_apple = "YOUR_APPLE_LEADERBOARD_ID";
	
	public static string leaderboard_id_amazon = "YOUR_AMAZON_LEADERBOARD_ID";

	public string default_leaderboard_id = string.Empty;

	public ISocialPlatform activePlatform;
	
	/// <summary>
	/// This is static, so it is shared by all instances and holds whatever the last Awake set.
	/// </summary>
	public static AndroidPlatformType androidPlatformType;
	
	/// <summary>
	/// Cached so each show method builds its sign-in callback once and reuses it on later calls.
	/// </summary>
	private static Action<bool> leaderboardAuthenticateCallback;
	
	private static Action<bool> achievementAuthenticateCallback;

	/// <summary>
	/// False until InitSocialPlatform has set activePlatform, and false while the local user is not
	/// signed in.
	/// </summary>
	public bool IsPlayerAuthenticated
	{
		get
		{
			return this.activePlatform != null && this.activePlatform.localUser != null && this.activePlatform.localUser.authenticated;
		}
	}

	private void Awake()
	{
		if (Utility.IsAmazonDevice)
		{
			SocialPlatformManager.androidPlatformType = AndroidPlatformType.GameCircle;
			this.default_leaderboard_id = SocialPlatformManager.leaderboard_id_amazon;
		}
		else
		{
			SocialPlatformManager.androidPlatformType = AndroidPlatformType.PlayGames;
			this.default_leaderboard_id = SocialPlatformManager.leaderboard_id_google;
		}
	}
	
	public void InitSocialPlatform()
	{
		if (SocialPlatformManager.androidPlatformType == AndroidPlatformType.PlayGames)
		{
			GooglePlayGames.PlayGamesPlatform.Activate();
		}
		else if (SocialPlatformManager.androidPlatformType == AndroidPlatformType.GameCircle)
		{
			// A GameCircleManager child is created before GameCircleSocial is made Social.Active.
			GameObject gameObject = new GameObject("GameCircleManager");
			NGUITools.AddChild<GameCircleManager>(gameObject);
			UnityEngine.Social.Active = GameCircleSocial.Instance;
		}
		// Read after the branch so it holds whichever implementation is now active.
		this.activePlatform = UnityEngine.Social.Active;
		UnityEngine.Social.localUser.Authenticate(new Action<bool>(this.DefaultAuthenticateCallback));
	}
	
	public void ShowLeaderboardUI()
	{
		if (UnityEngine.Social.localUser.authenticated)
		{
			UnityEngine.Social.ShowLeaderboardUI();
		}
		else
		{
			ILocalUser localUser = UnityEngine.Social.localUser;
			if (SocialPlatformManager.leaderboardAuthenticateCallback == null)
			{
				SocialPlatformManager.leaderboardAuthenticateCallback = new Action<bool>(delegate(bool success)
				{
					if (success)
					{
						UnityEngine.Social.ShowLeaderboardUI();
					}
				});
			}
			// If sign-in fails, the callback does nothing and the leaderboard stays closed.
			localUser.Authenticate(SocialPlatformManager.leaderboardAuthenticateCallback);
		}
	}

	public void ShowAchievementUI()
	{
		if (UnityEngine.Social.localUser.authenticated)
		{
			UnityEngine.Social.ShowAchievementsUI();
		}
		else
		{
			ILocalUser localUser = UnityEngine.Social.localUser;
			if (SocialPlatformManager.achievementAuthenticateCallback == null)
			{
				SocialPlatformManager.achievementAuthenticateCallback = new Action<bool>(delegate(bool success)
				{
					if (success)
					{
						UnityEngine.Social.ShowAchievementsUI();
					}
				});
			}
			localUser.Authenticate(SocialPlatformManager.achievementAuthenticateCallback);
		}
	}

	public void ReportProgress(string id, float value)
	{
		// A null or empty id is ignored without any message.
		if (!string.IsNullOrEmpty(id))
		{
			UnityEngine.Social.ReportProgress(id, value, null);
		}
	}

	public void ReportScore(int value, string id)
	{
		// A missing id falls back to the leaderboard chosen in Awake. If that is empty too,
		// nothing is reported.
		if (string.IsNullOrEmpty(id))
		{
			id = this.default_leaderboard_id;
		}
		if (!string.IsNullOrEmpty(id))
		{
			// The callback only logs the outcome; the result is not returned to the caller.
			UnityEngine.Social.ReportScore(value, id, delegate(bool success)
			{
				if (success)
				{
					Debug.Log("SocialPlatformManager.ReportScore Complete");
					Debug.Log(string.Format("id : {0} - value : {1}", id, value));
				}
				else
				{
					Debug.LogWarning("SocialPlatformManager.ReportScore Fail");
					Debug.Log(string.Format("id : {0} - value : {1}", id, value));
				}
			});
		}
	}

	public void DefaultAuthenticateCallback(bool success)
	{
		if (success)
		{
			Debug.Log("SocialPlatform Authenticate Complete");
		}
		else
		{
			Debug.LogWarning("SocialPlatform Authenticate Fail");
		}
	}
}

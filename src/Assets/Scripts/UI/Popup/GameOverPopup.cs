/*
 * Result screen shown when a game ends. SetSuccess fills the result labels and the matching
 * share-card labels from the score, game and zombie managers, picks a success or failure look,
 * logs a game-over event, starts a looping new-record pulse on a high score and may ask for a
 * review. The share button switches to a share panel in camera mode. The camera button runs a
 * coroutine that captures a screenshot and then swaps in the share button, whose handler passes
 * the stored file name to the native share manager. OK restarts and may show a video ad, Continue
 * returns to the game UI, and Go Main moves to the map scene.
 */
using UnityEngine;
using System.Collections;

public class GameOverPopup : MonoBehaviour 
{
	public UILabel scoreLabel;
	public UILabel timeLabel;
	public UILabel turnLable;
	public UILabel zombieKillLabel;

	public UILabel shareScoreLabel;
	public UILabel shareTimeLabel;
	public UILabel shareTurnLable;
	public UILabel shareZombieKillLabel;
	public UILabel shareZombieWaveLabel;
	public UISprite shareMainImage;
	public UISprite bgSprite;
	public GameObject sharePopupObject;
	public GameObject sharePannelObject;

	public GameObject gameOverPopupObject;

	public UISprite mainImage;
	public UILabel popupTitleLabel;

	public UIButton buttonShare;
	public UIButton buttonCameara;
	public UISprite whiteSprite;

	string lastScreenShotFileName;

	public GameObject newRecordObject;

	public UIButton buttonOk;
	public UIButton buttonContinue;
	
	void Start()
	{
		SceneSingleton<GameArchiveManager>.Instance.ClearArchiveData();
	}

	void Update()
	{
	}
	
	/// <summary>
	/// Each call opens in result mode: the main view is shown and both share objects are hidden,
	/// whatever mode the popup was in before.
	/// </summary>
	public void SetSuccess(bool success)
	{
		this.UpdateUI(success);
		
		gameOverPopupObject.gameObject.SetActive(true);

		sharePopupObject.gameObject.SetActive(false);
		sharePannelObject.gameObject.SetActive(false);
	}
	
	void UpdateUI(bool success)
	{
		if (success)
		{
			// The int overload of Random.Range excludes its maximum, so spriteIndex is 1 to 8. The
			// {0:00} format pads it to two digits, so 3 gives "2048_popup_result_zombie03".
			int spriteIndex = Random.Range(1, 9);
			string spriteName = string.Format("2048_popup_result_zombie{0:00}", spriteIndex);
			mainImage.spriteName = spriteName;
			// On success the image name is still chosen, because it is copied to the share card
			// below, but the main image stays hidden and only Continue is offered.
			mainImage.gameObject.SetActive(false);
			popupTitleLabel.text = Localization.Get("game_over_success");
			popupTitleLabel.color = new Color(197/255.0f, 235/255.0f, 230/255.0f);
			bgSprite.spriteName = "2048_popup_result02";

			buttonOk.gameObject.SetActive(false);
			buttonContinue.gameObject.SetActive(true);
		}
		else
		{
			int spriteIndex = Random.Range(1, 9);
			string spriteName = string.Format("2048_popup_result_zombie{0:00}", spriteIndex);
			mainImage.gameObject.SetActive(true);
			mainImage.spriteName = spriteName;
			popupTitleLabel.text = Localization.Get("game_over_fail");
			popupTitleLabel.color = new Color(214/255.0f, 177/255.0f, 176/255.0f);
			bgSprite.spriteName = "2048_popup_result";

			buttonOk.gameObject.SetActive(true);
			buttonContinue.gameObject.SetActive(false);
		}

		// Copied after either branch so the share card always uses the zombie image picked above,
		// even when the main image is hidden.
		shareMainImage.spriteName = mainImage.spriteName;

		int score = SceneSingleton<ScoreManager>.Instance.GetCurrentScore();
		// N0 adds group separators and no decimals, so 12345 shows as "12,345" under an English
		// culture.
		scoreLabel.text = string.Format("{0:N0}", score);
		shareScoreLabel.text = string.Format("{0:N0}", score);

		string gameDurationTime = SceneSingleton<GameManager>.Instance.GetGameDuration();
		timeLabel.text = gameDurationTime;
		shareTimeLabel.text = gameDurationTime;

		int turn = SceneSingleton<GameManager>.Instance.GetTotalTurns();
		turnLable.text = string.Format("{0:N0}", turn);
		shareTurnLable.text = string.Format("{0:N0}", turn);

		int zombieKills = SceneSingleton<ZombieManager>.Instance.GetZombieKills();
		zombieKillLabel.text = string.Format("{0:N0}", zombieKills);
		shareZombieKillLabel.text = string.Format("{0:N0}", zombieKills);

		// The wave is shown counting from 1, while the tracking event below sends the zero-based
		// wave index.
		shareZombieWaveLabel.text = string.Format("{0:N0}", SceneSingleton<GameManager>.Instance.GetWaveIndex() + 1);

		// event 
		SceneSingleton<EventTrackingManager>.Instance.EventGameOver(turn, SceneSingleton<GameManager>.Instance.GetWaveIndex(), SceneSingleton<GameManager>.Instance.GetWaveCallCount(), SceneSingleton<SkillManager>.Instance.upgradeTowerCount, SceneSingleton<SkillManager>.Instance.attackSpeedCount, SceneSingleton<ItemManager>.Instance.hammerUseCount, SceneSingleton<CoinManager>.Instance.Coin, SceneSingleton<GameManager>.Instance.IsAdStartGame());

		// record
		if (SceneSingleton<ScoreManager>.Instance.isGetHighScore)
		{
			newRecordObject.gameObject.SetActive(true);
			// The coroutine was started by name, so it can be stopped by name. Stopping first
			// keeps a repeated SetSuccess call from running two endless pulse loops.
			StopCoroutine("NewRecordAnimationCoroutine");
			StartCoroutine("NewRecordAnimationCoroutine");
		}
		else
		{
			newRecordObject.gameObject.SetActive(false);
		}

		// review popup
		if (SceneSingleton<GameManager>.Instance.CheckReviewPopupCondition())
		{
			SceneSingleton<GameManager>.Instance.ShowReviewRequestPopup();
		}
	}

	public void OnShareButtonClicked()
	{
		// The pulse loop never ends on its own, so it is stopped before the result view is hidden,
		// and closing share mode does not restart it.
		StopCoroutine("NewRecordAnimationCoroutine");

		gameOverPopupObject.SetActive(false);
		sharePopupObject.SetActive(true);
		sharePannelObject.SetActive(true);
		SceneSingleton<AdsBannerManager>.Instance.Hide();
		// Share mode starts with the camera button; the share button only appears once
		// ProcessScreenshotCoroutine has captured a file.
		ChangeShareMode(false);
		SceneSingleton<CameraEffectController>.Instance.SetScreenShotMode(true);

		// event
		SceneSingleton<EventTrackingManager>.Instance.EventShare("gameover_popup");
	}
	
	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);

		SceneSingleton<EventTrackingManager>.Instance.EventStage("retry", Singleton<GameModeManager>.Instance.CurrentGameMode);
		SceneSingleton<EventTrackingManager>.Instance.EventStartStage(Singleton<GameModeManager>.Instance.CurrentGameMode);

		SceneSingleton<GameManager>.Instance.OnStartGameButtonClicked();

		// A video ad is considered only when ads are enabled, the user has not bought ad removal,
		// test mode is off and the minimum time between ads has passed. If the ad is not ready, it
		// is loaded so a later game over can show it.
		if(AdsManager.Instance.adEnabled && !SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser() && Config.IS_TEST_MODE == false && AdsManager.Instance.IsExceedMinAdTime())
		{
			if(AdsManager.Instance.IsReady("GameOverVideo"))
			{
				AdsManager.Instance.ShowAds("GameOverVideo");
			}
			else
			{
				AdsManager.Instance.LoadAd("GameOverVideo");
			}
		}
	}
	
	public void OnContinueButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);
		
		SceneSingleton<UIControlManager>.Instance.UpdateGameModeUI();
		
		SceneSingleton<CameraEffectController>.Instance.ClearTarget();
		SceneSingleton<CameraEffectController>.Instance.ZoomOut();
	}

	private readonly string downloadUrl = "http://download.example/game";

	public void OnShowRankButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		Singleton<SocialPlatformManager>.Instance.ShowLeaderboardUI();

		AdsManager.Instance.isOutOfFocusForAds = true;
	}
	
	public void OnCloseShareModeButtonClicked()
	{
		gameOverPopupObject.SetActive(true);
		sharePopupObject.SetActive(false);
		sharePannelObject.SetActive(false);
		// Removes the captured screenshot and undoes the banner Hide from OnShareButtonClicked,
		// reloading the banner unless ads were purchased away.
		SceneSingleton<NativeShareManager>.Instance.DeleteScreenshot();

		if(!SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser())
		{
			SceneSingleton<AdsBannerManager>.Instance.Load();
		}
	}

	IEnumerator ProcessScreenshotCoroutine()
	{
		Vector3 originalPos = sharePannelObject.transform.localPosition;
		// The share panel is moved 10000 units up to take it out of view. WaitForEndOfFrame lets
		// the frame finish rendering before MakeScreenshot captures it.
		sharePannelObject.transform.localPosition = new Vector3(0, 10000, 0);
		
		yield return new WaitForEndOfFrame();
	
		lastScreenShotFileName = SceneSingleton<NativeShareManager>.Instance.MakeScreenshot();
		
		TransformBehaviour alphaTB = TransformBehaviour.GetTransformBehaviour(whiteSprite.gameObject);

		if(alphaTB != null)
		{
			alphaTB.ignoreTimeScale = true;
			// White flash fades alpha from 1 to 0 over 0.5 seconds, ignoring time scale so it
			// still plays if the game is paused.
			alphaTB.PlayAnimation(alphaTB.alphaFunc, new TransformData<float>(1, 0, 0.5f));
		}

		yield return new WaitForEndOfFrame();
 
		// The panel returns one frame after the capture, and only then does the share button
		// replace the camera button.
		sharePannelObject.transform.localPosition = originalPos;
		ChangeShareMode(true);
	}

	public void OnCameraButtonClicked()
	{
		StartCoroutine("ProcessScreenshotCoroutine");
	}

	public void OnSicalShareButtonClicked()
	{
		string shareTag = Localization.Get("share_tag");
		if(string.IsNullOrEmpty(shareTag))
		{
			// Fallback tag used when the localization table returns null or an empty string for
			// "share_tag".
			shareTag = "#DEAD2048";
		}

		string shareMessage = string.Format("{0}", shareTag);
		// lastScreenShotFileName is set only by ProcessScreenshotCoroutine, which is also the only
		// place that reveals this button.
		SceneSingleton<NativeShareManager>.Instance.ShareScreenshotShare(lastScreenShotFileName, shareMessage, string.Empty, false);

		// event
		SceneSingleton<EventTrackingManager>.Instance.EventShare("share_popup");
	}

	IEnumerator NewRecordAnimationCoroutine()
	{
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(newRecordObject.gameObject);
		if(tb != null)
		{
			tb.ignoreTimeScale = true;
			float duration = 0.8f;
			// Repeats until stopped or destroyed: every 0.8 real-time seconds it plays a bounce
			// from scale 1 to 1.1. While the object is inactive the bounce is skipped, but the
			// wait keeps running. Without a TransformBehaviour, the coroutine ends at once.
			while(true)
			{
				if(tb.gameObject.activeSelf)
				{
					tb.PlayAnimation(tb.scaleFunc, new TransformData<float>(1, 1.1f, duration, TransformMethod.Bounce));
				}
				yield return new WaitForSecondsRealtime(duration);
			}
		}
	}

	/// <summary>
	/// true shows the share button after a capture; false shows the camera button before one.
	/// </summary>
	void ChangeShareMode(bool showShareButton)
	{
		if(showShareButton)
		{
			buttonShare.gameObject.SetActive(true);
			buttonCameara.gameObject.SetActive(false);
		}
		else
		{
			buttonShare.gameObject.SetActive(false);
			buttonCameara.gameObject.SetActive(true);
		}
	}

	public void OnGoMainButtonClicked()
	{
		SceneSingleton<EventTrackingManager>.Instance.EventStage("main", Singleton<GameModeManager>.Instance.CurrentGameMode);
		// The popup is not closed or destroyed here; it leaves with the scene change.
		SceneSingleton<GameManager>.Instance.MoveMapScene();
	}
}

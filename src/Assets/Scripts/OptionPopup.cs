/*
 * Drives the options popup. Start and each sound toggle redraw the BGM and SFX icons and labels
 * from OptionManager, and the other buttons hand work to singletons: sound, popups, social
 * platform, purchases and scene changes. The social link button opens an app deep link first.
 * After one real-time second, a coroutine opens the web page only if OnApplicationPause never
 * reported a pause in the meantime. mIsAppLeft is the state shared by the pause callback, the
 * click handler and the two coroutines.
 */
using UnityEngine;
using System.Collections;

public class OptionPopup : MonoBehaviour {

	public UISprite bgmIconSprite;
	public UILabel bgmLabel;
	
	public UISprite sfxIconSprite;
	public UILabel sfxLabel;	
	
	public UISprite socialLinkButtonSprite;

	public UISprite missionButtonSprite;
	public Collider missionButtonCollider;

	/// <summary>
	/// Set by OnApplicationPause and cleared by the social link click and by the coroutines; it
	/// tells them whether another app took over after the deep link.
	/// </summary>
	private bool mIsAppLeft = false;

	/// <summary>
	/// Components are 0–255 values divided by 255 because Unity colours use 0..1, e.g. 49/255 ≈
	/// 0.192; the brighter grey marks the off state.
	/// </summary>
	private readonly Color colorOnLabel = new Color(49/255.0f, 36/255.0f, 36/255.0f);
	private readonly Color colorOffLabel = new Color(54/255.0f, 54/255.0f, 54/255.0f);

	// Use this for initialization
	void Start () {
		ResetButtonSprites();
	}

	void OnApplicationPause(bool paused) {
		// OR-assignment latches true: a later resume (paused == false) does not clear it, so the
		// coroutine still sees that the app was left during the wait.
		mIsAppLeft |= paused;
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Rebuilds the visuals purely from OptionManager, so it must run after every BGM or SFX toggle
	/// to keep icon, text and colour in step with the stored setting.
	/// </summary>
	void ResetButtonSprites() {
		bool isBgmOn = OptionManager.Instance.BGM;
		bool isSfxOn = OptionManager.Instance.SFX;

		bgmIconSprite.spriteName = isBgmOn ? "2048_ui_bt_02" : "2048_ui_bt_03";
		if(isBgmOn) {
			bgmLabel.text = Localization.Get("on");
			bgmLabel.color = colorOnLabel;
		}
		else {
			bgmLabel.text = Localization.Get("off");
			bgmLabel.color = colorOffLabel;
		}

		sfxIconSprite.spriteName = isSfxOn ? "2048_ui_bt_02" : "2048_ui_bt_03";
		if(isSfxOn) {
			sfxLabel.text = Localization.Get("on");
			sfxLabel.color = colorOnLabel;
		}
		else {
			sfxLabel.text = Localization.Get("off");
			sfxLabel.color = colorOffLabel;
		}

		// The social sprite is optional in the prefab, and the Japanese system language selects
		// the other sprite so the icon matches the link that OnSocialLinkButtonClicked opens.
		if (socialLinkButtonSprite != null)
		{
			if (Application.systemLanguage == SystemLanguage.Japanese)
			{
				socialLinkButtonSprite.spriteName = "2048_ui_bt_twit02";
			}
			else
			{
				socialLinkButtonSprite.spriteName = "2048_ui_bt_facebook02";
			}
		}
	}

	public void OnCloseButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		// PopupManager is told before the object goes away; Unity defers destruction to the end of
		// the frame, so the rest of the method still runs.
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);
	}

	public void OnBgmButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		// The setting is flipped first, so the sprites and the BGM branch below both read the new
		// value.
		OptionManager.Instance.BGM = !OptionManager.Instance.BGM;
		ResetButtonSprites();

		if(OptionManager.Instance.BGM) {
			// With no game mode set (EGameMode.Invaild), the map music is started; otherwise the
			// in-game music plays.
			if(Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Invaild) {
				BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.Map);
			}
			else {
				BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.NormalGame);
			}
		}
		else {
			BgmSoundManager.Instance.StopAndUnloadBGM();
		}
	}

	public void OnSfxButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		OptionManager.Instance.SFX = !OptionManager.Instance.SFX;
		ResetButtonSprites();
	}

	public void OnAchievementButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		Singleton<SocialPlatformManager>.Instance.ShowAchievementUI();
		
		AdsManager.Instance.isOutOfFocusForAds = true;
	}

	public void OnLeaderBoardButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		Singleton<SocialPlatformManager>.Instance.ShowLeaderboardUI();
		
		AdsManager.Instance.isOutOfFocusForAds = true;
	}
	
	public void OnRestorePurchaseButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		IAPHelper.Instance.RestorePurchase();
	}
	
	public void OnTutorialButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Tutorial_Popup);
		DestroyObject(this.gameObject);
	}

	public void OnRestartButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);

		SceneSingleton<EventTrackingManager>.Instance.EventStage("retry", Singleton<GameModeManager>.Instance.CurrentGameMode);
		SceneSingleton<EventTrackingManager>.Instance.EventStartStage(Singleton<GameModeManager>.Instance.CurrentGameMode);
		SceneSingleton<GameManager>.Instance.OnStartGameButtonClicked();
	}

	public void OnCollectionButtonClicked() {
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Collection_Popup);
		DestroyObject(this.gameObject);
	}

	public void OnMissionListButtonClicked() {
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_MissionList_Popup);
		DestroyObject(this.gameObject);
	}

	public void OnLanguageButtonClicked() {
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Language_Popup);
		DestroyObject(this.gameObject);
	}

	public void OnSocialLinkButtonClicked()
	{
		Debug.Log("OnSocialLinkButtonClicked");
		// Cleared before starting the coroutine, so a pause from some earlier moment cannot
		// suppress the web fallback.
		mIsAppLeft = false;

		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			// Coroutines started by name can be stopped by name; stopping first keeps a double tap
			// from running two fallback timers at once.
			StopCoroutine("OpenTwitterCoroutine");
			StartCoroutine("OpenTwitterCoroutine");
		}
		else
		{
			StopCoroutine("OpenFacebookCoroutine");
			StartCoroutine("OpenFacebookCoroutine");
		}
	}

	public void OnGoMainButtonClicked() {
		// Archive data is saved before the scene change so progress is written while the game
		// scene's managers still exist.
		SceneSingleton<GameArchiveManager>.Instance.SaveArchiveData();

		SceneSingleton<GameManager>.Instance.MoveMapScene();
	}
	
	IEnumerator OpenFacebookCoroutine()
	{
		Application.OpenURL("fb://page/000000000000000");

		// Realtime wait ignores Time.timeScale, so the one-second check still elapses if the game
		// speed is paused.
		yield return new WaitForSecondsRealtime(1f);

		// A pause during the wait means the deep link opened its app, so the flag is consumed and
		// no browser page is opened; otherwise the web URL is the fallback.
		if(mIsAppLeft) {
			mIsAppLeft = false;
		}
		else {
			Application.OpenURL("https://www.facebook.com/example-page-000000000000000/");
		}
		
		AdsManager.Instance.isOutOfFocusForAds = true;
	}

	IEnumerator OpenTwitterCoroutine()
	{
		Application.OpenURL("twitter:///user?screen_name=example_account");

		yield return new WaitForSecondsRealtime(1f);

		if(mIsAppLeft) {
			mIsAppLeft = false;
		}
		else {
			Application.OpenURL("http://www.twitter.com/example_account");
		}
		
		AdsManager.Instance.isOutOfFocusForAds = true;
	}
}

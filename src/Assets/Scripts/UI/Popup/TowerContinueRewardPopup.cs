/*
 * Runs a three-card reward pick. Start derives three tower values from the best tower score and
 * shows them, then a coroutine flips the cards face down, slides them and makes them tappable.
 * Opening a card draws one reward by weight and moves it under the tapped card, puts the other two
 * under the remaining cards, and reveals all three with the drawn one highlighted. OK grants the
 * drawn tower as a block on an empty tile and closes the popup. adRewardObjectList, cardObjectList
 * and rateList are indexed in parallel and need three entries each.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TowerContinueRewardPopup : MonoBehaviour {
	public UISprite bgSprite;
	public List<TowerContinueAdsRewardObject> adRewardObjectList;
	public List<GameObject> cardObjectList;

	[SerializeField]
	List<int> rateList;

	public UIButton okButton = null;
	public UILabel descLabel = null;
	
	int rewardTowerValue = 0;
	// Use this for initialization
	void Start ()
	{
		float height = SceneSingleton<CameraEffectController>.Instance.height;
		float width = SceneSingleton<CameraEffectController>.Instance.width;

		bgSprite.width = (int)width;

		InitTowerRewards();

		StartCoroutine(CloseCardCoroutine());

		okButton.gameObject.SetActive(false);
		descLabel.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	void InitTowerRewards()
	{
		foreach(var card in cardObjectList)
		{
			card.SetActive(false);
		}

		int maxTower = SceneSingleton<ScoreManager>.Instance.GetMaxTowerScore();

		int firstsTowerValue = maxTower/2;

		// This is the truncated power of two of the first reward. For example, a best tower of
		// 4096 gives a first reward of 2048 and expoNum 11.
		int expoNum = (int)Mathf.Log(firstsTowerValue, 2);

		int firstsTowerRandomCount = (expoNum - 7);
		// Each power above 2^7 adds a quarter step, with a floor of 1. expoNum 11 gives 4/4 = 1,
		// and expoNum 15 gives 8/4 = 2.
		int towerRandomStep = firstsTowerRandomCount / 4;

		if(towerRandomStep < 1)
			towerRandomStep = 1;
	
		// Integer Random.Range excludes its upper bound, so expoNum 11 with step 1 gives a second
		// reward from 2^7 to 2^10. Max(8, ...) keeps the range non-empty, so low scores always
		// give 128.
		int secondsTowerValue = (int)Mathf.Pow(2, Random.Range(7, Mathf.Max(8, expoNum + 1 - towerRandomStep)));

		int secondsTowerExpoNum = (int)Mathf.Log(secondsTowerValue, 2);
		// The third range ends two steps below the second reward's exponent. A second reward of
		// 1024 (exponent 10) with step 1 gives Range(7, 8), so the third is 128.
		int thirdTowerValue = (int)Mathf.Pow(2, Random.Range(7, Mathf.Max(8, secondsTowerExpoNum - towerRandomStep * 2)));

		rateList = new List<int>();
		// GetRewardObjectRate returns 5 for every value, so the draw in SelectAndAlignRewardObject
		// is uniform across the three rewards.
		int firstRate = GetRewardObjectRate(firstsTowerValue);
		rateList.Add(firstRate);

		int secondsRate = GetRewardObjectRate(secondsTowerValue);
		rateList.Add(secondsRate);

		int thirdRate = GetRewardObjectRate(thirdTowerValue);
		rateList.Add(thirdRate);

		adRewardObjectList[0].SetTower(firstsTowerValue);
		adRewardObjectList[1].SetTower(secondsTowerValue);
		adRewardObjectList[2].SetTower(thirdTowerValue);
	}

	/// <summary>
	/// Returns the draw weight for a tower value. Every branch and the fallback return 5.
	/// </summary>
	int GetRewardObjectRate(int towerValue)
	{
		if (towerValue == (int)Mathf.Pow(2, 7))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 8))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 9))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 10))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 11))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 12))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 13))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 14))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 15))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 16))
			return 5;
		else if(towerValue == (int)Mathf.Pow(2, 17))
			return 5;

		return 5;
	}

	void SelectAndAlignRewardObject(int selectCard)
	{
		int totalRate = 0;

		foreach(var rate in rateList)
		{
			totalRate += rate;
		}

		// Picks a point in [0, totalRate) and maps it to cumulative bands. With weights 5, 5, 5,
		// the values 0–4 pick index 0, 5–9 pick index 1 and 10–14 pick index 2.
		int	randomRate = Random.Range(0, totalRate);

		int randomRewardIndex = 0;

		if(randomRate >= 0 && randomRate < rateList[0])
		{
			randomRewardIndex = 0;
		}
		else if(randomRate >= rateList[0] && randomRate < rateList[0] + rateList[1])
		{
			randomRewardIndex = 1;
		}
		else
		{
			randomRewardIndex = 2;
		}


		// The drawn reward is always placed at the tapped card, so the player's pick shows the
		// reward they get.
		adRewardObjectList[randomRewardIndex].gameObject.transform.localPosition = cardObjectList[selectCard].transform.localPosition;

		List<GameObject> otherCardList = new List<GameObject>();

		for(int i = 0; i < cardObjectList.Count; ++i)
		{
			if(i != selectCard)
				otherCardList.Add(cardObjectList[i]);
		}

		List<GameObject> rejectCardList = new List<GameObject>();

		for(int i = 0; i < adRewardObjectList.Count; ++i)
		{
			if(i != randomRewardIndex)
				rejectCardList.Add(adRewardObjectList[i].gameObject);
		}

		// The rejected rewards take the untapped card positions in index order. Both lists hold
		// two entries when there are three cards.
		for(int i = 0; i < rejectCardList.Count; ++i)
		{
			rejectCardList[i].gameObject.transform.localPosition = otherCardList[i].transform.localPosition;
		}

		rewardTowerValue = adRewardObjectList[randomRewardIndex].rewardTowerValue;
		
		// The loop bound is cardObjectList.Count but it also indexes adRewardObjectList, so the
		// two lists must be the same length.
		for(int i = 0; i < cardObjectList.Count; ++i)
		{
			cardObjectList[i].SetActive(false);
			adRewardObjectList[i].CardOpened(true);
		}
		
		foreach(var towerObject in adRewardObjectList)
		{
			towerObject.gameObject.SetActive(true);
		}

		adRewardObjectList[randomRewardIndex].SetSelect(true);
	}


	public void OnOkButtonClicked()
	{
		// rewardTowerValue stays 0 until a card is opened. Pressing OK first draws as if the left
		// card had been chosen, so a real tower is always granted.
		if(rewardTowerValue == 0)
		{
			SelectAndAlignRewardObject(0);
		}

		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
		SceneSingleton<GameManager>.Instance.MakeRewardBlockOnEmptyTile(rewardTowerValue);
		DestroyObject(this.gameObject);	
	}

	public void OnOpenLeftCard()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SelectAndAlignRewardObject(0);

		okButton.gameObject.SetActive(true);
		descLabel.gameObject.SetActive(false);

	
		SoundManager.PlayGameSceneSound(EGameSceneSound.MissionCompleted);
	}

	public void OnOpenCenterCard()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SelectAndAlignRewardObject(1);

		okButton.gameObject.SetActive(true);
		descLabel.gameObject.SetActive(false);
	
		SoundManager.PlayGameSceneSound(EGameSceneSound.MissionCompleted);
	}

	public void OnOpenRightCard()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SelectAndAlignRewardObject(2);	

		okButton.gameObject.SetActive(true);
		descLabel.gameObject.SetActive(false);

		SoundManager.PlayGameSceneSound(EGameSceneSound.MissionCompleted);
	}

	/// <summary>
	/// Shows the reward faces for two real seconds, then pauses the game and turns the cards face
	/// down 0.3 s apart.
	/// </summary>
	IEnumerator CloseCardCoroutine ()
	{
		yield return new WaitForSecondsRealtime(2f);

		SceneSingleton<GameSpeedManager>.Instance.Pause();

		for(int i = 0; i < cardObjectList.Count; ++i)
		{
			adRewardObjectList [i].CardOpened (false);

			cardObjectList[i].SetActive(true);
			// Colliders stay off through the flip and slide so that no card can be opened
			// mid-animation. They are turned back on at the end.
			cardObjectList[i].GetComponent<BoxCollider>().enabled = false;

			SoundManager.PlayGameSceneSound(EGameSceneSound.ButtonClick);

			yield return new WaitForSecondsRealtime (0.3f);
		}

		foreach (var rewardObject in adRewardObjectList)
		{
			rewardObject.gameObject.SetActive(false);
		}

		Vector3 pos1 = cardObjectList[0].gameObject.transform.localPosition;
		TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(cardObjectList[0].gameObject);
		tb.ignoreTimeScale = true;
		// The outer cards slide to the middle card over 0.5 s, hold, and then slide back to their
		// saved positions. The animations ignore time scale because the game is paused.
		tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(pos1, cardObjectList[1].transform.localPosition, 0.5f));

		Vector3 pos2 = cardObjectList[2].gameObject.transform.localPosition;
		TransformBehaviour card2Tb = TransformBehaviour.GetTransformBehaviour(cardObjectList[2].gameObject);
		card2Tb.ignoreTimeScale = true;
		card2Tb.PlayAnimation(card2Tb.moveLocalFunc, new TransformData<Vector3>(pos2, cardObjectList[1].transform.localPosition, 0.5f));

		yield return new WaitForSecondsRealtime(1f);

		tb.PlayAnimation(tb.moveLocalFunc, new TransformData<Vector3>(cardObjectList[1].transform.localPosition, pos1, 0.5f));
		card2Tb.PlayAnimation(card2Tb.moveLocalFunc, new TransformData<Vector3>(cardObjectList[1].transform.localPosition, pos2, 0.5f));

		yield return new WaitForSecondsRealtime (0.5f);

		SceneSingleton<GameSpeedManager>.Instance.Pause();

		descLabel.gameObject.SetActive(true);

		for(int i = 0; i < cardObjectList.Count; ++i)
		{
			cardObjectList[i].GetComponent<BoxCollider>().enabled = true;
		}

		yield return null;
	}
}

/*
 * Animation-event receiver that swaps background music when the reward object's animation starts
 * and ends. On finish it also asks AdsManager to hide the object and restart its appear timer.
 */
using UnityEngine;

public class RewardAdsObjectAnimationEvent : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void OnAnimationEventStart()
    {
        BgmSoundManager.Instance.StopAndUnloadBGM();
        BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.BonusAppear);
    }

    public void OnAnimationEventFinish()
    {
        BgmSoundManager.Instance.StopAndUnloadBGM();
        BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.NormalGame);
        AdsManager.Instance.HideRewardAdsObject();
        AdsManager.Instance.StartRewardAdsAppearTimer();
    }

    public void OnAnimationEventIdle()
    {

    }

    public void OnAnimationEventRun()
    {

    }
}

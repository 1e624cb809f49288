/*
 * Keeps a gift icon facing the camera each frame and switches background music when animation
 * events fire. Two coroutines scale the icon in or out over 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardAdsObject : MonoBehaviour
{
    public GameObject giftIconObject;
    public Camera mainCamera; 

    private void Start()
    {
    }

    private void Update()
    {
        if (giftIconObject != null && mainCamera != null)
        {
            // Negating the camera's forward makes the icon's own forward point back toward the
            // camera, so its front face stays visible from any camera angle.
            giftIconObject.transform.forward = mainCamera.transform.forward * -1;
        }
    }

    public void OnAnimationEventStart()
    {
        // The current track is stopped and unloaded first so that the bonus track replaces it
        // rather than starting over it.
        BgmSoundManager.Instance.StopAndUnloadBGM();
        BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.BonusAppear);
    }

    public void OnAnimationEventFinish()
    {
        BgmSoundManager.Instance.StopAndUnloadBGM();
        BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.NormalGame);
    }

    public void OnAnimationEventIdle()
    {

    }

    public void OnAnimationEventRun()
    {

    }

    IEnumerator ScaleUpCoroutine()
    {
        float duration = 0.1f;
        float startScale = 0f;
        float endScale = 1f;

        giftIconObject.transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, endScale, 0f);

        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            // LerpUnclamped does not clamp, so the last frame can overshoot. If time reaches
            // 0.112, the scale is 1.12 for one frame, and then the assignment after the loop snaps
            // it to exactly 1.
            giftIconObject.transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, endScale, time / duration);
            yield return null;
        }

        giftIconObject.transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, endScale, 1f);
    }

    IEnumerator ScaleDownCoroutine()
    {
        float duration = 0.1f;
        float startScale = 1f;
        float endScale = 0f;

        giftIconObject.transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, endScale, 0f);

        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            giftIconObject.transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, endScale, time / duration);
            yield return null;
        }

        giftIconObject.transform.localScale = Vector3.one * Mathf.LerpUnclamped(startScale, endScale, 1f);
    }
}

/*
 * Fills the zombie-wave HUD with the wave number, a progress bar of cur against total, and the
 * remaining count, in either a turns mode (Set) or a time mode (SetTime). In time mode the first
 * wave stays hidden until the highest block value reaches Config.WAVE_START_MIN_TOWER_VALUE. Three
 * or fewer remaining units then move and enlarge the timer to a centre point and play a tick
 * sound. A separate warning animation hides the time labels and fades in a warning sprite until it
 * is stopped.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ZombieWaveCanvas : MonoBehaviour
{
    public UIProgressBar		    progressBar;
    public UILabel				    guageBarLabel;
    public UILabel				    waveCountLabel;
    public UILabel				    waveTitleLabel;
    public UILabel				    timeTitleLabel;
    public UILabel					waveNextRewardLabel;			// 다음 웨이브에 받을 수 있는 보상
    public GameObject               waveProgressTimer;
    public GameObject               alertOriginPos;
    public GameObject               alertCenterPos;
    public UISprite                 waveWaringSprite;

    private bool                    doingWaveWarning = false;
    /// <summary>
    /// Lets only one AlertCoroutine run at a time. Further ticks during the roughly 3.2-second
    /// alert exit at once.
    /// </summary>
    private bool                    alert = false;
    
    public void Start()
    {
        waveWaringSprite.alpha = 0;
        doingWaveWarning = false;
    }

    public void Set(ZombieWaveData data, int waveIndex, int total, int cur)
    {
        timeTitleLabel.text = Localization.Get("turns", true);
        waveCountLabel.gameObject.SetActive(true);
        waveCountLabel.text = string.Format("{0}", waveIndex + 1);
        progressBar.value = GetGuageNormalized(total, cur);
        guageBarLabel.text = string.Format("{0}", total - cur);
    }
    public void SetTime(ZombieWaveData data, int waveIndex, int total, int cur)
    {
        progressBar.value = GetGuageNormalized(total, cur);
        timeTitleLabel.text = Localization.Get("time", true);
        // At cur 0 on the first wave, the labels appear only once the tower threshold is met.
        // Otherwise they are blanked and hidden.
        if (cur == 0)
        {
            if (waveIndex == 0)
            {
                if (SceneSingleton<BlockManager>.Instance.GetMaxBlockValue() >= Config.WAVE_START_MIN_TOWER_VALUE)
                {
                    waveCountLabel.text = string.Format("{0}", waveIndex + 1);
                    guageBarLabel.text = string.Format("{0}", total - cur);
                    timeTitleLabel.gameObject.SetActive(true);
                    waveTitleLabel.gameObject.SetActive(true);
                }
                else
                {
                    waveCountLabel.text = string.Empty;
                    guageBarLabel.text = string.Empty;
                    waveTitleLabel.gameObject.SetActive(false);
                    timeTitleLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                waveCountLabel.text = string.Format("{0}", waveIndex + 1);
                guageBarLabel.text = string.Format("{0}", total - cur);
            }
        }
        else
        {
            waveCountLabel.text = string.Format("{0}", waveIndex + 1);
            guageBarLabel.text = string.Format("{0}", total - cur);

            // For example, total 30 and cur 28 give dif 2, which starts the alert and the tick.
            // The tick sound plays on every call while dif is 3 or less, even when an alert is
            // already running.
            int dif = (total - cur);
            
            if ( dif <= 3 )
            {
                // 경고 이펙트 출력
                if( gameObject.activeSelf )
                    StartCoroutine(AlertCoroutine());
                    
                SoundManager.PlayGameSceneSound(EGameSceneSound.TimerTick);
            }
        }
    }
    float GetGuageNormalized(int total,int cur)
    {
        // For example, cur 15 and total 60 give 0.25. A total of 0 gives float infinity, or NaN
        // when cur is also 0.
        return Convert.ToSingle(cur) / Convert.ToSingle(total);
    }
    public void UpdateRewardCondition(int curWaveIndex)
    {
    }
    public void StartWaveWarningAnimation()
    {
        timeTitleLabel.gameObject.SetActive(false);
        guageBarLabel.gameObject.SetActive(false);
        
        if(gameObject.activeSelf)
            StartCoroutine(nameof(CreateWaveWarningCoroutine));
    }
    public void StopWaveWarningAnimation()
    {
        timeTitleLabel.gameObject.SetActive(true);
        guageBarLabel.gameObject.SetActive(true);
        
        // Only the labels are restored when no warning is running.
        if ( doingWaveWarning == false )
            return;

        waveWaringSprite.alpha = 0;
        doingWaveWarning = false;
        
        // StopCoroutine by name stops only coroutines started by name, as
        // StartWaveWarningAnimation does.
        if(gameObject.activeSelf)
            StopCoroutine(nameof(CreateWaveWarningCoroutine));
    }
    IEnumerator CreateWaveWarningCoroutine()
    {
        // The flag stays true after the coroutine ends, until StopWaveWarningAnimation clears it
        // and resets the sprite's alpha.
        doingWaveWarning = true;

        if ( waveWaringSprite == null )
        {
            doingWaveWarning = false;
            yield break;
        }

        TransformBehaviour tb = waveWaringSprite.gameObject.GetComponent<TransformBehaviour>();
        
        if ( tb == null )
            tb = waveWaringSprite.gameObject.AddComponent<TransformBehaviour>();

        float duration = 1f;
        float targetAlpha = 1f;
        // Animates the sprite's alpha from 0 to 1 over one second with the Bounce method.
        tb.PlayAnimation(tb.alphaFunc,
                            new TransformData<float>(0f,targetAlpha,duration,TransformMethod.Bounce));
        yield return new WaitForSeconds(duration);
    }
    IEnumerator AlertCoroutine()
    {
        if ( waveProgressTimer == null || alertCenterPos == null )
            yield break;
        if ( alert == true )
            yield break;

        alert = true;
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour( waveProgressTimer );
        Vector3 originPos = alertOriginPos.transform.position;
        Vector3 centerPos = alertCenterPos.transform.position;

        // The move to the centre and the scale from 1 to 2 run together over 0.2 seconds.
        tb.PlayAnimation( tb.moveWorldFunc,
                            new TransformData<Vector3>( originPos, centerPos, 0.2f, TransformMethod.EaseOut ));
        tb.PlayAnimation( tb.scaleFunc,
                            new TransformData<float>( 1f, 2f, 0.2f, TransformMethod.EaseOut ));
        
        // The timer holds at the centre for 3 seconds, then takes 0.2 seconds to return, before
        // alert clears.
        yield return new WaitForSeconds( 3f );

        tb.PlayAnimation( tb.moveWorldFunc,
                            new TransformData<Vector3>( centerPos, originPos, 0.2f, TransformMethod.EaseIn ));
        tb.PlayAnimation( tb.scaleFunc,
                            new TransformData<float>( 2f, 1f, 0.2f, TransformMethod.EaseIn ));
        
        yield return new WaitForSeconds( 0.2f );

        alert = false;
    }
}

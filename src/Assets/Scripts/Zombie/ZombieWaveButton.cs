/*
 * Each frame, sets whether the zombie-wave button can be clicked and how opaque it is, based on
 * its cooldown and on whether a wave is running. It also drains a fill sprite over the cooldown.
 */
using UnityEngine;
using System.Collections;

public class ZombieWaveButton : MonoBehaviour
{
    BoxCollider				boxCollider;
    public UIWidget			widget;
    bool					isCoolTime = false;
    float					coolTime = 0;
    public UISprite			coolTimeSprite;
    void Awake()
    {
        boxCollider		                = GetComponent<BoxCollider>();
        isCoolTime			            = false;
        coolTimeSprite.fillAmount       = 0f;
    }
    void Start () 
    {
    }
    void Update () 
    {
        if(SceneSingleton<ZombieManager>.Instance != null)
        {
            UpdateButtonStatus();
        }
    }
    public void UpdateButtonStatus()
    {
        // During cooldown the button is disabled but stays fully opaque. During a wave with no
        // cooldown it is disabled at half alpha.
        if ( isCoolTime )
        {
            // 버튼 비활성( 색 진하게 & 이미지 색 깔게 )
            boxCollider.enabled = false;
            widget.alpha = 1f;
        }
        else
        {
            if ( SceneSingleton<ZombieManager>.Instance.doingZombieWave )
            {
                // 버튼 비활성( 색 연하게)
                boxCollider.enabled = false;
                widget.alpha = 0.5f;
            }
            else
            {
                // 버튼 활성( 색 진하게 )
                boxCollider.enabled = true;
                widget.alpha = 1f;
            }
        }
    }
    public void StartCoolTimeTimer(float time)
    {
        isCoolTime = true;
        coolTime = time;
        // The coroutine is started only while the object is active.
        if( gameObject.activeSelf )
            StartCoroutine(nameof(CreateCoolTimeAnimationCoroutine));
    }
    IEnumerator CreateCoolTimeAnimationCoroutine()
    {
        float t = 0;
        float p = 0;

        while(t < coolTime)
        {
            t += Time.deltaTime;
            // The fill drains from 1 to 0. For example, coolTime 10 at t = 2.5 gives 1 - 0.25 =
            // 0.75. With coolTime 0 the loop is skipped and the cooldown ends at once.
            p = (t / coolTime);
            coolTimeSprite.fillAmount = 1f - p;
            yield return null;
        }
        isCoolTime = false;
        UpdateButtonStatus();
    }
}

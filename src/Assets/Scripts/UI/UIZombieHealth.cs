/*
 * Draws a zombie's health bar and value label and keeps them following the zombie on screen.
 * SetZombie chooses the label from the zombie's option string and starts two coroutines: one polls
 * HP each frame to move the front bar and recolour it, the other waits for the zombie to be gone.
 * A trailing middle bar eases toward the front bar after each change. Death and the cage and
 * town-attack messages for this zombie all lead to DestroyCoroutine, which clears the zombie,
 * fades the widget out over 0.5 seconds and hands it to GameObjectPool.
 */
using UnityEngine;
using System.Collections;
public class UIZombieHealth : MonoBehaviour
{

    public UIDamageEffectPanel uiDamageEffectPanel;
    public UIProgressBar frontProgress;
    public UIProgressBar middleProgress;
    public UILabel valueLabel;
    private Zombie zombie;
    public Color fullColor;
    public Color halfColor;
    public Color lowColor;
	void Awake()
	{
        if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter notiCenter = SceneSingleton<NotificationCenter>.Instance;
			notiCenter.AddObserver(On_Zombie_ArrivedCage, Message.Zombie_ArrivedCage);
			notiCenter.AddObserver(On_Zombie_AttackTown, Message.Zombie_AttackTown);
        }
    }
	void OnEnable()
	{
	}
	void OnDisable ()
	{
		zombie = null;
		StopAllCoroutines();
	}

	void Update()
    {
        // The bar sits on the zombie's own health bar anchor if it has one, else 20 units below
        // the zombie.
        if (zombie != null && zombie.HP > 0)
        {
            if (zombie.heathBar != null)
            {
                transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.heathBar.gameObject);
            }
            else
            {
                transform.localPosition = uiDamageEffectPanel.GetUICameraPosition(zombie.gameObject);
                transform.localPosition += Vector3.down * 20;
            }
        }
    }

    public void SetZombie(Zombie zombie)
    {
        this.zombie = zombie;
		// Options are checked in order: dont_throw and truck blank the label, heavy doubles the
		// scale and leaves the label as it was, and anything else shows the absolute Value.
		if (string.IsNullOrEmpty(zombie.ZombieData.Option) == false && zombie.ZombieData.Option.Contains("dont_throw")) {
			valueLabel.text = string.Empty;
		} else if (string.IsNullOrEmpty(zombie.ZombieData.Option) == false && zombie.ZombieData.Option.Contains("truck")) {
			valueLabel.text = string.Empty;
		} else {
			if (string.IsNullOrEmpty (zombie.ZombieData.Option) == false && zombie.ZombieData.Option.Contains ("heavy")) {
				transform.localScale = Vector3.one * 2;
			} else {
				valueLabel.text = Mathf.Abs (zombie.Value).ToString ();
			}
		}

        // Stopping first keeps a reused widget from running two HP pollers.
        StopCoroutine(nameof(CheckHealthCoroutine));
        StartCoroutine(nameof(CheckHealthCoroutine));
        StartCoroutine(SelfDestroyCoroutine());
    }

    void On_Zombie_ArrivedCage(Notification notification)
    {
        Zombie _zombie = (Zombie)notification.userInfo["zombie"];
        if (_zombie == zombie)
        {
            // All coroutines stop so that the poller and watcher cannot start a second fade.
            StopAllCoroutines();
            StartCoroutine(DestroyCoroutine());
        }
    }
    void On_Zombie_AttackTown(Notification notification)
    {
        Zombie _zombie = (Zombie)notification.userInfo["zombie"];
        if (_zombie == zombie)
        {
            StopAllCoroutines();
            StartCoroutine(DestroyCoroutine());
        }
    }
    IEnumerator SelfDestroyCoroutine()
    {
        while (zombie != null && (zombie.gameObject.activeSelf || zombie.HP > 0))
            yield return null;
        StartCoroutine(DestroyCoroutine());
    }
    IEnumerator DestroyCoroutine()
    {
        zombie = null;
        var transfromBehaviour = TransformBehaviour.GetTransformBehaviour(gameObject);
        transfromBehaviour.PlayAnimation(transfromBehaviour.alphaFunc, new TransformData<float>(1, 0, 0.5f));
        yield return new WaitForSeconds(0.5f);
        GameObjectPool.Destroy(gameObject);
    }
    IEnumerator CheckHealthCoroutine()
    {
        var trasformBehaviour = TransformBehaviour.GetTransformBehaviour(gameObject);
        trasformBehaviour.PlayAnimation(trasformBehaviour.alphaFunc, new TransformData<float>(0, 1, 0.1f));
        frontProgress.value = 1;
        middleProgress.value = 1;
        frontProgress.foregroundWidget.color = fullColor;
        int lastValue = zombie.HP;
        // lastValue limits the bar update to frames where HP actually changed.
        while (zombie.HP > 0)
        {
            if (lastValue != zombie.HP)
            {
                frontProgress.value = zombie.HPValue;
                lastValue = zombie.HP;
                StopCoroutine(nameof(MiddleHealthCoroutine));
                StartCoroutine(nameof(MiddleHealthCoroutine));
                // Colour thresholds on the bar fraction are above 0.5 full, above 0.2 half,
                // otherwise low; e.g. 0.3 shows halfColor.
                if (frontProgress.value > 0.5f)
                {
                    frontProgress.foregroundWidget.color = fullColor;
                }
                else if (frontProgress.value > 0.2f)
                {
                    frontProgress.foregroundWidget.color = halfColor;
                }
                else
                {
                    frontProgress.foregroundWidget.color = lowColor;
                }
            }
            yield return null;
        }
        // On death the front bar empties at once, while the middle bar still eases down before the
        // fade.
        frontProgress.foregroundWidget.color = lowColor;
        frontProgress.value = 0;
        StopCoroutine(nameof(MiddleHealthCoroutine));
        StartCoroutine(nameof(MiddleHealthCoroutine));
        StartCoroutine(DestroyCoroutine());
    }
    IEnumerator MiddleHealthCoroutine()
    {
        float from = middleProgress.value;
        float target = frontProgress.value;
        float timer = 0;
        float damageTime = 0.3f;
        while (timer < damageTime)
        {
            timer += Time.deltaTime;
            // The unclamped lerp can overshoot on the last frame, so the value is snapped to
            // target after the loop; going from 1 to 0.4, it reads 0.7 at 0.15 seconds.
            middleProgress.value = Mathf.LerpUnclamped(from, target, timer / damageTime);
            yield return null;
        }
        middleProgress.value = target;
    }

}

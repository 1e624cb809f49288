/*
 * Slides a tutorial banner in from the left and, for most types, fades it out again.
 * SetTutorialType resets the narrator layout, then picks the icon, localized text and narrator
 * sprite for each ETutoralType. It scales the icon to 70 wide and starts
 * TutorialUIAnimationCoroutine with a fade flag; the two item types keep the banner on screen. The
 * three wave types also switch to a smaller upright alert sprite and start AlertEffectCoroutine,
 * which pulses the alert effect's alpha. Awake caches the root UIWidget that later methods use, so
 * it must run before SetTutorialType.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialUI : MonoBehaviour
{
	public UILabel itemDescLabel;

	public UISprite itemIconSprite;

	public UISprite itemIconBgSprite;

	public UISprite narratorSprite;

	public UISprite alertEffectSprite;

	/// <summary>
	/// Root widget cached in Awake. Its alpha shows or hides the whole banner.
	/// </summary>
	private UIWidget widget;

	/// <summary>
	/// Tween driver for the sliding content. Start parks it at x -800, the same point the slide-in
	/// begins from.
	/// </summary>
	public TransformBehaviour aniObject;

	public TutorialUI()
	{
	}

	/// <summary>
	/// Does nothing when there is no alert sprite. Otherwise it reuses or adds a TransformBehaviour
	/// on that sprite and runs three 1.4 s alpha pulses up to 0.3, about 4.2 s in total.
	/// </summary>
	public IEnumerator AlertEffectCoroutine()
	{
		if (this.alertEffectSprite == null)
		{
			yield break;
		}
		TransformBehaviour transformBehaviour = this.alertEffectSprite.gameObject.GetComponent<TransformBehaviour>();
		if (transformBehaviour == null)
		{
			transformBehaviour = this.alertEffectSprite.gameObject.AddComponent<TransformBehaviour>();
		}
		float duration = 1.4f;
		float maxAlpha = 0.3f;
		for (int i = 0; i < 3; i++)
		{
			transformBehaviour.PlayAnimation<float>(transformBehaviour.alphaFunc, new TransformData<float>(0f, maxAlpha, duration, TransformMethod.Bounce));
			yield return new WaitForSeconds(duration);
		}
	}

	private void Awake()
	{
		this.widget = base.gameObject.GetComponent<UIWidget>();
	}

	private void Start()
	{
		this.widget.alpha = 1f;
		// Parks the sliding content off-screen so it does not show in place before the first
		// slide-in.
		this.aniObject.transform.localPosition = new Vector3(-800f, 0f, 0f);
	}

	private void Update()
	{
	}

	public void SetTutorialType(ETutoralType tutorialType)
	{
		// Stops any running slide or fade so a previous message's fade-out cannot hide this one.
		this.StopCoroutine("TutorialUIAnimationCoroutine");
		this.widget.alpha = 0f;
		// True means the banner fades out after a 2 s hold. Only the constructor and hammer
		// branches clear it, so those banners stay visible.
		bool fadeOut = true;
		// Default narrator layout is tilted -25 degrees at 500 by 500. The wave branches override
		// it, so it has to be reset on every call.
		this.narratorSprite.transform.localPosition = new Vector3(-339f, -82f, 0f);
		this.narratorSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -25f));
		this.narratorSprite.width = (this.narratorSprite.height = 500);
		if (tutorialType == ETutoralType.GamePlay)
		{
			this.itemIconSprite.spriteName = "2048_icon_exclam";
			this.itemDescLabel.text = Localization.Get("playgame_desc", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		else if (tutorialType == ETutoralType.ItemConstructor)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_item05_01";
			this.itemDescLabel.text = Localization.Get("item_constructor_desc", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
			fadeOut = false;
		}
		else if (tutorialType == ETutoralType.ItemHammer)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_skill04_01";
			this.itemDescLabel.text = Localization.Get("item_hammer_desc", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
			fadeOut = false;
		}
		else if (tutorialType == ETutoralType.SkillDamageUpgrade)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_skill01_01";
			this.itemDescLabel.text = Localization.Get("completed_skill_tower_upgrade", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		else if (tutorialType == ETutoralType.SkillCriticalHit)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_skill02_01";
			this.itemDescLabel.text = Localization.Get("completed_skill_critical_upgade", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		else if (tutorialType == ETutoralType.SkillAttakRange)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_skill03_01";
			this.itemDescLabel.text = Localization.Get("completed_skill_attack_speed", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		else if (tutorialType == ETutoralType.StartZombieWave)
		{
			this.itemIconSprite.spriteName = "2048_icon_zombie";
			this.itemDescLabel.text = Localization.Get("start_zombie_wave", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "2048_icon_zombiewave_alert";
			this.itemIconBgSprite.gameObject.SetActive(true);
			this.narratorSprite.transform.localPosition = new Vector3(-225f, -25f, 0f);
			this.narratorSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			// Keeps the aspect ratio while setting the width to 250, using the width before it
			// changes. After the 500 by 500 reset this gives 500 * 250 / 500 = 250, and integer
			// division truncates any remainder.
			this.narratorSprite.height = this.narratorSprite.height * 250 / this.narratorSprite.width;
			this.narratorSprite.width = 250;
			// Restarts the alpha pulse so repeated wave alerts never run two pulses at once.
			this.StopCoroutine("AlertEffectCoroutine");
			this.StartCoroutine("AlertEffectCoroutine");
		}
		else if (tutorialType == ETutoralType.StartZombieDrop)
		{
			this.itemIconSprite.spriteName = "2048_icon_zombie";
			this.itemDescLabel.text = Localization.Get("start_zombie_drop", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "2048_icon_zombiewave_alert";
			this.itemIconBgSprite.gameObject.SetActive(true);
			this.narratorSprite.transform.localPosition = new Vector3(-225f, -25f, 0f);
			this.narratorSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			this.narratorSprite.height = this.narratorSprite.height * 250 / this.narratorSprite.width;
			this.narratorSprite.width = 250;
			this.StopCoroutine("AlertEffectCoroutine");
			this.StartCoroutine("AlertEffectCoroutine");
		}
		else if (tutorialType == ETutoralType.StartTruckWave)
		{
			this.itemIconSprite.spriteName = "2048_icon_zombie";
			this.itemDescLabel.text = Localization.Get("start_truck_wave", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "2048_icon_zombiewave_alert";
			this.itemIconBgSprite.gameObject.SetActive(true);
			this.narratorSprite.transform.localPosition = new Vector3(-225f, -25f, 0f);
			this.narratorSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			this.narratorSprite.height = this.narratorSprite.height * 250 / this.narratorSprite.width;
			this.narratorSprite.width = 250;
			this.StopCoroutine("AlertEffectCoroutine");
			this.StartCoroutine("AlertEffectCoroutine");
		}
		else if (tutorialType == ETutoralType.SkillRepairWall)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_skill05_01";
			this.itemDescLabel.text = Localization.Get("completed_skill_repair_wall", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		else if (tutorialType == ETutoralType.SkillClearZombie)
		{
			this.itemIconSprite.spriteName = "2048_ui_icon_skill03_01";
			this.itemDescLabel.text = Localization.Get("completed_skill_clear_zombie", true);
			this.itemDescLabel.color = Color.white;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		else
		{
			this.itemIconSprite.spriteName = "2048_icon_exclam";
			this.itemDescLabel.text = Localization.Get("item_unknown_desc", true);
			this.itemDescLabel.color = Color.blue;
			this.narratorSprite.spriteName = "G_H3";
			this.itemIconBgSprite.gameObject.SetActive(true);
		}
		// MakePixelPerfect first sets the icon to its native sprite size, so the ratio below
		// follows that sprite. For example, 140 by 100 becomes 70 by 50.
		this.itemIconSprite.MakePixelPerfect();
		int iconHeight = this.itemIconSprite.height * 70 / this.itemIconSprite.width;
		this.itemIconSprite.width = 70;
		this.itemIconSprite.height = iconHeight;
		// The string form of StartCoroutine passes fadeOut as a single object argument, which is
		// why the coroutine takes object and casts it back.
		this.StartCoroutine("TutorialUIAnimationCoroutine", fadeOut);
	}

	public IEnumerator TutorialUIAnimationCoroutine(object obj)
	{
		bool fadeOut = (bool)obj;
		float duration = 0.5f;
		this.widget.alpha = 1f;
		// Shows the banner and slides it from x -800 to the origin over 0.5 s. The hold below does
		// not wait for the slide, so the 2 s starts together with it.
		this.aniObject.PlayAnimation<Vector3>(this.aniObject.moveLocalFunc, new TransformData<Vector3>(new Vector3(-800f, 0f, 0f), Vector3.zero, duration, TransformMethod.EaseOut));
		if (!fadeOut)
		{
			yield break;
		}
		yield return new WaitForSeconds(2f);
		float time = 0f;
		// Fades over about 0.5 s of frame time. The last frame can stop just above zero, so alpha
		// is forced to 0 afterwards.
		while (time <= 0.5f)
		{
			this.widget.alpha = Mathf.Lerp(1f, 0f, time / 0.5f);
			time += Time.deltaTime;
			yield return null;
		}
		this.widget.alpha = 0f;
	}
}

/*
 * Shows narrator dialogue that points at a skill button. SetTutorialData localizes the dialogue,
 * picks a narrator sprite from FaceType, moves the guide object onto the skill button chosen by
 * ActionData, and restarts a looping bob animation. ShowAlertAnimation plays three short scale
 * pulses on the same guide object, and CompleteTutorial returns the whole panel to the pool. Both
 * animations are restarted by name and are skipped while the object is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialSkillGuideUI : MonoBehaviour
{
	public UILabel dialogueLabel;

	public UISprite narratorSprite;

	public GameObject skillGuideObject;

	public TutorialData tutorialData;

	public TutorialSkillGuideUI()
	{
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private IEnumerator AlertAnimationCoroutine()
	{
		TransformBehaviour transformBehaviour = TransformBehaviour.GetTransformBehaviour(this.skillGuideObject.gameObject);
		// Each pulse scales from 1 to 1.3 and back. The tween length and the wait both use 0.3 s
		// times Time.timeScale, so each pulse ends before the next one starts.
		for (int i = 0; i < 3; i++)
		{
			transformBehaviour.PlayAnimation<float>(transformBehaviour.scaleFunc, new TransformData<float>(1f, 1.3f, 0.3f * Time.timeScale, TransformMethod.Bounce));
			yield return new WaitForSeconds(0.3f * Time.timeScale);
		}
		yield return null;
	}

	public void CompleteTutorial()
	{
		GameObjectPool.Destroy(base.gameObject);
	}

	private IEnumerator NotifyAnimationCoroutine()
	{
		Vector3 fromPosition = this.skillGuideObject.transform.localPosition;
		Vector3 toPosition = fromPosition + new Vector3(0f, 30f, 0f);
		TransformBehaviour transformBehaviour = TransformBehaviour.GetTransformBehaviour(this.skillGuideObject.gameObject);
		// Loops until it is stopped by name or the object is deactivated. Each pass bobs the guide
		// 30 units up from the local position captured once at the start, so repeated passes do
		// not drift.
		while (true)
		{
			transformBehaviour.PlayAnimation<Vector3>(transformBehaviour.moveLocalFunc, new TransformData<Vector3>(fromPosition, toPosition, 0.5f * Time.timeScale, TransformMethod.Bounce));
			yield return new WaitForSeconds(0.5f * Time.timeScale);
		}
	}

	public void SetTutorialData(TutorialData tutorialData)
	{
		this.tutorialData = tutorialData;
		this.dialogueLabel.text = Localization.Get(tutorialData.Dialogue, true);
		this.dialogueLabel.color = Color.white;
		// FaceType values other than 0 to 2 leave the previous narrator sprite in place.
		if (tutorialData.FaceType == 0)
		{
			this.narratorSprite.spriteName = "G_H3";
		}
		else if (tutorialData.FaceType == 1)
		{
			this.narratorSprite.spriteName = "Billy_H4";
		}
		else if (tutorialData.FaceType == 2)
		{
			this.narratorSprite.spriteName = "L_H2";
		}
		// A null ActionData throws here. An unmatched value leaves the guide where it already was.
		if (tutorialData.ActionData.Equals("damage"))
		{
			this.skillGuideObject.transform.position = SceneSingleton<SkillManager>.Instance.GetSkillButton(ESkillType.Skill_TowerDamage).transform.position;
		}
		else if (tutorialData.ActionData.Equals("critical"))
		{
			this.skillGuideObject.transform.position = SceneSingleton<SkillManager>.Instance.GetSkillButton(ESkillType.Skill_TowerCriticalHit).transform.position;
		}
		else if (tutorialData.ActionData.Equals("repair_wall"))
		{
			this.skillGuideObject.transform.position = SceneSingleton<SkillManager>.Instance.GetSkillButton(ESkillType.Skill_RepairWall).transform.position;
		}
		else if (tutorialData.ActionData.Equals("clear_zombie"))
		{
			this.skillGuideObject.transform.position = SceneSingleton<SkillManager>.Instance.GetSkillButton(ESkillType.Skill_ClearZombie).transform.position;
		}
		// The dialogue and position are still applied while inactive, but the coroutine can only
		// be started on an active object, so the bob is skipped then.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.StopCoroutine("NotifyAnimationCoroutine");
		this.StartCoroutine("NotifyAnimationCoroutine");
	}

	public void ShowAlertAnimation()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.StopCoroutine("AlertAnimationCoroutine");
		this.StartCoroutine("AlertAnimationCoroutine");
	}
}

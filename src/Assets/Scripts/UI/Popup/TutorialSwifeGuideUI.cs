/*
 * Shows narrator dialogue with an arrow that marks the swipe direction. SetTutorialData sets the
 * localized text, picks the narrator sprite from FaceType, and flips the arrow sprite to match the
 * ActionData direction. ShowAlertAnimation restarts three scale pulses on the guide object when it
 * is active, and CompleteTutorial returns the panel to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialSwifeGuideUI : MonoBehaviour
{
	public UILabel dialogueLabel;

	public UISprite narratorSprite;

	public GameObject swifeGuideObject;

	public UISprite arrowSprite;

	public TutorialSwifeGuideUI()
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
		TransformBehaviour transformBehaviour = TransformBehaviour.GetTransformBehaviour(this.swifeGuideObject.gameObject);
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

	public void SetTutorialData(TutorialData tutorialData)
	{
		this.dialogueLabel.text = Localization.Get(tutorialData.Dialogue, true);
		this.dialogueLabel.color = Color.white;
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
		// Up uses the unflipped arrow art, down flips both axes, right flips horizontally and left
		// flips vertically. Any other value keeps the previous flip.
		if (tutorialData.ActionData.Equals("right"))
		{
			this.arrowSprite.flip = UIBasicSprite.Flip.Horizontally;
		}
		else if (tutorialData.ActionData.Equals("left"))
		{
			this.arrowSprite.flip = UIBasicSprite.Flip.Vertically;
		}
		else if (tutorialData.ActionData.Equals("up"))
		{
			this.arrowSprite.flip = UIBasicSprite.Flip.Nothing;
		}
		else if (tutorialData.ActionData.Equals("down"))
		{
			this.arrowSprite.flip = UIBasicSprite.Flip.Both;
		}
	}

	public void ShowAlertAnimation()
	{
		// A coroutine cannot be started on an inactive object, so the alert is skipped rather than
		// queued.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.StopCoroutine("AlertAnimationCoroutine");
		this.StartCoroutine("AlertAnimationCoroutine");
	}
}

using System;
using UnityEngine;

/// <summary>
/// 화면 입력을 터치(탭)와 스와이프로 나눠 eventDeleage 로 알린다.
/// </summary>
public class UserInputController : SceneSingleton<UserInputController>
{
	public enum EDragStatus
	{
		Touched,		// Vector3 : 터치한 화면 좌표
		DragEnded,		// Vector3 : 스와이프 벡터 (뗀 곳 - 누른 곳)
	}

	public Action<EDragStatus, Vector3> eventDeleage;

	// 이 거리(픽셀)보다 짧게 움직이면 터치
	readonly float TOUCH_MAX_DISTANCE = 30f;

	bool pressed;
	Vector3 pressedPosition;

	void OnDisable()
	{
		// Forgets a press made before disabling, so a later release cannot pair with it.
		pressed = false;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pressed = true;
			pressedPosition = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp(0) && pressed)
		{
			// Cleared before the null check, so a release with no listener is still consumed.
			pressed = false;

			Vector3 dragVector = Input.mousePosition - pressedPosition;

			if (eventDeleage == null)
			{
				return;
			}

			// Strict less-than: a 29 pixel move is a tap, a 30 pixel move is a swipe.
			if (dragVector.magnitude < TOUCH_MAX_DISTANCE)
			{
				eventDeleage(EDragStatus.Touched, Input.mousePosition);
			}
			else
			{
				eventDeleage(EDragStatus.DragEnded, dragVector);
			}
		}
	}
}

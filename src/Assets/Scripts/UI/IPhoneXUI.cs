/*
 * In Awake, adjusts a top UI panel for the device. If Utility.IsIPhoneXDevice accepts the device,
 * the panel moves 47 units down and gets an alternate sprite. Other devices get the standard
 * sprite, and an empty model name also resets the position to zero.
 */
using UnityEngine;

public class IPhoneXUI : MonoBehaviour 
{
	public UISprite changeSprite1 = null;
	
	void Awake()
	{
		// 안드로이드의 경우 모델명이 없을 수도 있음.
		if (string.IsNullOrEmpty(SystemInfo.deviceModel))
		{
			this.gameObject.transform.localPosition = Vector3.zero;

			if (this.changeSprite1 != null)
				this.changeSprite1.spriteName = "2048_ui_maininfo";

			return;
		}

		if (Utility.IsIPhoneXDevice())
		{
			this.gameObject.transform.localPosition = this.gameObject.transform.localPosition + new Vector3 (0, -47, 0);

			if (this.changeSprite1 != null)
				this.changeSprite1.spriteName = "2048_ui_maininfo03";
		}
		else
		{
			if (this.changeSprite1 != null)
				this.changeSprite1.spriteName = "2048_ui_maininfo";
		}
	}
}

/*
 * Tutorial pages in a scroll view with a dot pager. Start hooks the scroll's stop and momentum
 * callbacks and marks page 0. Each callback works out the page from the panel's clip offset and
 * updates the dots.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPopup : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		if(scroll != null)
		{
			scroll.onStoppedMoving   = OnStopScrollMoving;
			scroll.onMomentumMove = OnStopScrollMoving;

			scrollPanel = scroll.GetComponent<UIPanel>();
		}

		SetPager(0);
	}
	
	// Update is called once per frame
	void Update () {

	}

	public UIScrollView scroll;
	UIPanel scrollPanel;

	public List<UISprite> pager;
	int pageWidth = 544;

	public void OnStopScrollMoving()
	{
		// Adding 200 before the integer division by the 544 px page width advances the page early.
		// An offset of 343 gives page 0, and 344 gives page 1.
		int page =  (int)(scrollPanel.clipOffset.x + 200f) / pageWidth;
		SetPager(page);
	}

	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
		DestroyObject(this.gameObject);		
	}

	void SetPager(int page)
	{
		for (int i = 0; i < pager.Count; ++i)
		{
			if(i == page)
				pager[i].spriteName = "2048_ui_tutorial_page02"; 
			else
				pager[i].spriteName = "2048_ui_tutorial_page01"; 
		}
	}
}

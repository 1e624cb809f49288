using UnityEngine;
using System.Collections.Generic;

public class TowerTutorialPopup : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public List<GameObject> arrowList;

	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		// Unregister from PopupManager first, since DestroyObject removes the object only at the
		// end of this frame.
		SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
		DestroyObject(this.gameObject);		
	}
}

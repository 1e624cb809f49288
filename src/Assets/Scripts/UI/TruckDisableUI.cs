/*
 * Places a blocking overlay over the zombie truck's doors and shows it while the largest block on
 * the board is below Config.WAVE_START_MIN_TOWER_VALUE. All changes come from notifications
 * subscribed in Awake, and they are subscribed only if a NotificationCenter exists at that point.
 */
using UnityEngine;

public class TruckDisableUI : MonoBehaviour {
	public UIDamageEffectPanel			uiDamageEffectPanel;
	public GameObject					disableObject;
	private ZombieTruck					zombieTruck;
	private void Awake() {
		if (SceneSingleton<NotificationCenter>.Instance != null) {
			NotificationCenter		notiCenter			= SceneSingleton<NotificationCenter>.Instance;
			notiCenter.AddObserver (On_BlockManager_AllBlockMoveEnded,	Message.BlockManager_AllBlockMoveEnded);
			notiCenter.AddObserver (On_ZombieTruck_MoveIn_Finish,			Message.ZombieTruck_MoveIn_Finish);
			notiCenter.AddObserver (On_ZombieTruck_OpenDoor,				Message.ZombieTruck_OpenDoor);
			notiCenter.AddObserver (On_ZombieTruck_MoveOut_Start,			Message.ZombieTruck_MoveOut_Start);
		}
	}

	/// <summary>
	/// Hides the overlay once any block reaches the threshold after a move. This handler never
	/// shows the overlay again.
	/// </summary>
	private void On_BlockManager_AllBlockMoveEnded(Notification notification) {
		if (SceneSingleton<BlockManager>.Instance.GetMaxBlockValue () >= Config.WAVE_START_MIN_TOWER_VALUE) {
			disableObject.SetActive (false);
		}
	}

	private void On_ZombieTruck_MoveIn_Finish (Notification notification) {
		ZombieTruck zombieTruck = (ZombieTruck)notification.userInfo ["zombieTruck"];
		this.zombieTruck = zombieTruck;
		// Both doors are converted to UI camera space and averaged, so the overlay sits at the
		// midpoint between them.
		Vector3 doorLPos = uiDamageEffectPanel.GetUICameraPosition (zombieTruck.doorL);
		Vector3 doorRPos = uiDamageEffectPanel.GetUICameraPosition (zombieTruck.doorR);
		Vector3 truckPos = (doorLPos + doorRPos) / 2f;
		this.transform.localPosition = truckPos;
		// The overlay is reset to hidden, then shown only while the board's highest block is still
		// under the threshold.
		disableObject.SetActive (false);
		if (SceneSingleton<BlockManager>.Instance.GetMaxBlockValue () < Config.WAVE_START_MIN_TOWER_VALUE) {
			disableObject.SetActive (true);
		}
	}

	private void On_ZombieTruck_OpenDoor (Notification notification) {
		ZombieTruck zombieTruck = (ZombieTruck)notification.userInfo ["zombieTruck"];
		disableObject.SetActive (false);
	}

	private void On_ZombieTruck_MoveOut_Start (Notification notification) {
		ZombieTruck zombieTruck = (ZombieTruck)notification.userInfo ["zombieTruck"];
	}
}

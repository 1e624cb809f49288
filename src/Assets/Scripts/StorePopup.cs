/*
 * Store popup that wires its purchase buttons and itself as listener to IAPHelper. It enables each
 * button only once price data for its SKU is known, and closes itself after a successful purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorePopup : MonoBehaviour, IIAPHelperListener {

	public List<IapPurchaseButton> iapPurchaseButtonList;

	// Use this for initialization
	void Start () {
		// Buttons must get the listener before the item request starts, so purchase callbacks from
		// any button reach this popup.
		foreach (IapPurchaseButton button in iapPurchaseButtonList) {
			button.iApHelperListener = this;
		}

		IAPHelper.Instance.InitializeItemList (this);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnCloseButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);
	}

	/// <summary>
	/// A button is enabled only when GameDataManager holds data for its SKU with a non-empty price;
	/// a missing entry or an empty price disables it.
	/// </summary>
	void UpdateIapButtonStatus() {
		foreach (IapPurchaseButton button in iapPurchaseButtonList) {
						IapData data = Singleton<GameDataManager>.Instance.GetIapData (button.sku);
						if (data == null) {
								button.SetEnable (false);
						} else if (string.IsNullOrEmpty (data.price)) {
								button.SetEnable (false);
						} else {
								Debug.Log ("UpdateIapButtonStatus :: SKU: " + data.Sku + " Price: " + data.price);
								button.SetEnable (true);
						}
				}
	}


	public void RequestComplete(List<IapData> _itemList) {
		UpdateIapButtonStatus ();
	}

	/// <summary>
	/// Buttons are still refreshed on failure, so any SKU without loaded price data is disabled.
	/// </summary>
	public void RequestFailed() {
		SceneSingleton<LoadingUIPannel>.Instance.Hide();

		UpdateIapButtonStatus ();
	}

	public void PurchaseComplete(string _sku) {
		SceneSingleton<LoadingUIPannel>.Instance.Hide();

		// Closing reuses the close handler, which also plays the click sound and unregisters from
		// PopupManager.
		OnCloseButtonClicked ();
	}

	public void PurchaseFailed(string _sku) {
		SceneSingleton<LoadingUIPannel>.Instance.Hide();

		Debug.Log ("Fail to buy iap item");
	}
}

/*
 * Remove-ads purchase button built on IapPurchaseButton, with itself as the IAP listener. At Start
 * it hides itself for users already marked as no-ad purchasers and refreshes the top UI bundle
 * background. Store request callbacks enable the button only when the store data for its sku has a
 * non-empty price. Purchase callbacks just hide the loading panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveAdButton : IapPurchaseButton, IIAPHelperListener
{
    public static readonly string NO_AD_KEY = "wicked.renlavio.no.ad.script";

    // Use this for initialization
    void Start()
    {
        // Registered first so the base class routes store callbacks to this instance.
        iApHelperListener = this;

        if (SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser())
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        if (SceneSingleton<UIControlManager>.Instance)
        {
            SceneSingleton<UIControlManager>.Instance.UpdateTopUIButtonBundleBg();
        }
	}

    void Update()
    {
    }

    private void UpdateButtonStatus()
    {
        // The sku field is set on the base class.
        IapData iapData = Singleton<GameDataManager>.Instance.GetIapData(sku);

        if (iapData == null)
        {
            SetEnable(false);
        }
        else if (string.IsNullOrEmpty(iapData.price))
        {
            SetEnable(false);
        }
        else
        {
            Debug.Log("UpdateIapButtonStatus :: SKU: " + iapData.Sku + " Price: " + iapData.price);
            SetEnable(true);
        }
        
        // Refreshed after every status change because this button's visibility affects the top UI
        // layout.
        SceneSingleton<UIControlManager>.Instance.UpdateTopUIButtonBundleBg();
    }

    public void RequestComplete(List<IapData> _itemList)
    {
        UpdateButtonStatus();
    }

    public void RequestFailed()
    {
        SceneSingleton<LoadingUIPannel>.Instance.Hide();
        UpdateButtonStatus();
    }

    public void PurchaseComplete(string _sku)
    {
        // Hides the loading panel only; this callback does not change the button's own state.
        SceneSingleton<LoadingUIPannel>.Instance.Hide();
    }

    public void PurchaseFailed(string _sku)
    {
        SceneSingleton<LoadingUIPannel>.Instance.Hide();
        Debug.Log("Fail to buy iap item");
    }
}

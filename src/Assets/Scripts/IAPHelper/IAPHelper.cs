/*
 * Registers each in-app product row from the game data with the store, then can fill those rows
 * with the store's localized prices, run purchases and restores, and grant what was bought. The
 * constructor runs once, on first use of Instance, so every product is registered before any other
 * method of the helper can run. Consumables add their reward item to ItemManager. The no-ad
 * purchase saves a PlayerPrefs flag and then updates whichever ad and UI managers the current
 * scene has.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 인앱 결제.. rawIapData의 상품을 상점에 등록하고, 가격을 받아 오고, 산 상품을 지급한다.
/// 소모품(productType 0)은 reward 아이템을 value개, 비소모품(productType 1)은 광고 제거.
/// </summary>
public class IAPHelper
{
	private static IAPHelper instance;

	public static IAPHelper Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new IAPHelper();
			}
			return instance;
		}
	}

	private IAPHelper()
	{
		// 상점 가격은 데이터의 price 열(달러)
		foreach (IapData iapData in Singleton<GameDataManager>.Instance.GetAllIapDataList())
		{
			decimal price;
			// The price is read with the invariant culture, so "0.99" parses the same on devices
			// that use a decimal comma; a row whose price fails to parse is never registered.
			if (decimal.TryParse(iapData.price, NumberStyles.Number, CultureInfo.InvariantCulture, out price))
			{
				Store.AddProduct(iapData.Sku, (ProductType)iapData.ProductType, price);
			}
			else
			{
				Debug.LogWarning("IAPHelper :: no price for " + iapData.Sku);
			}
		}
	}

	public void InitializeItemList(IIAPHelperListener listener)
	{
		List<IapData> itemList = Singleton<GameDataManager>.Instance.GetAllIapDataList();

		foreach (IapData iapData in itemList)
		{
			// This replaces each row's price text with the store's localized price.
			iapData.price = Store.LocalizedPrice(iapData.Sku);
		}

		// An empty product list counts as a failed request.
		if (itemList.Count == 0)
		{
			listener.RequestFailed();
		}
		else
		{
			listener.RequestComplete(itemList);
		}
	}

	public void Purchase(string sku, IIAPHelperListener listener)
	{
		if (SceneSingleton<LoadingUIPannel>.Instance != null)
		{
			SceneSingleton<LoadingUIPannel>.Instance.Show();
		}

		Store.Purchase(sku, delegate(bool success, string result)
		{
			if (success)
			{
				Debug.Log("IAPHelper :: purchase complete : " + sku);

				GiveProduct(Singleton<GameDataManager>.Instance.GetIapData(sku));

				if (SceneSingleton<EventTrackingManager>.Instance != null)
				{
					SceneSingleton<EventTrackingManager>.Instance.EventPurchase(sku);
				}

				listener.PurchaseComplete(sku);
			}
			else
			{
				Debug.Log("IAPHelper :: purchase failed : " + sku + " (" + result + ")");

				listener.PurchaseFailed(sku);
			}
		});
	}

	public void RestorePurchase()
	{
		Store.Restore(delegate(IEnumerable<string> skus)
		{
			foreach (string sku in skus)
			{
				IapData iapData = Singleton<GameDataManager>.Instance.GetIapData(sku);
				// Only non-consumables are restored, because consumables were already used up when
				// they were bought.
				if (iapData != null && iapData.ProductType == (int)ProductType.NonConsumable)
				{
					Debug.Log("IAPHelper :: restore : " + sku);
					SetNoAdPurchased();
				}
			}
		});
	}

	void GiveProduct(IapData iapData)
	{
		if (iapData.ProductType == (int)ProductType.NonConsumable)
		{
			SetNoAdPurchased();
		}
		else
		{
			// Reward picks the item and Value the count; for example, Reward 2 with Value 5 gives
			// five Item_Cleaner.
			SceneSingleton<ItemManager>.Instance.PurchaseItem((EItemType)iapData.Reward, iapData.Value);
		}
	}

	void SetNoAdPurchased()
	{
		// Saving at once keeps the flag if the app quits before PlayerPrefs would otherwise be
		// written.
		PlayerPrefs.SetInt(RemoveAdButton.NO_AD_KEY, 1);
		PlayerPrefs.Save();

		if (SceneSingleton<GameManager>.Instance != null)
		{
			SceneSingleton<GameManager>.Instance.SetNoAdPurchasedUser();
		}

		// 광고 제거 버튼은 산 뒤로 보이지 않는다 (맵에도 있다).
		foreach (RemoveAdButton removeAdButton in Object.FindObjectsOfType<RemoveAdButton>())
		{
			removeAdButton.gameObject.SetActive(false);
		}

		// Each manager is checked for null because SceneSingleton gives null when the current
		// scene has none.
		if (SceneSingleton<UIControlManager>.Instance != null)
		{
			SceneSingleton<UIControlManager>.Instance.UpdateTopUIButtonBundleBg();
		}

		if (SceneSingleton<AdsBannerManager>.Instance != null)
		{
			SceneSingleton<AdsBannerManager>.Instance.Hide();
		}
	}
}

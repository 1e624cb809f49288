/*
 * Purchase button for one store item. On Start it fills the count and price labels from the game
 * data for its sku, or shows sold-out and error text when no data is found. A click plays a sound
 * and passes the sku and listener to the purchase helper. SetEnable turns the box collider on or
 * off so clicks are accepted or ignored.
 */
using UnityEngine;

public class IapPurchaseButton : MonoBehaviour 
{
	public string sku;

	public UILabel countLabel;
	public UILabel priceLabel;

	/// <summary>
	/// Looked up in Awake; if there is no BoxCollider the checks in SetEnable skip it and nothing
	/// changes.
	/// </summary>
	Collider collider;

	public IIAPHelperListener iApHelperListener;

	void Awake()
	{
		collider = this.gameObject.GetComponent<BoxCollider>();
	}

	void Start () 
	{
		this.InitControl();
	}

	void Update () 
	{
		
	}


	void InitControl()
	{
		IapData iapData = Singleton<GameDataManager>.Instance.GetIapData(this.sku);
		if (iapData != null)
		{
			if (this.countLabel != null)
			{
				this.countLabel.text = string.Format("x{0}", iapData.Value);
			}
			if (this.priceLabel != null)
			{
				this.priceLabel.text = iapData.Price;
			}
		}
		else
		{
			if (this.countLabel != null)
			{
				this.countLabel.text = string.Format("SOLD OUT");
			}
			if (this.priceLabel != null)
			{
				this.priceLabel.text = "ERROR";
			}
		}
	}

	public void OnPurchaseButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		Debug.Log ("Purchase Iap Item : " + this.sku);
		IAPHelper.Instance.Purchase(this.sku, iApHelperListener);
	}

	public void SetEnable(bool enable)
	{
		if (enable)
		{
			if (collider)
			{
				collider.enabled = true;
			}
		}
		else
		{
			if (collider)
			{
				collider.enabled = false;
			}
		}
	}
}

/*
 * Callbacks through which IAPHelper reports the product list request and the outcome of each
 * purchase by sku.
 */
using System.Collections.Generic;

public interface IIAPHelperListener
{
	void RequestComplete(List<IapData> items);

	void RequestFailed();

	void PurchaseComplete(string sku);

	void PurchaseFailed(string sku);
}

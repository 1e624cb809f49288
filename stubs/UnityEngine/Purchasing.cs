// Stand-in for Unity IAP (UnityEngine.Purchasing): a plain in-memory billing stand-in. It answers unpaid; only a test's own
// call (Store.ApproveNextPurchaseForTest) makes one purchase succeed.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    /// <summary>The billing stand-in: the catalogue the app registers, purchases, and restore of owned non-consumables.</summary>
    public static class Store
    {
        private sealed class Product
        {
            public ProductType type;
            public string price;
        }

        private static readonly Dictionary<string, Product> catalogue = new Dictionary<string, Product>();
        private static readonly HashSet<string> approved = new HashSet<string>();
        private static readonly List<string> owned = new List<string>();

        /// <summary>Registers a product with its price in dollars, answered as "$0.99".</summary>
        public static void AddProduct(string productId, ProductType type, decimal price)
        {
            // Always dollars with two invariant decimals, e.g. 0.99m gives "$0.99"; a real store
            // gives its own localized price.
            catalogue[productId] = new Product { type = type, price = "$" + price.ToString("0.00", CultureInfo.InvariantCulture) };
        }

        /// <summary>The localized price string of a registered product, or an empty string for an unknown one.</summary>
        public static string LocalizedPrice(string productId)
        {
            Product p;
            return catalogue.TryGetValue(productId, out p) ? p.price : string.Empty;
        }

        /// <summary>Buys a product: done(false, "unpaid") unless a test approved this product's next purchase.</summary>
        public static void Purchase(string productId, Action<bool, string> done)
        {
            Product p;
            if (!catalogue.TryGetValue(productId, out p))
            {
                Debug.Log("[store] purchase " + productId + ": unknown product");
                done(false, "unknown product");
                return;
            }
            if (!approved.Remove(productId))
            {
                Debug.Log("[store] purchase " + productId + ": unpaid");
                done(false, "unpaid");
                return;
            }
            if (p.type == ProductType.NonConsumable && !owned.Contains(productId)) owned.Add(productId);
            Debug.Log("[store] purchase " + productId + ": paid");
            // done runs before Purchase returns; real store purchases answer later.
            done(true, "paid");
        }

        /// <summary>Answers the ids of the non-consumables bought successfully.</summary>
        public static void Restore(Action<IEnumerable<string>> done)
        {
            Debug.Log("[store] restore: " + (owned.Count == 0 ? "nothing" : string.Join(", ", owned)));
            done(owned.ToArray());
        }

        /// <summary>For tests only: the next purchase of this product succeeds (once).</summary>
        public static void ApproveNextPurchaseForTest(string productId) { approved.Add(productId); }

        /// <summary>Forgets the catalogue, approvals and owned products.</summary>
        public static void Reset()
        {
            catalogue.Clear();
            approved.Clear();
            owned.Clear();
        }
    }
}

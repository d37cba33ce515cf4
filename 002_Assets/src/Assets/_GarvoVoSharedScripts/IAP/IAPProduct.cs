/*
 * Models the store product catalogue, with IAPProductListResult splitting the products into owned
 * and not-owned lists based on HasReceipt and the separate FreeProducts list.
 */
namespace Assets._GarvoVoSharedScripts.IAP
{
    using System;
    using System.Linq;

    public class IAPProductListResult
    {
        /// <summary>
        /// Both lists start empty, so OwnedProducts and NotOwnedProducts never see null lists
        /// unless a caller assigns null.
        /// </summary>
        public IAPProductListResult()
        {
            this.AllProducts = new System.Collections.Generic.List<IAPProduct>();
            this.FreeProducts = new System.Collections.Generic.List<IAPProduct>();
        }

        public string Error { get; set; }

        public System.Collections.Generic.List<IAPProduct> AllProducts { get; set; }

        public System.Collections.Generic.List<IAPProduct> FreeProducts { get; set; }

        /// <summary>
        /// Products with a receipt come first, then every free product; Concat keeps duplicates, so
        /// a product present in both sources appears twice.
        /// </summary>
        public System.Collections.Generic.List<IAPProduct> OwnedProducts()
        {
            System.Collections.Generic.IEnumerable<IAPProduct> purchasedAndFreeProducts =
                new System.Collections.Generic.List<IAPProduct>(
                    this.AllProducts.Where(product => product.HasReceipt)).Concat(this.FreeProducts);
            return purchasedAndFreeProducts.ToList();
        }

        /// <summary>
        /// Free products are not consulted here, so a free product that is also in AllProducts
        /// without a receipt counts as not owned.
        /// </summary>
        public System.Collections.Generic.List<IAPProduct> NotOwnedProducts()
        {
            return this.AllProducts.Where(product => !product.HasReceipt).ToList();
        }
    }

    public class IAPProduct : IEquatable<IAPProduct>
    {
        public IAPProductType ProductType { get; set; }

        public string Sku { get; set; }

        public string CurrencyCode { get; set; }

        public string LocalizedName { get; set; }

        public string LocalizedDescription { get; set; }

        public decimal LocalizedPrice { get; set; }

        public string LocalizedPriceString { get; set; }

        public bool HasReceipt { get; set; }

        public bool Free { get; set; }

        /// <summary>
        /// Identity is the Sku alone; two products with the same Sku are equal even when their
        /// prices or names differ, and two null Skus also count as equal.
        /// </summary>
        public bool Equals(IAPProduct other)
        {
            if (other == null) return false;

            return other.Sku == this.Sku;
        }
    }
}

// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service. It answers unpaid: a purchase
// fails and a restore finds nothing, unless a test's own call has put the product in paidProducts.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();

        /// <summary>
        /// The type argument is ignored here; in Unity IAP it is kept in the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id } });
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);

        /// <summary>Hands every product already paid for to ProcessPurchase again.</summary>
        void RestoreTransactions();
    }

    public static class UnityPurchasing
    {
        /// <summary>Set by tests alone.</summary>
        internal static HashSet<string> paidProducts = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized is called at once, inside Initialize; in Unity IAP it comes later,
            // once the store answers, and may report a failure instead.
            listener.OnInitialized(new Store { listener = listener, products = builder.products });
        }

        private class Store : IStoreController
        {
            internal IStoreListener listener;
            internal List<Product> products;

            public void InitiatePurchase(string productId)
            {
                Product product = products.Find(p => p.definition.id == productId);
                bool paid = paidProducts.Contains(productId);
                Debug.Log("Purchase of " + productId + (paid ? " paid" : " not paid"));
                if(paid) {
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                } else {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public void RestoreTransactions()
            {
                List<Product> restored = products.FindAll(p => paidProducts.Contains(p.definition.id));
                Debug.Log("Restore found " + restored.Count + " purchases");
                foreach(Product product in restored) {
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
            }
        }
    }
}

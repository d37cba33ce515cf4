/*
 * Plain data holders: a store-neutral receipt plus the IAPGoogleReceipt and IAPAmazonReceipt
 * shapes; none of them contain any logic.
 */
namespace Assets._GarvoVoSharedScripts.IAP
{
    public class IAPReceipt
    {
        public string Store { get; set; }

        public string TransactionID { get; set; }

        public string Payload { get; set; }
    }

    public class IAPGoogleReceipt
    {
        public string json { get; set; }

        public string signature { get; set; }
    }

    public class IAPAmazonReceipt
    {
        public string receiptId { get; set; }

        public string userId { get; set; }

        public bool isSandbox { get; set; }
    }
}

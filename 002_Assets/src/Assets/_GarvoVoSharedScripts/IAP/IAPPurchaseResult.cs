/*
 * Carries the outcome of one purchase: an error code, an optional message, and the product bought.
 */
namespace Assets._GarvoVoSharedScripts.IAP
{
    public class IAPPurchaseResult
    {
        public IAPPurchaseErrorCode ErrorCode { get; set; }

        private string _error { get; set; }

        public string Error
        {
            get
            {
                // With no message this returns only the code name; with message "m" it returns "m
                // " followed by the code name.
                return string.IsNullOrEmpty(this._error) ? ErrorCode.ToString() : this._error + " " + ErrorCode;
            }

            set
            {
                this._error = value;
            }
        }

        // returns the new purchased product.
        public IAPProduct Product { get; set; }
    }
}

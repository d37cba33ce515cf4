/*
 * Carries the outcome of restoring purchases as an error code and an optional message.
 */
namespace Assets._GarvoVoSharedScripts.IAP
{
    public class IAPRestorePurchaseResult
    {
        private string _error;

        public string Error
        {
            get
            {
                var e = string.IsNullOrEmpty(this._error) ? string.Empty : this._error;
                // The space is always added, so with no message the result is " " followed by the
                // code name, with a leading space.
                return e + " " + this.ErrorCode;
            }

            set
            {
                this._error = value;
            }
        }

        public IAPPurchaseErrorCode ErrorCode { get; set; }
    }
}

namespace Assets._GarvoVoSharedScripts.IAP
{
    /// <summary>How a store product is bought: once for good, or again and again.</summary>
    public enum IAPProductType
    {
        NonConsumable,
        Consumable
    }

    /// <summary>Why a purchase or a restore did not go through; None when it did.</summary>
    public enum IAPPurchaseErrorCode
    {
        None,
        NotPaid,
        NetworkError
    }
}

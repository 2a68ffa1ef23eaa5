using UnityEngine;

/// <summary>
/// In-app purchases through the app store: removing ads and the ninja pack of crazy teams.
/// </summary>
public class IAPManager
{
    public delegate void PurchaseEvent();
    public static PurchaseEvent NoAdsPurch;
    public static PurchaseEvent PurchErr;
    public static PurchaseEvent NinjaPackPurch;

    public const string PRODUCT_NO_ADS = "no_ads";
    public const string PRODUCT_NINJA_PACK = "ninja_pack";

    public static IAPManager Instance { get; } = new IAPManager();

    public static bool CheckIfReady()
    {
        return AppStore.PricesReady;
    }

    public void BuyNoAdds()
    {
        AppStore.Purchase(PRODUCT_NO_ADS, paid =>
        {
            if (!paid)
            {
                PurchErr?.Invoke();
                return;
            }
            PlayerPrefs.SetInt("ads_removed", 1);
            NoAdsPurch?.Invoke();
        });
    }

    /// <summary>
    /// The product id is also the id of the pack whose teams it grants.
    /// </summary>
    public void BuyNinjaPack()
    {
        AppStore.Purchase(PRODUCT_NINJA_PACK, paid =>
        {
            if (!paid)
            {
                PurchErr?.Invoke();
                return;
            }
            var owned = MainRoot.Instance.userConfig.purchasedTeams;
            foreach (string id in ServiceXML.Instance.packs.Find(p => p.id == PRODUCT_NINJA_PACK).items)
            {
                if (!owned.Contains(id))
                {
                    owned.Add(id);
                }
            }
            NinjaPackPurch?.Invoke();
        });
    }

    /// <summary>
    /// The store stand-in reports no prices, so every product shows the same placeholder price.
    /// </summary>
    public ProductMetadata GetProductMetaData(string productId)
    {
        return new ProductMetadata { localizedPrice = 1.99m, isoCurrencyCode = "USD" };
    }
}

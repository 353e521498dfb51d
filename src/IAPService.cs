using UnityEngine.Purchasing;

/// <summary>
/// The store's products by id, for the price tags.
/// </summary>
public class IAPService : CSharpSingleton<IAPService>
{
    /// <summary>
    /// Null when the store lists no product with this id.
    /// </summary>
    public Product GetProduct(string productId)
    {
        return CodelessIAPStoreListener.Instance.GetProduct(productId);
    }
}

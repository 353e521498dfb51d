using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings asset pairing each store product id with the icon the purchase panels show for it.
/// </summary>
public class IAPUiPrefabs : ScriptableObject
{
    [Serializable]
    public class ProductIcon
    {
        public string productId;
        public Sprite icon;
    }

    public List<ProductIcon> productIcons = new List<ProductIcon>();

    /// <summary>
    /// Null when no icon is set for the product.
    /// </summary>
    public Sprite GetIconImage(string productId)
    {
        ProductIcon entry = productIcons.Find(p => p.productId == productId);
        return entry != null ? entry.icon : null;
    }
}

/*
 * Shows the store's localized price for one configured product ID, refreshing on Start and on
 * every enable; when IAPService returns no product, the label is left empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductPriceUI : MonoBehaviour
{
    [SerializeField]
    string productId;

    [SerializeField]
    Text label;

    void Start()
    {
        UpdatePriceTag();
    }

    void OnEnable()
    {
        UpdatePriceTag();
    }

    void UpdatePriceTag()
    {
        var product = IAPService.Instance.GetProduct(productId);
        if (product != null)
        {
            label.text = product.metadata.localizedPriceString;
        }
        else
        {
            label.text = string.Empty;
        }
    }
}

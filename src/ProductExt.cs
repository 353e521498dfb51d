/*
 * Formats a product's price spread over a number of months. For example, USD at 12 over 12 months
 * gives "USD1.00 / month" in an en-US culture. months must not be zero.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public static class ProductExt
{
    public static string GetFormatedPricePerMonth(this Product product, int months)
    {
        return string.Format("{0}{1} / {2}", product.metadata.isoCurrencyCode, (product.metadata.localizedPrice / months).ToString("N"), Localize.GetWord("month_text", "month"));
    }
}

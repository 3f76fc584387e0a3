/*
 * Sends one Adjust event that carries the product's localized price and currency as revenue, and
 * does nothing when the token is empty or the product null.
 */
using UnityEngine.Purchasing;
using com.adjust.sdk;
using SOLVITIX;

// 어드저스트 인앱 결제 이벤트 (매출 포함)
public class AdjustManager : Singleton<AdjustManager>
{
    public void SendInappEvent(string _szToken, Product _product)
    {
        if (string.IsNullOrEmpty(_szToken) || _product == null)
            return;
        AdjustEvent adjustEvent = new AdjustEvent(_szToken);
        adjustEvent.setRevenue((double)_product.metadata.localizedPrice, _product.metadata.isoCurrencyCode);
        Adjust.trackEvent(adjustEvent);
    }
}

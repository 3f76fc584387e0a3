/*
 * Drives one coin pack in the shop. Set copies the billing code, quantity, prices, bonus tag and
 * AdjustManager key from an IAPCoin.Book and fills the labels, and ClickBuy starts the store
 * purchase. Gold is credited only inside the success callback registered with IAPManager just
 * before Purchase. That callback also saves, hides the top banner, and reports the sale to Unity
 * Analytics, AdjustManager and Firebase.
 */
using SOLVITIX;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ItemShopCoin : MonoBehaviour
{
    [SerializeField] Text textPrice;
    [SerializeField] Text textCount;
    [SerializeField] Text textPercent;

    string szBillingCode;
    string szProductType;
    int nCount;
    string szPrice_USD;
    string szPrice_KRW;
    string szPercent;
    string szAdjustKey;

    public void Set(IAPCoin.Book _book, bool _bShowPrice)
    {
        szBillingCode = IAPCoin.GetBillingCode(_book);
        szProductType = IAPCoin.GetProductType(_book);
        nCount = _book.IAP_QTY;
        szPrice_USD = _book.IAP_PRICE_USD;
        szPrice_KRW = _book.IAP_PRICE_KRW;
        szPercent = _book.TAG_PERCENT;
        szAdjustKey = IAPCoin.GetAdjustKey(_book);

        // With _bShowPrice false, the price label keeps what the prefab holds. Otherwise a Korean
        // language setting shows the stored KRW string and any other language the USD string, both
        // unformatted.
        if (_bShowPrice) {
            if (User.SAVE_DATA.language == SystemLanguage.Korean) {
                textPrice.text = szPrice_KRW;
            } else {
                textPrice.text = szPrice_USD;
            }
        }
            textCount.text = "x" + nCount.ToString();
        // A tag of exactly "0" hides the bonus label; any other string, e.g. "20", shows as
        // "+20%".
        if (szPercent != "0") {
            textPercent.text = "+" + szPercent + "%";
        } else {
            textPercent.gameObject.SetActive(false);
        }
    }

    public void ClickBuy()
    {
        // Registered before Purchase so the handler is in place when the store reports success;
        // the lambda captures this row's nCount and szAdjustKey.
        IAPManager.Instance.SetPurchaseSuccessAction((PurchaseEventArgs _args) => {
            User.SAVE_DATA.gold += nCount;
            User.Save();
            Item.Save();
            AdsManager.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);
            
            // 구매완료 이벤트 - 게임로그
            AnalyticsResult resultTransaction = Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice
            , _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);

			// 구매완료 이벤트 - 어드조스트
			AdjustManager.Instance.SendInappEvent(szAdjustKey, _args.purchasedProduct);

            Analytics.CustomEvent("INAPP", new Dictionary<string, object> {
                { "TYPE", "COIN" },
                { "ID", _args.purchasedProduct.definition.id }
            });

            FirebaseManager.SendEvent("INAPP", new Parameter[2]
            {
                new Parameter("TYPE", "COIN"),
                new Parameter("ID", _args.purchasedProduct.definition.id)
            });

        });
        IAPManager.Instance.Purchase(szBillingCode);
    }
}

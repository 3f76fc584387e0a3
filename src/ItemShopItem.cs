/*
 * Drives one single-item shop entry bought with real money. Set reads the first item type and
 * quantity, the prices and the AdjustManager key from an IAPItem.Book and fills the price and
 * count labels. ClickBuy registers a success callback with IAPManager and starts the purchase. On
 * success, the callback hands the type and count to AddItem, saves user and item data, then
 * reports the sale to Unity Analytics, AdjustManager and Firebase.
 */
using SOLVITIX;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ItemShopItem : MonoBehaviour
{
    [SerializeField] Text textPrice;
    [SerializeField] Text textCount;

    string szBillingCode;
    string szProductType;
    string szItemType;
    int nCount;
    string szPrice_USD;
    string szPrice_KRW;
    string szAdjustKey;
 
    public void Set(IAPItem.Book _book, bool _bShowPrice)
    {
        szBillingCode = IAPItem.GetBillingCode(_book);
        szProductType = IAPItem.GetProductType(_book);
        // Only slot 1 of the book is read; this entry ignores any further item slots.
        szItemType = _book.IAP_ITEM_TYPE1;
        nCount = _book.IAP_QTY1;
        szPrice_USD = _book.IAP_PRICE_USD;
        szPrice_KRW = _book.IAP_PRICE_KRW;
        szAdjustKey = IAPItem.GetAdjustKey(_book);

        // The price label is left as in the prefab when _bShowPrice is false; a Korean language
        // setting picks the KRW string, any other the USD one.
        if (_bShowPrice) {
            if (User.SAVE_DATA.language == SystemLanguage.Korean) {
                textPrice.text = szPrice_KRW;
            } else {
                textPrice.text = szPrice_USD;
            }
        }
        textCount.text = "x" + nCount.ToString();
    }

    public void ClickBuy()
    {
        // Registered before Purchase, so nothing is granted unless the store reports success.
        IAPManager.Instance.SetPurchaseSuccessAction((PurchaseEventArgs _args) => {
            AddItem(szItemType, nCount);
            User.Save();
            Item.Save();

            // 구매완료 이벤트 - 게임로그
            AnalyticsResult resultTransaction = Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice
            , _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);

			// 구매완료 이벤트 - 어드조스트
			AdjustManager.Instance.SendInappEvent(szAdjustKey, _args.purchasedProduct);

            Analytics.CustomEvent("INAPP", new Dictionary<string, object> {
                { "TYPE", "ITEM" },
                { "ID", _args.purchasedProduct.definition.id }
            });

            FirebaseManager.SendEvent("INAPP", new Parameter[2]
            {
                new Parameter("TYPE", "ITEM"),
                new Parameter("ID", _args.purchasedProduct.definition.id)
            });

        });
        IAPManager.Instance.Purchase(szBillingCode);
    }

    /// <summary>
    /// Maps a type string to its stock: the three item kinds go through Item.AddCnt, ITEM_COIN adds
    /// straight to gold, and any other string adds nothing.
    /// </summary>
    public void AddItem(string _szItem, int _nCount)
    {
        if (_szItem == "ITEM1") {
            Item.AddCnt(Item.eItem.ITEM1, _nCount);
        } else if (_szItem == "ITEM2") {
            Item.AddCnt(Item.eItem.ITEM2, _nCount);
        } else if (_szItem == "ITEM3") {
            Item.AddCnt(Item.eItem.ITEM3, _nCount);
        } else if (_szItem == "ITEM_COIN") {
            User.SAVE_DATA.gold += _nCount;
        }
    }
}

/*
 * Drives one bundle entry in the shop that grants up to four rewards in a single purchase. Set
 * copies the billing code, prices, four type/quantity pairs and the AdjustManager key from an
 * IAPItem.Book, and writes each quantity into its own count label. ClickBuy registers a success
 * callback with IAPManager and then starts the purchase. Only on success are the four pairs passed
 * through AddItem, user and item data saved once, and the sale reported to Unity Analytics,
 * AdjustManager and Firebase.
 */
using SOLVITIX;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ItemShopPackage : MonoBehaviour
{
    [SerializeField] Text textPrice;
    [SerializeField] Text textCount1;
    [SerializeField] Text textCount2;
    [SerializeField] Text textCount3;
    [SerializeField] Text textCount4;

    string szBillingCode;
    string szProductType;
    string szPrice_KRW;
    string szPrice_USD;
    string szItemType1;
    int nCount1;
    string szItemType2;
    int nCount2;
    string szItemType3;
    int nCount3;
    string szItemType4;
    int nCount4;
    string szAdjustKey;

    public void Set(IAPItem.Book _book, bool _bShowPrice)
    {
        szBillingCode = IAPItem.GetBillingCode(_book);
        szProductType = IAPItem.GetProductType(_book);
        szPrice_KRW = _book.IAP_PRICE_KRW;
        szPrice_USD = _book.IAP_PRICE_USD;
        szItemType1 = _book.IAP_ITEM_TYPE1;
        nCount1 = _book.IAP_QTY1;
        szItemType2 = _book.IAP_ITEM_TYPE2;
        nCount2 = _book.IAP_QTY2;
        szItemType3 = _book.IAP_ITEM_TYPE3;
        nCount3 = _book.IAP_QTY3;
        szItemType4 = _book.IAP_ITEM_TYPE4;
        nCount4 = _book.IAP_QTY4;
        szAdjustKey = IAPItem.GetAdjustKey(_book);

        if (_bShowPrice) {
            if (User.SAVE_DATA.language == SystemLanguage.Korean) {
                textPrice.text = szPrice_KRW;
            } else {
                textPrice.text = szPrice_USD;
            }
        }
        // All four labels are always filled, so a slot with quantity 0 still shows "x0".
        textCount1.text = "x" + nCount1.ToString();
        textCount2.text = "x" + nCount2.ToString();
        textCount3.text = "x" + nCount3.ToString();
        textCount4.text = "x" + nCount4.ToString();
    }

    public void ClickBuy()
    {
        IAPManager.Instance.SetPurchaseSuccessAction((PurchaseEventArgs _args) => {
            // Each pair is granted on its own, and a pair whose type AddItem does not recognise
            // adds nothing while the others still apply. For example, ITEM1 x3 plus ITEM_COIN x100
            // gives three ITEM1 and 100 gold.
            AddItem(szItemType1, nCount1);
            AddItem(szItemType2, nCount2);
            AddItem(szItemType3, nCount3);
            AddItem(szItemType4, nCount4);
            // Saved once, after all four grants, so the whole bundle is persisted together.
            User.Save();
            Item.Save();

            // 구매완료 이벤트 - 게임로그
            AnalyticsResult resultTransaction = Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice
            , _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);

			// 구매완료 이벤트 - 어드조스트
			AdjustManager.Instance.SendInappEvent(szAdjustKey, _args.purchasedProduct);

            Analytics.CustomEvent("INAPP", new Dictionary<string, object> {
                { "TYPE", "PACK" },
                { "ID", _args.purchasedProduct.definition.id }
            });

            FirebaseManager.SendEvent("INAPP", new Parameter[2]
            {
                new Parameter("TYPE", "PACK"),
                new Parameter("ID", _args.purchasedProduct.definition.id)
            });

        });
        IAPManager.Instance.Purchase(szBillingCode);
    }

    /// <summary>
    /// Same mapping as the single-item shop: ITEM1 to ITEM3 go through Item.AddCnt, ITEM_COIN goes
    /// to gold, and anything else is ignored.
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

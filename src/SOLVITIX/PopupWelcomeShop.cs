/*
 * Welcome pack shop popup. Show can fill the price label from IAP book entry 5, in won or dollars
 * depending on the saved language. The purchase button registers a success handler and then starts
 * the purchase of that same entry. On success the handler marks the pack as bought, grants its
 * four reward slots, and reports the transaction to Unity Analytics, Adjust and Firebase. It then
 * closes the popup.
 */
using SOLVITIX;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class PopupWelcomeShop : Popup
    {
        [SerializeField]
        private Text textPrice;

        public void Show(RectTransform _parent, bool _bShowPrice, System.Action _onClose)
        {
            base.Show(_parent, _onClose);

            if(_bShowPrice)
            {
                // Korean selects the KRW price string; every other language falls back to USD.
                // With _bShowPrice false, the label keeps whatever text it already has.
                if (User.SAVE_DATA.language == SystemLanguage.Korean)
                {
                    textPrice.text = IAPItem.GetBook(5).IAP_PRICE_KRW;
                }
                else
                {
                    textPrice.text = IAPItem.GetBook(5).IAP_PRICE_USD;
                }
            }
        }

        public void ButtonPurchasePack()
        {
            int nIAPID = 5;

            // Registered before Purchase below, so the handler is already in place when a success
            // result arrives.
            IAPManager.Instance.SetPurchaseSuccessAction((_args) =>
            {
                UnityEngine.Analytics.AnalyticsResult a_result;

                //아이템 보상지급
                {
                    // The bought flag is saved before items are granted, so it is stored even if a
                    // later grant step throws.
                    User.SAVE_DATA.is_welcomepack = true;
                    User.Save();

                    // Each of the entry's four type and quantity pairs goes through AddItem; a
                    // type AddItem does not recognize grants nothing.
                    AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE1, IAPItem.GetBook(nIAPID).IAP_QTY1);
                    AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE2, IAPItem.GetBook(nIAPID).IAP_QTY2);
                    AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE3, IAPItem.GetBook(nIAPID).IAP_QTY3);
                    AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE4, IAPItem.GetBook(nIAPID).IAP_QTY4);
                }

                // Purchase Complete!
                a_result = UnityEngine.Analytics.Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice, _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);
                AdjustManager.Instance.SendInappEvent(IAPItem.GetAdjustKey(IAPItem.GetBook(nIAPID)), _args.purchasedProduct);

                //구매성공 분석이벤트
                {
                    {
                        a_result = UnityEngine.Analytics.Analytics.CustomEvent
                        (
                            "INAPP",
                            new System.Collections.Generic.Dictionary<string, object>
                            {
                                { "TYPE", "PACK" },
                                { "ID", _args.purchasedProduct.definition.id}
                            }
                        );
                    }

                    FirebaseManager.SendEvent
                    (
                        "INAPP",
                        new Firebase.Analytics.Parameter("TYPE", "PACK"),
                        new Firebase.Analytics.Parameter("ID", _args.purchasedProduct.definition.id)
                    );
                }

                ClickBack();
            });

            IAPManager.Instance.Purchase(IAPItem.GetBillingCode(IAPItem.GetBook(nIAPID)));
        }


        /// <summary>
        /// Matches the type string exactly and saves after each grant. Any other string, including
        /// null, matches no case and is ignored.
        /// </summary>
        private void AddItem(string _szType, int _nCount)
        {
            switch (_szType)
            {
                case "ITEM1":
                    Item.AddCnt(Item.eItem.ITEM1, _nCount);
                    Item.Save();
                    break;

                case "ITEM2":
                    Item.AddCnt(Item.eItem.ITEM2, _nCount);
                    Item.Save();
                    break;

                case "ITEM3":
                    Item.AddCnt(Item.eItem.ITEM3, _nCount);
                    Item.Save();
                    break;

                case "ITEM_COIN":
                    User.GOLD += _nCount;
                    User.Save();
                    break;
            }
        }
    }
}

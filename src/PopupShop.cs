/*
 * Runs the shop popup. Show picks the coin or item tab, binds each coin and item slot to an IAP
 * table row by position, and fills the localized price labels. Free buttons play a reward video
 * and grant balance-table amounts. Paid buttons register a purchase-success action with IAPManager
 * and then start the purchase. Success actions grant the reward, save it, and report to Unity
 * Analytics, Adjust and Firebase. Update checks the saved no-ads flag every frame to swap the
 * no-ads images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Firebase.Analytics;
using SOLVITIX;

public class PopupShop : SOLVITIX.Popup
{
    /// <summary>
    /// Tab roots: Show, ButtonCoin and ButtonItem each turn one on and the other off.
    /// </summary>
    [SerializeField] private GameObject objTapCoin = null;
    [SerializeField] private GameObject objTapItem = null;

    /// <summary>
    /// Slot i is bound to table row i+1, so element 0 shows row 1 and the scene order must match
    /// the row order.
    /// </summary>
    [SerializeField] private ItemShopCoin[] itemShopCoin = null;
    [SerializeField] private ItemShopItem[] itemShopItem = null;
    [SerializeField] private ItemShopPackage itemShopPackage = null;

    [SerializeField] private Image imgNoadsOn = null;
    [SerializeField] private Image imgNoadsOff = null;

    /// <summary>
    /// The special and seasonal labels show item rows 6 and 7, the same rows ButtonPack1 and
    /// ButtonPack2 sell.
    /// </summary>
    [SerializeField] private Text textPriceNoads = null;
    [SerializeField] private Text textPriceSpecial = null;
    [SerializeField] private Text textPriceSeasonal = null;

    public void Show(RectTransform _parent, bool _bTapCoin, System.Action _onClose)
    {
        base.Show(_parent, _onClose);

        if (_bTapCoin)
        {
            objTapCoin.SetActive(true);
            objTapItem.SetActive(false);
        }
        else
        {
            objTapCoin.SetActive(false);
            objTapItem.SetActive(true);
        }

        // 코인 샵 초기화
        for (int i = 0; i < itemShopCoin.Length; i++)
            itemShopCoin[i].Set(IAPCoin.GetBook(i + 1), true);

        // 아이템 샵 초기화
        for (int i = 0; i < itemShopItem.Length; i++)
            itemShopItem[i].Set(IAPItem.GetBook(i + 1), true);

        // 기본 패키지 초기화
        itemShopPackage.Set(IAPItem.GetBook(4), true);

        // 가격 수정
        if (User.SAVE_DATA.language == SystemLanguage.Korean)
        {
            // The Korean language setting shows the KRW price strings, and every other language
            // shows the USD strings.
            textPriceSpecial.text = IAPItem.GetBook(6).IAP_PRICE_KRW;
            textPriceSeasonal.text = IAPItem.GetBook(7).IAP_PRICE_KRW;
            textPriceNoads.text = IAPCoin.GetBook(6).IAP_PRICE_KRW;
        }
        else
        {
            textPriceSpecial.text = IAPItem.GetBook(6).IAP_PRICE_USD;
            textPriceSeasonal.text = IAPItem.GetBook(7).IAP_PRICE_USD;
            textPriceNoads.text = IAPCoin.GetBook(6).IAP_PRICE_USD;
        }
    }

    /// <summary>
    /// Checked every frame rather than once in Show, so the images flip as soon as a no-ads
    /// purchase saves is_noads while the popup is open.
    /// </summary>
    private void Update()
    {
        if (User.SAVE_DATA.is_noads == true)
        {
            imgNoadsOff.gameObject.SetActive(true);
            imgNoadsOn.gameObject.SetActive(false);
        }
        else
        {
            imgNoadsOff.gameObject.SetActive(false);
            imgNoadsOn.gameObject.SetActive(true);
        }
    }

    public void ButtonCoin()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK, false);

        objTapCoin.SetActive(true);
        objTapItem.SetActive(false);
    }

    public void ButtonItem()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK, false);

        objTapCoin.SetActive(false);
        objTapItem.SetActive(true);
    }

    public void ButtonCoinFree()
    {
        // Gold is added only when the reward callback runs, and the ADS_FREE_COIN balance value is
        // truncated to int.
        AdsManager.Instance.ShowRewardVideo(() =>
        {
            User.GOLD += (int)Balance.GetVaule(Balance.eType.ADS_FREE_COIN);
            User.Save();
        }
        );
    }

    public void ButtonNoAds()
    {
        // The success action is set before Purchase is called, so it is already registered when
        // this purchase completes.
        IAPManager.Instance.SetPurchaseSuccessAction((_args) =>
        {
            // The flag is saved before the banner is hidden and the analytics calls run, so it
            // persists even if a later call throws.
            User.SAVE_DATA.is_noads = true;
            User.Save();

            AdsManager.Instance.HideBanner(AdsManager.BANNERTYPE.TOP);

            // 결제모듈 연동시 Action에서 Product의 definition.id를 접근해서 아래와 같이 전달해주시면 됩니다.
            var re = Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice, _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);
            AdjustManager.Instance.SendInappEvent("YOUR_ADJUST_NOADS_EVENT_TOKEN", _args.purchasedProduct);
            Analytics.CustomEvent("INAPP", new Dictionary<string, object> { { "TYPE", "NOADS" }, { "ID", _args.purchasedProduct.definition.id } });

            FirebaseManager.SendEvent("INAPP", new Parameter("TYPE", "NOADS"), new Parameter("ID", _args.purchasedProduct.definition.id));
        });

        IAPManager.Instance.Purchase("kr.co.dalnotix.whaleshooter.noads");
    }

    public void ButtonItemFree()
    {
        // All three items get the same ADS_FREE_ITEM amount, and Item.Save runs once after the
        // three adds.
        AdsManager.Instance.ShowRewardVideo(() =>
        {
            Item.AddCnt(Item.eItem.ITEM1, (int)Balance.GetVaule(Balance.eType.ADS_FREE_ITEM));
            Item.AddCnt(Item.eItem.ITEM2, (int)Balance.GetVaule(Balance.eType.ADS_FREE_ITEM));
            Item.AddCnt(Item.eItem.ITEM3, (int)Balance.GetVaule(Balance.eType.ADS_FREE_ITEM));
            Item.Save();
        }
        );
    }

    public void ButtonPack1()
    {
        // Row 6 is the pack priced on the special label. The lambda captures nIAPID and rereads
        // the row on success.
        int nIAPID = 6;

        IAPManager.Instance.SetPurchaseSuccessAction((_args) =>
        {
            // Each row holds four type and quantity pairs, granted one by one; for example, type
            // ITEM_COIN with quantity 500 adds 500 gold.
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE1, IAPItem.GetBook(nIAPID).IAP_QTY1);
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE2, IAPItem.GetBook(nIAPID).IAP_QTY2);
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE3, IAPItem.GetBook(nIAPID).IAP_QTY3);
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE4, IAPItem.GetBook(nIAPID).IAP_QTY4);

            // 결제모듈 연동시 Action에서 Product의 definition.id를 접근해서 아래와 같이 전달해주시면 됩니다.
            var re = Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice, _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);
            // The Adjust key and the billing code both come from the same row.
            AdjustManager.Instance.SendInappEvent(IAPItem.GetAdjustKey(IAPItem.GetBook(nIAPID)), _args.purchasedProduct);
            Analytics.CustomEvent("INAPP", new Dictionary<string, object> { { "TYPE", "PACK" }, { "ID", _args.purchasedProduct.definition.id } });

            FirebaseManager.SendEvent("INAPP", new Parameter("TYPE", "PACK"), new Parameter("ID", _args.purchasedProduct.definition.id));
        });

        IAPManager.Instance.Purchase(IAPItem.GetBillingCode(IAPItem.GetBook(nIAPID)));
    }

    public void ButtonPack2()
    {
        // Same flow as ButtonPack1, but for row 7, the pack priced on the seasonal label.
        int nIAPID = 7;

        IAPManager.Instance.SetPurchaseSuccessAction((_args) =>
        {
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE1, IAPItem.GetBook(nIAPID).IAP_QTY1);
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE2, IAPItem.GetBook(nIAPID).IAP_QTY2);
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE3, IAPItem.GetBook(nIAPID).IAP_QTY3);
            AddItem(IAPItem.GetBook(nIAPID).IAP_ITEM_TYPE4, IAPItem.GetBook(nIAPID).IAP_QTY4);

            // 결제모듈 연동시 Action에서 Product의 definition.id를 접근해서 아래와 같이 전달해주시면 됩니다.
            var re = Analytics.Transaction(_args.purchasedProduct.definition.id, _args.purchasedProduct.metadata.localizedPrice, _args.purchasedProduct.metadata.isoCurrencyCode, _args.purchasedProduct.receipt, null, true);
            AdjustManager.Instance.SendInappEvent(IAPItem.GetAdjustKey(IAPItem.GetBook(nIAPID)), _args.purchasedProduct);
            Analytics.CustomEvent("INAPP", new Dictionary<string, object> { { "TYPE", "PACK" }, { "ID", _args.purchasedProduct.definition.id } });

            FirebaseManager.SendEvent("INAPP", new Parameter("TYPE", "PACK"), new Parameter("ID", _args.purchasedProduct.definition.id));
        });

        IAPManager.Instance.Purchase(IAPItem.GetBillingCode(IAPItem.GetBook(nIAPID)));
    }

    private void AddItem(string _szType, int _nCount)
    {
        // Types must match exactly. Any other string, null included, hits no case and grants
        // nothing. Each branch saves immediately, so a pack can save up to four times.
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

/*
 * Shows the player's gold every frame, capped at 9,999,999 and formatted with group separators,
 * and its button opens the shop popup under rtParent.
 */
using UnityEngine;
using UnityEngine.UI;

using SOLVITIX;

public class UpdaterGold : MonoBehaviour
{
    [SerializeField] private Text textGold = null;
    [SerializeField] private RectTransform rtParent = null;

    void Awake()
    {
        Refresh();
    }
    void Update()
    {
        Refresh();
    }
    public void Refresh()
    {
        int nGold = User.GOLD;
        if (nGold > 9999999)
            nGold = 9999999;

        // e.g. 1234567 becomes "1,234,567", and zero shows as "0".
        textGold.text = nGold.ToString("#,#0");
    }
    public void ButtonShop()
    {
        Sound.PlayEff(Sound.eType.FX_CLICK);
        PopupShop objPopup = Popup.Make<PopupShop>("PopupShop");
        objPopup.Show(this.rtParent, true, () => { });
    }
}

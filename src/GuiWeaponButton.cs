using UnityEngine;

/// <summary>
/// A store button for one weapon: buys it if the money is there, else opens the need-money
/// window; once bought, it selects the weapon.
/// </summary>
public class GuiWeaponButton : MonoBehaviour {

    public string weaponName;
    public int price;
    public bool isBought;

    void Awake() {
        isBought = PlayerPrefs.GetInt("WeaponBought_" + weaponName, isBought ? 1 : 0) == 1;
    }

    void OnClick() {
        if (isBought) {
            Singleton<WeaponController>.Instance.SetWeapon(weaponName);
        } else if (Singleton<MoneyBar>.Instance.money >= price) {
            Singleton<MoneyBar>.Instance.cashMoney(price);
            isBought = true;
            PlayerPrefs.SetInt("WeaponBought_" + weaponName, 1);
            Singleton<WeaponController>.Instance.SetWeapon(weaponName);
            Singleton<BriefingController>.Instance.BuyedKnife();
        } else {
            Singleton<InputController>.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_NEED_MONEY);
        }
    }
}

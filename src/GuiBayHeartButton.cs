/*
 * On click, pays price and adds heartCount hearts when MoneyBar money is at least price, then
 * notifies StoreController. If there is too little money, it opens the PWT_MONEY popup instead.
 */
using UnityEngine;

public class GuiBayHeartButton : MonoBehaviour {
	public int price;
	public int heartCount;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnClick() {
		if(Singleton<MoneyBar>.Instance.money >= price) {
			Singleton<MoneyBar>.Instance.cashMoney(price);
			Singleton<HeartButton>.Instance.AddHearts(heartCount);
			Singleton<StoreController>.Instance.NotifyBoughtHeart();
		}
		else {
			Singleton<InputController>.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_MONEY);
		}
	}
}

using UnityEngine;

/// <summary>
/// The player's money, shown on its label and saved; a click opens the store on the money tab.
/// </summary>
public class MoneyBar : Singleton<MoneyBar> {

    public UILabel label;
    public int startMoney = 100;
    // How fast the label counts up to the total, in money a second.
    public float countSpeed = 100f;

    public int money;
    // Earned since this launch.
    public int moneyEarned;
    public bool clickEnabled = true;

    private float m_shownMoney;

    void Awake() {
        money = PlayerPrefs.GetInt("Money", startMoney);
        m_shownMoney = money;
        ShowMoney();
    }

    void Update() {
        if (m_shownMoney < money) {
            m_shownMoney = Mathf.Min(money, m_shownMoney + countSpeed * Time.deltaTime);
            ShowMoney();
        }
    }

    public void AddMoney(int count, bool isCountUp) {
        money += count;
        moneyEarned += count;
        if (!isCountUp) {
            m_shownMoney = money;
        }
        ShowMoney();
    }

    public void cashMoney(int price) {
        money -= price;
        m_shownMoney = money;
        ShowMoney();
    }

    public void Save() {
        PlayerPrefs.SetInt("Money", money);
    }

    private void ShowMoney() {
        label.text = ((int)m_shownMoney).ToString();
    }

    void OnClick() {
        if (clickEnabled) {
            Singleton<StoreController>.Instance.ShowStore("MoneyButton", string.Empty);
        }
    }
}

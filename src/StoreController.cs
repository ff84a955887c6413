using UnityEngine;

/// <summary>
/// The store window with its tabs; the shop button opens it, its close button hides it. Counts the
/// game's launches.
/// </summary>
public class StoreController : Singleton<StoreController> {

    public GameObject storeWindow;
    public GuiTabController mainTabController;
    public GuiTabController weaponTabController;
    // The store's buttons, which stop taking clicks while a pop-up covers the store.
    public Collider[] storeColliders;
    // The top bar's buttons (shop, money, sound), off during the mini game.
    public Collider[] topButtonColliders;

    public delegate void OnStoreEventDelegate();
    public OnStoreEventDelegate OnShowStore;
    public OnStoreEventDelegate OnCloseStore;
    public OnStoreEventDelegate OnBoughtHeart;

    public int numSession;

    private bool m_isHideStore = true;

    public bool IsHideStore { get { return m_isHideStore; } }

    void Awake() {
        numSession = PlayerPrefs.GetInt("NumSession", 0) + 1;
        PlayerPrefs.SetInt("NumSession", numSession);
        storeWindow.SetActive(false);
    }

    public void ShowStore(string tabButtonName, string weaponTabButtonName) {
        storeWindow.SetActive(true);
        if (tabButtonName != string.Empty) {
            mainTabController.SelectTab(tabButtonName);
        }
        if (weaponTabButtonName != string.Empty) {
            // A weapon tab is shown on the weapons page, the first main tab.
            mainTabController.SelectTab(mainTabController.tabButtons[0].name);
            weaponTabController.SelectTab(weaponTabButtonName);
        }
        m_isHideStore = false;
        Singleton<MoceanController>.Instance.ShowWhenOpenStore();
        // The windows close first, so a round that closing them resumes is paused again by OnShowStore.
        if (GuiEventer.OnShowStore != null) {
            GuiEventer.OnShowStore();
        }
        if (OnShowStore != null) {
            OnShowStore();
        }
    }

    public void HideStore(bool isNotify) {
        storeWindow.SetActive(false);
        m_isHideStore = true;
        Singleton<MoceanController>.Instance.ShowWhenCloseStore();
        if (isNotify && OnCloseStore != null) {
            OnCloseStore();
        }
    }

    public void NotifyBoughtHeart() {
        if (OnBoughtHeart != null) {
            OnBoughtHeart();
        }
    }

    public void SetEnabledStore(bool state) {
        foreach (Collider storeCollider in storeColliders) {
            storeCollider.enabled = state;
        }
    }

    public void SetEnableTopButtons(bool state) {
        foreach (Collider topCollider in topButtonColliders) {
            topCollider.enabled = state;
        }
    }

    /// <summary>
    /// The shop button: during the tutorial it only tells the tutorial it was pressed.
    /// </summary>
    void OnPushedShop() {
        BriefingController briefing = Singleton<BriefingController>.Instance;
        if (briefing.wasBriefing && briefing.wasBriefingMinigame) {
            ShowStore(string.Empty, string.Empty);
        } else {
            briefing.PressedShop();
        }
    }

    void OnPushedCloseStore() {
        HideStore(true);
    }
}

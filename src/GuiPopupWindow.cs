/*
 * Shows a popup of one of three kinds and routes its button presses. ShowWindow picks the matching
 * buttons and message by the enum's integer value, closes the mini-game popup, locks the store and
 * broadcasts OnShowPopupWindow. HideWindow unlocks the store and, during play, deactivates a
 * moment later. The right button acts on the stored kind: it opens the store for PWT_NEED_MONEY
 * and quits for PWT_QUIT.
 */
using UnityEngine;

public class GuiPopupWindow : MonoBehaviour {
	public enum WindowType {
		PWT_QUIT = 0,
		PWT_NEED_MONEY =1,
		PWT_MONEY = 2
	}

	public GuiPopupWindowMiniGame popupWindowMiniGame;

	public UIImageButton[] leftButtons;
	public UIImageButton[] rightButtons;
	public UISprite[] messageImages;

	public delegate void OnCloseWindowDelegate();
	public OnCloseWindowDelegate OnCloseWindow;

	public delegate void OnShowWindowDelegate();
	public OnShowWindowDelegate OnShowWindow;

	// 1회만 보이기
	[HideInInspector]
	public bool isShowInterstitialOnQuit;

	private WindowType m_windowType;

	private int m_previewIndex;

	public WindowType Type {
		get {
			return m_windowType;
		}
	}

	public bool IsShowed {
		get {
			if(gameObject.activeSelf) {
				return true;
			}
			return false;
		}
	}


	void Awake() {
		m_previewIndex = 0;
		m_windowType = WindowType.PWT_QUIT;

		isShowInterstitialOnQuit = false;
		
	}


	void Start() {
		Vector3 targetPosition = transform.localPosition;
		// Moves the window to y 0 once at Start, keeping its x and z.
		targetPosition.y = 0;
		transform.localPosition = targetPosition;
		GuiEventer.OnShowMiniGamePanel += OnShowMiniGamePanel;
		GuiEventer.OnShowStore += OnShowMiniGamePanel;
	}

	void OnDestroy() {
		GuiEventer.OnShowMiniGamePanel -= OnShowMiniGamePanel;
		GuiEventer.OnShowStore -= OnShowMiniGamePanel;
	}
	// Update is called once per frame
	void Update () {
	
	}

	public void OnShowMiniGamePanel() {
		HideWindow();
	}

	public void ShowWindow(WindowType type) {
		gameObject.SetActive (true);

		int typeNum = (int)type;

		if(popupWindowMiniGame.IsShowed) {
			popupWindowMiniGame.CloseWindow();
		}

		Singleton<StoreController>.Instance.SetEnabledStore(false);

		// The array index equals the enum value, so PWT_MONEY (2) activates element 2 and hides
		// the rest. Null slots are skipped.
		for(int i = 0; i < leftButtons.Length; i ++) {
			if(leftButtons[i] != null) {
				if(i == typeNum) {
					leftButtons[i].gameObject.SetActive(true);
				}
				else {
					leftButtons[i].gameObject.SetActive(false);
				}
			}
		}

		for(int i = 0; i < rightButtons.Length; i ++) {
			if(rightButtons[i] != null) {
				if(i == typeNum) {
					rightButtons[i].gameObject.SetActive(true);
				}
				else {
					rightButtons[i].gameObject.SetActive(false);
				}
			}
		}

		for(int i = 0; i < messageImages.Length; i ++) {
			if(messageImages[i] != null) {
				if(i == typeNum) {
					messageImages[i].gameObject.SetActive(true);
				}
				else {
					messageImages[i].gameObject.SetActive(false);
				}
			}
		}


		if(OnShowWindow != null) {
			OnShowWindow();
		}

		if(GuiEventer.OnShowPopupWindow != null) {
			GuiEventer.OnShowPopupWindow();
		}


		// Stored after the broadcasts, so handlers fired above still read the previous Type.
		m_windowType = type;


		switch(type) {
			case WindowType.PWT_NEED_MONEY:
				break;
			case WindowType.PWT_QUIT:
				Singleton<FlurryController>.Instance.EarnedMoney(Singleton<StoreController>.Instance.numSession, Singleton<MoneyBar>.Instance.moneyEarned);
				break;
		}
	}

	public void HideWindow(bool isDelay = true) {
		if(isDelay &&  Singleton<GameController>.Instance.State == GameController.GameState.GS_PLAY) {
			// During GS_PLAY, Hide runs 0.05 s later through Invoke by name. The store is
			// re-enabled immediately either way.
			Invoke("Hide", 0.05f);
		}
		else {
			Hide();
		}

		Singleton<StoreController>.Instance.SetEnabledStore(true);
	}

	private void Hide() {

		gameObject.SetActive(false);
		// Reset so the next UpdateShowQuit shows more apps again before the quit popup.
		isShowInterstitialOnQuit = false;

		if(OnCloseWindow != null) {
			OnCloseWindow();
		}
	}

	public void OnPushedClose() {
		HideWindow();
	}

	public void OnPushedLeftButton() {
		HideWindow();
	}

	public void OnPushedRightButton() {
		switch(m_windowType) {
			case WindowType.PWT_NEED_MONEY:
				{
					Singleton<StoreController>.Instance.ShowStore("MoneyButton", string.Empty);
					HideWindow();
				}
				break;
			case WindowType.PWT_QUIT:
					HideWindow();
					// The window is hidden first, and Application.Quit follows 0.08 s later
					// through Invoke by name.
					Invoke("Quit", 0.08f);
					base.enabled = true;

				break;
			case WindowType.PWT_MONEY:
					HideWindow();
				break;
		}
	}

	public void UpdateShowQuit() {
		// The first call per close cycle shows more apps and sets the flag. Later calls open the
		// quit popup only when no Chartboost interstitial is open.
		if(!isShowInterstitialOnQuit) {
			Singleton<ChartboostController>.Instance.ShowMoreApps();
			isShowInterstitialOnQuit = true;
		}
		else {
			if(!Chartboost.InterstitialOpened()) {
				ShowWindow(WindowType.PWT_QUIT);
			}
		}
	}

	private void Quit() {
		Application.Quit();
	}


}

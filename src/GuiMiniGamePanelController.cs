/*
 * Slides a mini-game panel in and out with a TweenPosition and turns its content objects and its
 * own Update on and off with it. Show, reached through OnPressed, first hides the store and then
 * raises OnShowMiniGamePanel. While the panel is shown, a touch hides it again. Store and popup
 * events hide it unless briefing mode has disabled it, and entering a mini-game also deactivates
 * the root.
 */
using UnityEngine;

public class GuiMiniGamePanelController : MonoBehaviour {
	public GameObject[] containObjects;

	public GameObject rootPanel;
	public UISprite background;

	public UIDraggablePanel draggablePanel;

	public UIImageButton leftButton;
	public UIImageButton rightButton;

	private TweenPosition m_tweenPosition;

	private bool m_isDisabled;

	private SpringPanel m_springPanel;

	/// <summary>
	/// Looked up lazily on the draggable panel and cached. If no SpringPanel exists, the lookup
	/// repeats on each access and Show skips it.
	/// </summary>
	public SpringPanel springPanel {
		get {
			if(m_springPanel == null) {
				m_springPanel = draggablePanel.GetComponent<SpringPanel>();
			}
			return m_springPanel;
		}
	}

	void Awake() {
		m_tweenPosition = rootPanel.GetComponent<TweenPosition> ();
		// Snaps the panel to the tween's start position, which is where Hide's reverse Play
		// returns it.
		rootPanel.transform.localPosition = m_tweenPosition.from;

		GuiEventer.OnShowStore += OnShowStore;
		GuiEventer.OnShowPopupWindow += OnShowPopupWindow;
        GuiEventer.OnToMiniGame += OnToMiniGame;
        GuiEventer.OnOutMiniGame += OnOutMiniGame;


        m_isDisabled = false;
	}

	void OnDestroy() {
		GuiEventer.OnShowStore -= OnShowStore;
		GuiEventer.OnShowPopupWindow -= OnShowPopupWindow;
		GuiEventer.OnToMiniGame -= OnToMiniGame;
		GuiEventer.OnOutMiniGame -= OnOutMiniGame;
	}

	// Use this for initialization
	void Start () {
		foreach(GameObject go in containObjects) {
			go.SetActive(false);
		}
		// Disabling the component stops Update, so touches are only watched while the panel is
		// shown.
		base.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		bool isAnyKeyClicked = false;

		if (Input.touchCount > 0) {
			isAnyKeyClicked = true;
				}
		
		// Skipped in briefing mode and while InputController.isFocus is true.
		if(!m_isDisabled && isAnyKeyClicked && !Singleton<InputController>.Instance.isFocus) {
			Hide();
		}
	}

    private void OnToMiniGame()
    {
        Hide();
        // Hide alone only tweens out; deactivating rootPanel keeps it hidden until OnOutMiniGame
        // reactivates it.
        rootPanel.SetActive(false);
    }

    private void OnOutMiniGame()
    {
        rootPanel.SetActive(true);
    }

	private void OnShowStore() {
	if(!m_isDisabled) {
			Hide();
		}
	}

	private void OnShowPopupWindow() {
	if(!m_isDisabled) {
			Hide();
		}
	}

	private void OnPressed() {
		HideStore ();
		Show();
	}

	private void HideStore() {
		if(!Singleton<StoreController>.Instance.IsHideStore) {
			Singleton<StoreController>.Instance.HideStore(true);
		}
	}

	public void Show() {
		m_tweenPosition.Play (true);
		foreach(GameObject go in containObjects) {
			go.SetActive(true);
		}
		base.enabled = true;
		if(GuiEventer.OnShowMiniGamePanel != null) {
			GuiEventer.OnShowMiniGamePanel();
		}

		if(springPanel != null) {
			springPanel.enabled = true;
		}

        
	}

	public void Hide() {
		m_tweenPosition.Play (false);
		foreach(GameObject go in containObjects) {
			go.SetActive(false);
		}
		base.enabled = false;
        
	}

	public void SetDisableInBriefing(bool state) {
		m_isDisabled = state;

		if(m_isDisabled) {
			background.collider.enabled = false;
			draggablePanel.enabled = false;
			leftButton.collider.enabled = false;
			rightButton.collider.enabled = false;
		}
		else {
			background.collider.enabled = true;
			draggablePanel.enabled = true;
			leftButton.collider.enabled = true;
			rightButton.collider.enabled = true;
		}
	}
}

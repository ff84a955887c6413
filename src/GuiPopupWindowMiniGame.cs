/*
 * Shows one named sub-window of a mini-game popup on top of shared basic objects. Start maps names
 * to objects and closes everything. ShowWindow closes the main popup at once, turns on the basics,
 * the collider and the named object, then broadcasts OnShowPopupWindow. CloseWindow turns all of
 * them off and raises OnCloseWindow, while CloseWindowWithoutEvents does the same silently.
 * Opening the mini-game panel or the store closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiPopupWindowMiniGame : MonoBehaviour {
	public GuiPopupWindow guiPopupWindow;

	public GameObject[] basicObjects;
	public GameObject closeButton;
	
	public string[] typeWindowNames;
	public GameObject[] associatedObject;
	public bool[] showCloseButton;

	public delegate void OnCloseWindowDelegate();
	public OnCloseWindowDelegate OnCloseWindow;

	public delegate void OnShowWindowDelegate();
	public OnShowWindowDelegate OnShowWindow;

	private GameObject m_currentGameObject;
	private int m_currentIndex;

	private string m_currentWindowName;

	private bool m_isShowed;

	[HideInInspector]
	public bool isEscapeKeyResponds = true;

	[HideInInspector]
	public bool isUseDelay =true;

	private Dictionary<string, GameObject> m_typeObject = new Dictionary<string, GameObject>();

	private GameController.GameType m_gameType;

	public bool IsShowed {
		get {
			return m_isShowed;
		}
	}

	public string currentWindowName {
		get {
			return m_currentWindowName;
		}
	}

	// Use this for initialization
	void Start () {
		m_currentGameObject = null;
		for(int i = 0; i < typeWindowNames.Length; i ++) {
			// The two arrays are paired by index, so associatedObject needs at least as many
			// entries as typeWindowNames. A duplicate name throws from Dictionary.Add.
			m_typeObject.Add(typeWindowNames[i], associatedObject[i]);
		}

		m_isShowed = true;
		// Deactivates every sub-window at start and fires OnCloseWindow once.
		CloseWindow();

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
		CloseWindow();
	}
	public void CloseWindow() {
		foreach(GameObject go in basicObjects) {
			go.SetActive(false);
		}

		m_isShowed = false;

		collider.enabled = false;

		if(m_currentGameObject != null) {
			m_currentGameObject.SetActive(false);
			m_currentGameObject.SetActiveRecursively(false);
			m_currentGameObject = null;
		}


		foreach(GameObject go in basicObjects) {
			go.SetActive(false);
			go.SetActiveRecursively(false);
		}

		foreach(GameObject associateGameObject in associatedObject) {
			associateGameObject.SetActive(false);
			associateGameObject.SetActiveRecursively(false);
		}

		if(OnCloseWindow != null) {
			OnCloseWindow();
		}

		// An empty name marks that no sub-window is open; currentWindowName exposes it.
		m_currentWindowName = string.Empty;
	}

	//이벤트 보내지 않는 것
	public void CloseWindowWithoutEvents() {
		foreach(GameObject go in basicObjects) {
			go.SetActive(false);
		}
		
		m_isShowed = false;
		
		collider.enabled = false;
		
		if(m_currentGameObject != null) {
			m_currentGameObject.SetActive(false);
			m_currentGameObject.SetActiveRecursively(false);
			m_currentGameObject = null;
		}
		
		
		foreach(GameObject go in basicObjects) {
			go.SetActive(false);
			go.SetActiveRecursively(false);
		}
		
		foreach(GameObject associateGameObject in associatedObject) {
			associateGameObject.SetActive(false);
			associateGameObject.SetActiveRecursively(false);
		}
		
		m_currentWindowName = string.Empty;
	}


	public void CloseWindowWithDelay() {
		// A paused game resumes right away, before the close itself, which runs 0.1 s later when
		// isUseDelay is set.
		if(Singleton<GameController>.Instance.State == GameController.GameState.GS_PAUSE) {
			Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
		}
		if(isUseDelay) {
			Invoke ("CloseWindow", 0.1f);
		}
		else {
			CloseWindow();
		}

	}
	
	public void ShowWindow(string name) {
		// The main popup closes without delay so the two are not shown together, and HideWindow
		// also re-enables the store.
		if(guiPopupWindow.gameObject.active) {
			guiPopupWindow.HideWindow(false);
		}
		foreach(GameObject go in basicObjects) {
			go.SetActive(true);
			go.SetActiveRecursively(true);
		}

		m_isShowed = true;
		collider.enabled = true;

		// An unknown name throws KeyNotFoundException after the basic objects and collider are
		// already on.
		m_currentGameObject = m_typeObject[name].gameObject;
		m_currentWindowName = name;
		m_currentGameObject.SetActive(true);
		m_currentGameObject.SetActiveRecursively(true);

		// Each show resets both flags to true, so a caller that needs either off must set it after
		// ShowWindow.
		isUseDelay = true;
		isEscapeKeyResponds = true;

		if(OnShowWindow != null) {
			OnShowWindow();
		}

		if(GuiEventer.OnShowPopupWindow != null) {
			GuiEventer.OnShowPopupWindow();
		}

	}


	public void ShowWindowStart(GameController.GameType gameType) {
		m_gameType = gameType;
		// Only GT_RAGDOLL has a start window; other types are stored but show nothing.
		switch(gameType) {
			case GameController.GameType.GT_RAGDOLL:
				ShowWindow("ragdoll_start");
				break;
		}
	}

	//mini game start window events
	private void OnPushedPlay() {
		// Play applies the type saved by ShowWindowStart, while Exit always switches to
		// GT_KICKING.
		Singleton<GameController>.Instance.SetGameType(m_gameType);
	}

	private void OnPushedExit() {
		Singleton<GameController>.Instance.SetGameType(GameController.GameType.GT_KICKING);
	}
}

/*
 * Static delegate hooks that UI components subscribe to and invoke to announce store, popup and
 * mini-game changes. An empty hook is null, so every invoker shown checks it before calling.
 */
using UnityEngine;

public class GuiEventer : MonoBehaviour {
	public delegate void OnShowStoreDelegate();
	public static OnShowStoreDelegate OnShowStore;

	public delegate void OnShowPopupWindowDelegate();
	public static OnShowPopupWindowDelegate OnShowPopupWindow;

	public delegate void OnShowMiniGamePanelDelegate();
	public static OnShowMiniGamePanelDelegate OnShowMiniGamePanel;

	public delegate void OnToMiniGameDelegate();
	public static OnToMiniGameDelegate OnToMiniGame;

	public delegate void OnOutMiniGameDelegate();
	public static OnOutMiniGameDelegate OnOutMiniGame;
}

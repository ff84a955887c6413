using UnityEngine;

/// <summary>
/// Static cross-panel events; invokers check for null because each has no subscriber until its
/// listeners run Awake or Start.
/// </summary>
public class GuiEventer : MonoBehaviour {
	public delegate void OnShwoStoreDelegate();
	public static OnShwoStoreDelegate OnShowStore;

	public delegate void OnShwoPopupWindowDelegate();
	public static OnShwoPopupWindowDelegate OnShowPopupWindow;

	public delegate void OnShwoMiniGamePanelDelegate();
	public static OnShwoMiniGamePanelDelegate OnShwoMiniGamePanel;

	public delegate void OnToMiniGameDelegate();
	public static OnToMiniGameDelegate OnToMiniGame;

	public delegate void OnOutMiniGameDelegate();
	public static OnOutMiniGameDelegate OnOutMiniGame;
}

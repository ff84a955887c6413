/*
 * Places a Mocean banner at one of two heights taken from the UI camera's viewport. Kill and the
 * reposition methods do nothing until Init sets m_isInitialised, and Init starts the banner in the
 * store-closed position.
 */
using UnityEngine;

public class MoceanController : Singleton<MoceanController> {
	
	public Camera uiCamera;
	
	private int m_bannerIndex;
	private bool m_isInitialised;
	private int posYOnStore;
	private int posYWithoutStore;
	public bool isEnabled = true;
	
	void Start () {
	}
	
	public void Init () {
		
		if (isEnabled) {
		// Viewport heights 0.195 and 0.15 become pixel rows; on a 1000-pixel-high screen they give
		// 195 and 150.
		Vector3 on = uiCamera.ViewportToScreenPoint(new Vector3(0f, 0.195f, 0f));
		Vector3 without = uiCamera.ViewportToScreenPoint(new Vector3(0f, 0.15f, 0f));
		posYOnStore = System.Convert.ToInt32(on.y);
		posYWithoutStore = System.Convert.ToInt32(without.y);
		
		m_bannerIndex = Mocean.Init(49553, 186148, 0, 77, 30);
		m_isInitialised = true;
		
		ShowWhenCloseStore();

		}
	}
	
	public void Kill () {
		if (isEnabled && m_isInitialised) {
		
		Mocean.Kill(m_bannerIndex);
		}
	}
	
	void OnApplicationQuit () {
		if (isEnabled && m_isInitialised) {
		Kill();
		}
	}
	
	public void ShowWhenOpenStore() {
		if (isEnabled && m_isInitialised) {
		Mocean.Reposition(m_bannerIndex, 0, posYOnStore);
		}
	}
	
	public void ShowWhenCloseStore() {
		if (isEnabled && m_isInitialised) {
		Mocean.Reposition(m_bannerIndex, 0, posYWithoutStore);
		}
	}
}

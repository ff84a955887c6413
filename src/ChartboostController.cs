/*
 * Wraps Chartboost ad calls so that each does nothing while isEnabled is false. Start initialises
 * the SDK and schedules the first More Apps cache and interstitial attempt. Interstitials are
 * rate-limited by showTime, and app pause, resume and quit stop or restart the SDK.
 */
using UnityEngine;

public class ChartboostController : Singleton<ChartboostController> {
	
	[HideInInspector]
	public bool isShowenWhenQuit;
	private bool m_isShowDelay;
	private int m_tapCount;
	private float showTime;
	private UICamera m_uiCamera;
	public bool isEnabled = true;
	
	void Start () {
		isShowenWhenQuit = false;
		m_isShowDelay = false;
		m_uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<UICamera>();
	
		if (isEnabled) {
			Init();
		}
		// Update stays off after Start, so the tap counter only runs if the component is enabled
		// again.
		enabled = false;
	}
	
	void didShowWithoutParam() {
		didShow(string.Empty);
	}
	
	void didShow(string s) {
	}
	
	void didCache(string s) {
	}
	
	void didCloseWithoutParam() {
		didClose(string.Empty);
	}
	
	void didClose(string s) {
	}
	
	void Init () {
		showTime = Time.time;
		Chartboost.Init("CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE");
		// SubInit runs three seconds after showTime is set, so its ShowInterstitial sees a gap of
		// 3, not over 6, and shows nothing.
		Invoke("SubInit", 3f);
			
	}
	
	void SubInit() {
		CacheMoreApp();
		ShowInterstitial();
	}
	
	void OnApplicationQuit () {
		if (isEnabled) {
			Chartboost.StopCB();
		}
	}
	
	void Update() {
		
		
		if (isEnabled) {
			
			if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended) {
				m_tapCount++;
				// Every 45th ended first touch asks for an interstitial and resets the count,
				// still subject to the six-second gap.
				if (m_tapCount >= 45) {
					ShowInterstitial();
					m_tapCount = 0;
				}
			}
		} else {
			enabled = false;
		}
		
	}
	
	void OnApplicationPause (bool state) {
		if (isEnabled) {
			if (state) {
				Chartboost.StopCB();
			} else {
				Chartboost.StartCB();
			}
		}
	}
	
	public void UpdateQuit() {
		if (isEnabled == true) {
			// Quits only when no interstitial is open; otherwise the call does nothing.
			if (Chartboost.InterstitialOpened() == false) {
				Application.Quit();
			}
		}
	}
	
	public void ShowInterstitial(bool useTimer = true) {
		if (isEnabled) {
		// Example: last show at 10s, call at 14s gives 4, so nothing happens unless useTimer is
		// false; at 17s it shows and moves showTime to 17.
		if (Time.time - showTime > 6.0f || !useTimer) {
			Chartboost.CacheInterstitial();
			Chartboost.ShowInterstitial();
			m_isShowDelay = false;
			showTime = Time.time;
		}
			}
	}
	
	public void CacheInterstitial() {
		if (isEnabled) {
		Chartboost.CacheInterstitial();
		}
	}
	
	public void ShowMoreApps() {
		if (isEnabled) {
		Chartboost.CacheMoreApps();
		Chartboost.ShowMoreApps();
			}
	}
	
	public void CacheMoreApp() {
		if (isEnabled) {
		Chartboost.CacheMoreApps();
		}
	}
	
	/// <summary>
	/// Reports false whenever ads are disabled.
	/// </summary>
	public bool InterstitialOpened() {
		if (isEnabled) {
			return Chartboost.InterstitialOpened();
		}
		return false;
	}
}

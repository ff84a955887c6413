/*
 * Advances a loading bar by speed per second and instantiates the core GUI, character and location
 * prefabs once each as progress passes 0.3, 0.5 and 0.8. Past 1, it clamps, plays every child
 * TweenColor and disables itself. OnPreLoadFinished deactivates the loader and starts briefing.
 */
using UnityEngine;

public class GuiPreLoad : MonoBehaviour {
	public GameObject prefabLocation;
	public GameObject prefabCharacter;
	public GameObject prefabCoreGui;

	public float speed = 0.2f;
	private UISlider m_progressBar;
	private TweenColor[] m_tweenColors;

	private float m_progress;
	private bool m_isLocationLoaded;
	private bool m_isCharacterLoaded;
	private bool m_isCoreGUILoaded;

	private GameObject m_coreGUI;

	// Use this for initialization
	void Start () {
		m_progressBar = GetComponentInChildren<UISlider>();
		m_tweenColors = GetComponentsInChildren<TweenColor>();
		m_progress = 0;
	}

	void Update() {
		if(m_progress <= 1) {
			// With speed 0.2, the bar fills in about five seconds: core GUI near 1.5 s, character
			// 2.5 s, location 4 s.
			m_progress += Time.deltaTime * speed;

			if(m_progress > 0.3f) {
				LoadCoreGUI();
			}

			if(m_progress > 0.5f) {
				LoadCharacter();
			}

			if(m_progress > 0.8f) {
				LoadLocation();
			}

			if(m_progress > 1) {
				m_progress = 1;
				foreach(TweenColor tween in m_tweenColors) {
					tween.Play(true);
				}

				enabled = false;
			}
			m_progressBar.sliderValue = m_progress; 
		}
	}

	void OnPreLoadFinished() {
		gameObject.SetActive(false);
		Singleton<BriefingController>.Instance.Init();
	}


	public void LoadLocation() {
		if(!m_isLocationLoaded) {
			Instantiate(prefabLocation);
			m_isLocationLoaded = true;
		}
	}

	public void LoadCoreGUI() {

		if(!m_isCoreGUILoaded) {
			// A missing core GUI prefab is skipped but still marked loaded.
			if(prefabCoreGui != null) {
				Instantiate(prefabCoreGui);
			}
			m_isCoreGUILoaded = true;
		}
	}

	public void LoadCharacter() {
		if(!m_isCharacterLoaded) {
			Instantiate(prefabCharacter);
			m_isCharacterLoaded = true;
		}
	}
}

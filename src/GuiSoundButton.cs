using UnityEngine;

/// <summary>
/// Switches sound off and on; the choice is saved for the next launch.
/// </summary>
public class GuiSoundButton : Singleton<GuiSoundButton> {

    public delegate void OnChangesDelegate(bool isOn);
    public OnChangesDelegate OnChanges;

    private bool m_isSoundOn = true;

    public bool isSoundOn { get { return m_isSoundOn; } }

    void Awake() {
        m_isSoundOn = PlayerPrefs.GetInt("SoundOn", 1) == 1;
    }

    void OnClick() {
        m_isSoundOn = !m_isSoundOn;
        PlayerPrefs.SetInt("SoundOn", m_isSoundOn ? 1 : 0);
        if (OnChanges != null) {
            OnChanges(m_isSoundOn);
        }
    }
}

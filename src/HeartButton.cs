/*
 * Holds the heart count, loaded in Awake from the saved Hearts key with startHearts as the default
 * and shown on the label after each change; only Save writes it back. A click, when enabled, tells
 * the briefing first, then spends a heart to revive a weakened character or, with none left, opens
 * the store on its hearts tab.
 */
using UnityEngine;

/// <summary>
/// The player's hearts, shown on the button and saved; a click spends one to revive the
/// character, or opens the store on the hearts tab when none is left.
/// </summary>
public class HeartButton : Singleton<HeartButton> {

    public UILabel label;
    public UISprite sprite;
    public string enabledSprite;
    public string disabledSprite;
    public int startHearts = 3;
    public bool clickEnabled = true;

    private int m_heartCount;

    public int HeartCount { get { return m_heartCount; } }

    void Awake() {
        m_heartCount = PlayerPrefs.GetInt("Hearts", startHearts);
        ShowCount();
    }

    public void AddHearts(int count) {
        m_heartCount += count;
        ShowCount();
    }

    public void RemoveHearts(int count) {
        // Floors at zero: with 2 hearts, removing 5 leaves 0.
        m_heartCount = m_heartCount > count ? m_heartCount - count : 0;
        ShowCount();
    }

    public void Save() {
        PlayerPrefs.SetInt("Hearts", m_heartCount);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void SetEnabled(bool state) {
        sprite.spriteName = state ? enabledSprite : disabledSprite;
    }

    private void ShowCount() {
        label.text = m_heartCount.ToString();
    }

    void OnClick() {
        if (!clickEnabled) {
            return;
        }
        Singleton<BriefingController>.Instance.PressedHeart();
        Character character = Singleton<Character>.Instance;
        if (m_heartCount > 0) {
            // At full strength the click spends nothing and revives no one.
            if (character.currStrength < character.strength) {
                RemoveHearts(1);
                character.Revive();
            }
        } else {
            Singleton<StoreController>.Instance.ShowStore("HeartsButton", string.Empty);
        }
    }
}

/*
 * Turns text lines into engine input and reports the resulting screen as text. The constructor
 * fixes the culture, resets engine state and the SDK log, opens the prefs file, seeds randomness
 * and builds the scene. Run then maps each line to synthetic touches, a key press, a button
 * message or a pause event, advances frames of FrameTime, and returns Screen. A held finger is
 * kept in m_isHeld and m_touchPos between lines, and Screen advances m_sdkLinesShown, so each SDK
 * log line is printed once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The engine's part of a launch: builds the scene, runs frames at a fixed step, turns typed
/// lines into touches, keys and button clicks, and tells what the screen would show.
/// </summary>
public class Game
{
    /// <summary>
    /// One frame is 0.02 seconds, so one second of Wait runs 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// True between a touch and its release; while set, every plain frame reports finger 0 as
    /// stationary at m_touchPos.
    /// </summary>
    private bool m_isHeld;
    private Vector2 m_touchPos;
    /// <summary>
    /// Index of the first SDK log line that Screen has not printed yet.
    /// </summary>
    private int m_sdkLinesShown;

    public Game(string prefsPath, int seed)
    {
        // With the invariant culture, float.Parse and the formatted stats always use a dot, so
        // "0.5" parses the same on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // Cleared here because m_sdkLinesShown starts at zero and indexes into this list.
        SdkLog.Lines.Clear();
        PlayerPrefs.Open(prefsPath);
        // Seeded before Build, so the same seed gives the same random draws from scene building
        // onward.
        UnityEngine.Random.InitState(seed);
        Scene.Build();
    }

    public bool HasQuit { get { return Engine.HasQuit; } }

    /// <summary>Runs one input line and returns what the screen shows after it.</summary>
    public string Run(string line)
    {
        // Spaces are the only separator and empty pieces are dropped, so "  tap 10  20 " yields
        // tap, 10, 20.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (w.Length == 0) return Screen();
            // The key is the command plus its argument count: "tap 10 20" becomes "tap/2", and a
            // wrong count such as "tap 10" falls to the default case.
            switch (w[0] + "/" + (w.Length - 1))
            {
                case "wait/1": Wait(float.Parse(w[1])); break;
                case "touch/2": Touch(TouchPhase.Began, Pos(w, 1)); m_isHeld = true; break;
                case "move/2": Move(Pos(w, 1)); break;
                case "release/0": Release(); break;
                // A tap gives a Began frame, an Ended frame at the same point and one more frame;
                // it leaves m_isHeld as it was.
                case "tap/2": Touch(TouchPhase.Began, Pos(w, 1)); Touch(TouchPhase.Ended, m_touchPos); Frames(1); break;
                // A swipe runs eight frames: Began, five Moved steps, Ended, and one plain frame.
                case "swipe/4": Touch(TouchPhase.Began, Pos(w, 1)); m_isHeld = true; Move(Pos(w, 3)); Release(); break;
                // Only "key escape" matches this case; the frame still carries the held finger, if
                // any.
                case "key/1" when w[1] == "escape": Input.Set(HeldTouches(), true); Engine.Frame(FrameTime); break;
                case "click/1": Click(w[1]); break;
                // Prefs are saved without running a frame.
                case "pause/0": Engine.SendToAll("OnApplicationPause", true); PlayerPrefs.Save(); break;
                case "resume/0": Engine.SendToAll("OnApplicationPause", false); Frames(1); break;
                case "state/0": break;
                case "quit/0": Application.Quit(); break;
                default: return "unknown line: " + line;
            }
        }
        catch (FormatException)
        {
            // Raised by float.Parse, e.g. "wait soon", and reported like any unknown line.
            return "unknown line: " + line;
        }
        return Screen();
    }

    private static Vector2 Pos(string[] w, int i)
    {
        return new Vector2(float.Parse(w[i]), float.Parse(w[i + 1]));
    }

    private Touch[] HeldTouches()
    {
        // A held finger is reported as finger 0, stationary at its last position; otherwise the
        // frame gets an empty touch array.
        return m_isHeld ? new[] { new Touch { fingerId = 0, position = m_touchPos, phase = TouchPhase.Stationary, tapCount = 1 } } : new Touch[0];
    }

    private void Touch(TouchPhase phase, Vector2 pos)
    {
        m_touchPos = pos;
        Input.Set(new[] { new Touch { fingerId = 0, position = pos, phase = phase, tapCount = 1 } }, false);
        Engine.Frame(FrameTime);
    }

    /// <summary>The held finger moves there over five frames.</summary>
    private void Move(Vector2 to)
    {
        if (!m_isHeld) return;
        Vector2 from = m_touchPos;
        // Each step moves a fifth of the way from the start point. From (0,0) to (100,50), the
        // frames land at (20,10), (40,20), (60,30), (80,40) and (100,50).
        for (int i = 1; i <= 5; i++) Touch(TouchPhase.Moved, Vector3.Lerp(from, to, i / 5f));
    }

    private void Release()
    {
        // A release with no finger down runs no frame.
        if (!m_isHeld) return;
        m_isHeld = false;
        Touch(TouchPhase.Ended, m_touchPos);
        Frames(1);
    }

    public void Frames(int count)
    {
        // The loop stops early once the engine has quit, so no frames run after a quit.
        for (int i = 0; i < count && !Engine.HasQuit; i++)
        {
            Input.Set(HeldTouches(), false);
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>
    /// For example, 1 second runs 50 frames; zero or negative seconds run none.
    /// </summary>
    public void Wait(float seconds) { Frames(Mathf.RoundToInt(seconds / FrameTime)); }

    /// <summary>OnClick to the button object of that name, as NGUI would: only while it is active and its collider enabled.</summary>
    public bool Click(string name)
    {
        // A button with no collider counts as clickable. A disabled collider blocks the message,
        // yet the frame still runs and false is returned.
        GameObject button = Find(name);
        bool isClicked = button != null && (button.collider == null || button.collider.enabled);
        if (isClicked) button.SendMessage("OnClick");
        Frames(1);
        return isClicked;
    }

    public static GameObject Find(string name)
    {
        // When names repeat, the first Transform returned with that name wins.
        foreach (Transform t in (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
            if (t.name == name) return t.gameObject;
        return null;
    }

    public string Screen()
    {
        StringBuilder text = new StringBuilder();
        text.Append("labels:");
        foreach (UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
            if (label.enabled && label.text != string.Empty) text.Append(" " + label.name + "=\"" + label.text + "\"");
        text.Append("\nwindows:");
        // Only these names are checked, in this order; a name is listed when Find returns its
        // object.
        foreach (string name in new[] { "Brief0", "Brief1", "Brief2", "Brief3", "Brief4", "Brief5", "Brief6", "Store", "WeaponsPage", "MoneyPage", "HeartsPage", "StuckPage", "BouncePage", "ShootPage",
            "PopupWindow", "QuitMessage", "NeedMoneyMessage", "MoneyMessage", "StartWindow", "ExitWindow", "ResultWindow", "NeedHeartsWindow", "RagdollMiniGameButton", "MiniGameHud", "Loader" })
            if (Find(name) != null) text.Append(" " + name);
        Character character = Singleton<Character>.Instance;
        // The stats block needs a MoneyBar; the other singletons read inside it are used without
        // null checks.
        if (Singleton<MoneyBar>.Instance != null)
        {
            WeaponController weapons = Singleton<WeaponController>.Instance;
            text.AppendFormat("\nmoney {0}, hearts {1}, sound {2}, weapon {3}", Singleton<MoneyBar>.Instance.money, Singleton<HeartButton>.Instance.HeartCount,
                Singleton<GuiSoundButton>.Instance.isSoundOn ? "on" : "off", weapons != null && weapons.GetCurrentWeapon() != null ? weapons.GetCurrentWeaponName() : "none");
            text.AppendFormat("\ngame {0} {1}", Singleton<GameController>.Instance.Type, Singleton<GameController>.Instance.State);
        }
        if (character != null)
            text.AppendFormat("\ncharacter strength {0:F0}/{1:F0}, {2}, at x {3:F2}", character.currStrength, character.strength, character.charState, character.transform.position.x);
        // Prints only the log lines added since the previous call, leaving the counter at the
        // list's end.
        for (; m_sdkLinesShown < SdkLog.Lines.Count; m_sdkLinesShown++) text.Append("\nsdk: " + SdkLog.Lines[m_sdkLinesShown]);
        if (Engine.HasQuit) text.Append("\nquit");
        return text.ToString();
    }
}

/*
 * Switches the game between the kicking mode and the ragdoll mini-game behind a full-screen fade,
 * and pauses or resumes by setting Time.timeScale. SetGameType disables input, hides the store and
 * fades the backscreen in. When the fade-in finishes, OnShowedBackscreen swaps the GUI and the
 * mini-game through InitGame and schedules the fade-out. OnHiddenBackscreen then re-enables input.
 * Mini-game controllers are collected once in Awake and looked up by GameObject name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameController : Singleton<GameController>
{
    public enum GameState
    {
        GS_PLAY,      // ƒесь происходит основна€ игра
        GS_PAUSE      // «десь пауза
    }

    public enum GameType
    {
        GT_KICKING,         // учимс€ бить
        GT_RAGDOLL,         // рэгдолы
    }

    public TweenColor backScreenTweenColor;      // твин анимаци€ фона, будет показыватьс€ и скрыватьс€
    public GuiPopupWindowMiniGame popupWinodwMiniGame;

    public Collider[] kickGameGUIColliders;
    public UIWidget[] kickGameGUIWidgets;

    /// <summary>
    /// Defaults to GS_PLAY, the first enum value, so calling SetState(GS_PLAY) before any pause
    /// changes nothing.
    /// </summary>
    private GameState m_gameState;
    private GameType m_gameType;
    private bool isGoToState;

    private UICamera uiCamera;

    private MiniGameController m_currentMiniGameController;
    private Dictionary<string, MiniGameController> m_miniGameControllers = new Dictionary<string, MiniGameController>();

    public GameState State { get { return m_gameState; } }
    public GameType Type { get { return m_gameType;} }

    void Awake()
    {
        MiniGameController[] miniGameControllers = FindObjectsOfType(typeof(MiniGameController)) as MiniGameController[];
        foreach (MiniGameController mgc in miniGameControllers)
        {
            // Keys are GameObject names. Two controllers with the same name make Add throw.
            m_miniGameControllers.Add(mgc.name, mgc);
        }

        m_currentMiniGameController = null;
    }

    // Use this for initialization
    void Start()
    {
        m_gameType = GameType.GT_KICKING;
        isGoToState = false;

        uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<UICamera>();
    }

    public void SetGameType(GameType type)
    {
        if (m_gameType != type)
        {
            isGoToState = true;

            // Input stays off until OnHiddenBackscreen runs at the end of the fade-out.
            InputController.Instance.enabled = false;
            backScreenTweenColor.gameObject.SetActive(true);
            backScreenTweenColor.Play(true);
            // The tween calls back by method name, so renaming OnShowedBackscreen or
            // OnHiddenBackscreen silently breaks the chain.
            backScreenTweenColor.callWhenFinished = "OnShowedBackscreen";

            StoreController.Instance.HideStore(true);

            switch (type)
            {
                case GameType.GT_KICKING:
                    break;


                case GameType.GT_RAGDOLL:
                    // Throws KeyNotFoundException if no controller's GameObject is named
                    // "ragdoll".
                    m_currentMiniGameController = m_miniGameControllers["ragdoll"];
                    break;
            }

            if (type != GameType.GT_KICKING)
            {
                InputController.Instance.isWeaponControlEnabled = false;
                InputController.Instance.isRagdollControlEnabled = false;
            }

            // Stored now but only acted on later, when the fade-in finishes and OnShowedBackscreen
            // passes it to InitGame.
            m_gameType = type;
        }
    }

    public void EnableFallWeapon()
    {
        SetGameType(GameType.GT_RAGDOLL);
    }

    private void OnShowedBackscreen()
    {
        // скрываем фоновое окно уже со следующего кадра, иначе есть глюк моргани€
        Invoke("BackScreenOutPlay", 0.4f);

        // Runs while the backscreen covers the screen, so the GUI swap is not seen. The fade-out
        // is already queued 0.4 s later.
        InitGame(m_gameType);
    }

    private void BackScreenOutPlay()
    {
        backScreenTweenColor.Play(false);
        backScreenTweenColor.callWhenFinished = "OnHiddenBackscreen";
    }

    private void OnHiddenBackscreen()
    {
        InputController.Instance.enabled = true;
    }

    private void InitGame(GameType gameType)
    {
        popupWinodwMiniGame.CloseWindow();

        switch (gameType)
        {
            case GameType.GT_KICKING:
                SetActiveByArray(kickGameGUIColliders, kickGameGUIWidgets, true);

                InputController.Instance.isWeaponControlEnabled = true;
                InputController.Instance.isRagdollControlEnabled = true;

                // This case is reached only after a non-kicking type was set, because m_gameType
                // starts as GT_KICKING and SetGameType ignores the current type. So the controller
                // chosen then is still stored here.
                m_currentMiniGameController.OnOutMiniGame();
                m_currentMiniGameController = null;
                break;

            default:
                SetActiveByArray(kickGameGUIColliders, kickGameGUIWidgets, false);

                m_currentMiniGameController.OnToMiniGame();
                break;
        }
    }

    private void SetActiveByArray(Collider[] colliders, UIWidget[] widgets, bool state)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = state;
        }

        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].enabled = state;
        }
    }

    public void SetState(GameState state)
    {
        if (m_gameState != state)
        {
            switch (state)
            {
                case GameState.GS_PLAY:
                    Time.timeScale = 1.0f;
                    break;

                case GameState.GS_PAUSE:
                    // A time scale of zero stops scaled time and physics until GS_PLAY sets it
                    // back to 1.
                    Time.timeScale = 0.0f;
                    break;
            }

            m_gameState = state;
        }
    }
}

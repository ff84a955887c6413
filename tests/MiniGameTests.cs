/*
 * Drives the ragdoll mini game through scripted input lines and checks the screen, the physics and
 * the singletons at each point: the panel that opens it, how it meets the tutorial's last step, a
 * whole round with restart and exit, and pausing a round. Most tests start from Launch.Played, a
 * player past the tutorial. The tutorial test saves only WasBriefing. StartRound is the shared
 * path from normal play into a live round, and it returns only once input is back on. Tests that
 * need a running round call it first.
 */
using UnityEngine;
using Xunit;

public class MiniGameTests
{
    /// <summary>
    /// Finds the controller by the scene object's name, so if no RagdollMiniGame object is shown
    /// the GetComponent call throws a null reference.
    /// </summary>
    private static RagdollMiniGameController Ragdoll() { return Game.Find("RagdollMiniGame").GetComponent<RagdollMiniGameController>(); }

    private static UILabel Label(string name) { return Game.Find(name).GetComponent<UILabel>(); }

    /// <summary>From normal play to the end of the mini game's countdown.</summary>
    private static void StartRound(Game game)
    {
        // Both clicks are needed, because the mini game button is not shown until the panel button
        // opens the panel.
        Launch.Run(game, "click MiniGamePanelButton", "click RagdollMiniGameButton");
        Assert.True(Launch.Shows("StartWindow"));
        Launch.Run(game, "click PlayButton");
        // Input is off from the Play click until the countdown ends, so touches made during the
        // countdown cannot reach the round.
        Assert.False(Singleton<InputController>.Instance.enabled);
        Launch.Run(game, "wait 1");
        // One second after Play the label reads 3. The further 4.5 seconds, 5.5 in all, outlast
        // the countdown, after which the label is gone and input is back on.
        Assert.Equal("3", Label("StartCountLabel").text);
        Launch.Run(game, "wait 4.5");
        Assert.False(Launch.Shows("StartCountLabel"));
        Assert.True(Singleton<InputController>.Instance.enabled);
    }

    [Fact]
    public void ThePanelSlidesInOnItsButtonAndHidesOnATouchTheStoreOrAPopup()
    {
        Game game = Launch.Played();
        Assert.False(Launch.Shows("RagdollMiniGameButton"));
        // The half-second wait lets the panel finish sliding in. PanelRoot then rests at the
        // origin, and a tap away from the panel slides it back to y = -0.5.
        Launch.Run(game, "click MiniGamePanelButton", "wait 0.5");
        Assert.True(Launch.Shows("RagdollMiniGameButton"));
        Assert.Equal("minigame_closed", Game.Find("ClosedMiniGameButton").GetComponent<UIImageButton>().normalSprite);
        Assert.Equal(Vector3.zero, Game.Find("PanelRoot").transform.localPosition);
        Launch.Run(game, "tap 100 600", "wait 0.5");
        Assert.False(Launch.Shows("RagdollMiniGameButton"));
        Assert.Equal(new Vector3(0, -0.5f, 0), Game.Find("PanelRoot").transform.localPosition);
        // Opening the store while the panel is open hides the panel.
        Launch.Run(game, "click MiniGamePanelButton", "click ShopButton");
        Assert.False(Launch.Shows("RagdollMiniGameButton"));
        // Two escapes from the open panel end on the quit popup, with the panel hidden behind it.
        Launch.Run(game, "click CloseStoreButton", "click MiniGamePanelButton", "key escape", "key escape");
        Assert.True(Launch.Shows("QuitMessage"));
        Assert.False(Launch.Shows("RagdollMiniGameButton"));
        // A second launch in the same test. The cast to UnityEngine.Object makes the comparison
        // use Unity's null check, which also treats destroyed objects as null, so a store handler
        // left behind by the first launch's objects fails.
        Launch.Played();
        Assert.All(GuiEventer.OnShowStore.GetInvocationList(), handler => Assert.True((Object)handler.Target != null));
    }

    [Fact]
    public void DuringTheTutorialsLastStepThePanelStaysAndItsCollidersAreOff()
    {
        // With only WasBriefing saved, the mini game tutorial is unfinished, so the launch stops
        // on Brief6.
        Game game = Launch.Start(Launch.Prefs("WasBriefing\t1"));
        Assert.True(Launch.Shows("Brief6"));
        Launch.Run(game, "wait 0.5", "tap 100 600", "wait 0.5");
        Assert.True(Launch.Shows("RagdollMiniGameButton"));
        // While that step shows, the panel's side button has no collider and weapon control is
        // off, so the mini game button is the only way on. Entering the mini game restores both.
        Assert.False(Game.Find("PanelLeftButton").collider.enabled);
        Assert.False(Singleton<InputController>.Instance.isWeaponControlEnabled);
        Launch.Run(game, "click RagdollMiniGameButton");
        Assert.True(Launch.Shows("StartWindow"));
        Assert.True(Game.Find("PanelLeftButton").collider.enabled);
        Assert.True(Singleton<InputController>.Instance.isWeaponControlEnabled);
    }

    [Fact]
    public void ARoundFromStartToResultRestartAndExit()
    {
        // One heart lets the first restart pass and the second fail. Money 100 is the base for
        // measuring the round's earnings. The saved highscore of 20 must show in the start window.
        Game game = Launch.Played("Hearts\t1", "Money\t100", "MiniGameRagdollHighscore\t20");
        RagdollMiniGameController ragdoll = Ragdoll();
        Assert.Equal(20f, ragdoll.weaponDamage);
        Launch.Run(game, "click MiniGamePanelButton", "click RagdollMiniGameButton");
        Assert.Equal("20", Label("HighscoreLabel").text);
        StartRound(game);
        // During a round gravity is -5 on y, the character wears the minigame material and the
        // shop button is unclickable. Exit restores -9.81, skin and the collider.
        Assert.Equal(new Vector3(0, -5f, 0), Physics.gravity);
        Assert.Equal("minigame", Launch.Character.model.renderer.material.name);
        Assert.False(Game.Find("ShopButton").collider.enabled);
        Launch.Run(game, "touch 300 450", "wait 2");
        Assert.Equal(Launch.Character.jointObject.transform.position.x, Launch.Character.bodyHead.position.x, 1);
        // Strength falls in whole steps of the weapon damage of 20 asserted above.
        Assert.Equal(0f, Launch.Character.currStrength % 20f);
        // At most 60 one-second waits for the result window, so a round that never ends fails the
        // test instead of hanging it.
        for (int i = 0; i < 60 && !Launch.Shows("ResultWindow"); i++) Launch.Run(game, "wait 1");
        Assert.True(Launch.Character.IsZeroStrength);
        GameObject groundEffect = Game.Find("GroundParticle(Clone)");
        Assert.InRange(groundEffect.transform.position.y, 0f, 0.2f);
        Assert.Equal(0.2f, groundEffect.transform.position.z, 3);
        int score = int.Parse(Label("ScoreLabel").text);
        Launch.Run(game, "wait 1");
        Assert.Equal(score.ToString(), Label("ResultScoreLabel").text);
        int earned = Singleton<MoneyBar>.Instance.money - 100;
        Assert.Equal(earned.ToString(), Label("ResultMoneyLabel").text);
        // Traced: a score of 1234 gives 1234 / 100 = 12 in integer division, so earnings of 42
        // pass because 42 - 12 = 30 is a multiple of 10.
        Assert.Equal(0, (earned - score / 100) % 10);
        // The highscore takes the round's score, so that score must beat the saved 20.
        Assert.Equal(score, ragdoll.Highscore);

        // Restart spends the one heart, refills strength to 100 and leaves no Decal(Clone)
        // renderer on the character.
        Launch.Run(game, "click RestartButton");
        Assert.Equal(0, Singleton<HeartButton>.Instance.HeartCount);
        Assert.Equal(100f, Launch.Character.currStrength);
        foreach (Renderer renderer in Launch.Character.GetComponentsInChildren<Renderer>()) Assert.NotEqual("Decal(Clone)", renderer.name);
        for (int i = 0; i < 60 && !Launch.Shows("ResultWindow"); i++) Launch.Run(game, "wait 1");
        // With no hearts left, restart asks for hearts. Buying the 3-pack from the hearts page
        // returns straight to the result window, and no store is shown.
        Launch.Run(game, "click RestartButton");
        Assert.True(Launch.Shows("NeedHeartsWindow"));
        Launch.Run(game, "click NeedHeartsOkButton");
        Assert.True(Launch.Shows("HeartsPage"));
        Launch.Run(game, "click Hearts3Button");
        Assert.False(Launch.Shows("Store"));
        Assert.True(Launch.Shows("ResultWindow"));

        // The touch begun by "touch 300 450" is still held, so it is released before the exit
        // click.
        Launch.Run(game, "release", "click ResultExitButton", "wait 1.5");
        Assert.Equal(GameController.GameType.GT_KICKING, Singleton<GameController>.Instance.Type);
        Assert.False(Launch.Shows("MiniGameHud"));
        Assert.Equal(new Vector3(0, -9.81f, 0), Physics.gravity);
        Assert.Equal("skin", Launch.Character.model.renderer.material.name);
        Assert.True(Game.Find("ShopButton").collider.enabled);
        Assert.True(Singleton<InputController>.Instance.isRagdollControlEnabled && Singleton<InputController>.Instance.enabled);
        Assert.Empty(Object.FindObjectsOfType(typeof(WeaponFall)));
        Launch.Run(game, "wait 12");
        Assert.True(Launch.Character.IsZeroStrength);
    }

    [Fact]
    public void APopupOrTheStorePausesARoundAndClosingThemResumesIt()
    {
        Game game = Launch.Played();
        StartRound(game);
        Launch.Run(game, "click MiniGameExitButton");
        Assert.True(Launch.Shows("ExitWindow"));
        Assert.Equal(GameController.GameState.GS_PAUSE, Singleton<GameController>.Instance.State);
        string score = Label("ScoreLabel").text;
        Launch.Run(game, "wait 2");
        Assert.Equal(score, Label("ScoreLabel").text);
        Launch.Run(game, "click ContinueButton", "wait 0.5");
        Assert.False(Launch.Shows("ExitWindow"));
        Assert.Equal(GameController.GameState.GS_PLAY, Singleton<GameController>.Instance.State);
        Assert.NotEqual(score, Label("ScoreLabel").text);
        Launch.Run(game, "click MiniGameExitButton", "key escape");
        Assert.False(Launch.Shows("ExitWindow"));
        Assert.Equal(GameController.GameState.GS_PLAY, Singleton<GameController>.Instance.State);
        // The store is called directly because the round turned off the shop button's collider.
        Singleton<StoreController>.Instance.ShowStore("HeartsButton", string.Empty);
        Assert.Equal(GameController.GameState.GS_PAUSE, Singleton<GameController>.Instance.State);
        Launch.Run(game, "click CloseStoreButton");
        Assert.Equal(GameController.GameState.GS_PLAY, Singleton<GameController>.Instance.State);
    }
}

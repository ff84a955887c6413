/*
 * Follows a new player with empty prefs from the loader through the tutorial steps Brief0 to
 * Brief6. Then it checks that a relaunch on the same prefs skips every step and turns on full
 * control and the SDKs.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void PreloadFillsTheBarLoadsThePrefabsInTurnAndStartsTheTutorial()
    {
        // The Game is built directly, because Launch.Start's 6-second wait would pass the loader.
        // Traced: CoreGui appears between 1.4 and 1.6 seconds, Character by 2.6, Location by 4.1,
        // the bar is full by 5.1 and the loader is gone by 5.7.
        Game game = new Game(Launch.Prefs(), 7);
        Launch.Run(game, "wait 1.4");
        Assert.False(Launch.Shows("CoreGui(Clone)"));
        Launch.Run(game, "wait 0.2");
        Assert.True(Launch.Shows("CoreGui(Clone)"));
        Assert.False(Launch.Shows("Character(Clone)"));
        Launch.Run(game, "wait 1");
        Assert.True(Launch.Shows("Character(Clone)"));
        Assert.False(Launch.Shows("Location(Clone)"));
        Launch.Run(game, "wait 1.5");
        Assert.True(Launch.Shows("Location(Clone)"));
        Assert.True(Launch.Shows("Loader"));
        Launch.Run(game, "wait 1");
        Assert.Equal(1f, Game.Find("LoaderBar").GetComponent<UISlider>().sliderValue);
        Launch.Run(game, "wait 0.6");
        Assert.False(Launch.Shows("Loader"));
        Assert.True(Launch.Shows("Brief0"));
        Assert.True(Singleton<InputController>.Instance.enabled);
    }

    [Fact]
    public void TheTutorialRunsItsSevenStepsAndARelaunchGoesStraightToPlay()
    {
        string prefs = Launch.Prefs();
        Game game = Launch.Start(prefs);
        Assert.False(Singleton<InputController>.Instance.isWeaponControlEnabled);
        Launch.Run(game, "tap 100 100", "wait 0.3");
        Assert.True(Launch.Shows("Brief1"));
        Launch.Run(game, "click ShopButton", "wait 0.2");
        Assert.True(Launch.Shows("Brief2"));
        Assert.True(Launch.Shows("StuckPage"));
        // On this step the pistol cannot be clicked, and only the knife moves the tutorial on.
        Assert.False(game.Click("PistolButton"));
        Launch.Run(game, "click KnifeButton");
        Assert.True(Launch.Shows("Brief3"));
        Assert.False(Launch.Shows("Store"));
        // The knife leaves 50 of a new player's 100.
        Assert.Equal(50, Singleton<MoneyBar>.Instance.money);
        // Each of the first two hits bumps the label's count. The third hit brings Brief4 with
        // strength at zero.
        for (int hit = 1; hit <= 2; hit++)
        {
            Launch.Run(game, "tap 150 300", "wait 1");
            Assert.Equal("ATTACK " + hit + " / 3", Game.Find("AttackCountLabel").GetComponent<UILabel>().text);
        }
        Launch.Run(game, "tap 150 300", "wait 1");
        Assert.True(Launch.Shows("Brief4"));
        Assert.True(Launch.Character.IsZeroStrength);
        Launch.Run(game, "click HeartButton");
        Assert.True(Launch.Shows("Brief5"));
        // The heart click on Brief4 restores full strength.
        Assert.Equal(Launch.Character.strength, Launch.Character.currStrength);
        Launch.Run(game, "wait 0.3", "tap 100 100");
        Assert.True(Launch.Shows("Brief6"));
        Launch.Run(game, "tap 100 100");
        Assert.True(Launch.Shows("RagdollMiniGameButton"));
        Launch.Run(game, "click RagdollMiniGameButton");
        Assert.False(Launch.Shows("Brief6"));
        Assert.True(Launch.Shows("StartWindow"));
        Assert.Equal(1, Launch.Count("Flurry.TutorialCompleted"));
        // The tutorial is already saved as finished before the quit, so the relaunch below starts
        // in play.
        Launch.Run(game, "quit");

        game = Launch.Start(prefs);
        for (int i = 0; i < 7; i++) Assert.False(Launch.Shows("Brief" + i));
        Assert.True(Singleton<InputController>.Instance.isWeaponControlEnabled);
        Assert.True(Singleton<InputController>.Instance.isRagdollControlEnabled);
        Assert.True(Launch.Character.isUpdatePicked);
        Assert.True(Singleton<ChartboostController>.Instance.enabled);
        // On the relaunch, the init line is written once.
        Assert.Equal(1, Launch.Count("Mocean.Init"));
    }
}

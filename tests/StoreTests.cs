/*
 * Checks the store and what surrounds it. This covers reviving with hearts, the shop's tabs and
 * the line its opening and closing write last to SdkLog, and buying heart packs with money. It
 * also covers prefs written on pause and read on the next launch, escape's order of layers,
 * interstitial timing and reported events. State is read from singletons and UI labels after
 * scripted input lines. SDK calls are read as SdkLog lines, counted by prefix through
 * Launch.Count.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StoreTests
{
    [Fact]
    public void AHeartRevivesTheCharacterAtOnceAndWithNoneTheStoreOpensOnHearts()
    {
        Game game = Launch.Played("Hearts\t1");
        // A click while the character still stands spends no heart.
        Launch.Run(game, "click HeartButton");
        Assert.Equal(1, Singleton<HeartButton>.Instance.HeartCount);
        // Damage of 100 leaves zero strength. A second later the heart click restores 100 and
        // brings both the count and its label to 0.
        Launch.Character.Damage(100f);
        Launch.Run(game, "wait 1", "click HeartButton");
        Assert.Equal(100f, Launch.Character.currStrength);
        Assert.Equal(0, Singleton<HeartButton>.Instance.HeartCount);
        Assert.Equal("0", Game.Find("HeartLabel").GetComponent<UILabel>().text);
        Launch.Run(game, "wait 3");
        Assert.Equal(Character.CharState.CS_STAND, Launch.Character.charState);
        // With no hearts, the same button opens the store on its hearts page rather than the
        // weapons page.
        Launch.Run(game, "click HeartButton");
        Assert.True(Launch.Shows("HeartsPage"));
        Assert.False(Launch.Shows("WeaponsPage"));
    }

    [Fact]
    public void TheShopButtonOpensTheStoreItsTabsSwitchAndTheBannerMovesWithIt()
    {
        Game game = Launch.Played();
        // The final SdkLog line ends in " 0 96" before the store opens, " 0 125" while it is open,
        // and " 0 96" again after it closes, so both the open and the close must write that line
        // last.
        Assert.EndsWith(" 0 96", SdkLog.Lines[SdkLog.Lines.Count - 1]);
        Launch.Run(game, "click ShopButton");
        Assert.True(Launch.Shows("Store"));
        // Of the six pages, only WeaponsPage and StuckPage show on opening. FindAll keeps the
        // order of the given array, so the expected array lists them in that order.
        Assert.Equal(new[] { "WeaponsPage", "StuckPage" }, System.Array.FindAll(new[] { "WeaponsPage", "MoneyPage", "HeartsPage", "StuckPage", "BouncePage", "ShootPage" }, Launch.Shows));
        Assert.False(Singleton<StoreController>.Instance.IsHideStore);
        Assert.EndsWith(" 0 125", SdkLog.Lines[SdkLog.Lines.Count - 1]);
        Launch.Run(game, "click HeartsButton");
        Assert.True(Launch.Shows("HeartsPage"));
        Assert.False(Launch.Shows("MoneyPage"));
        Launch.Run(game, "click WeaponsButton", "click ShootButton");
        Assert.True(Launch.Shows("ShootPage"));
        Assert.False(Launch.Shows("StuckPage"));
        Launch.Run(game, "click CloseStoreButton");
        Assert.False(Launch.Shows("Store"));
        Assert.EndsWith(" 0 96", SdkLog.Lines[SdkLog.Lines.Count - 1]);
        Launch.Run(game, "click MoneyBar");
        Assert.True(Launch.Shows("MoneyPage"));
    }

    [Fact]
    public void AHeartPackCostsMoneyAndWhenShortTheMoneyWindowOpens()
    {
        Game game = Launch.Played("Money\t100");
        // The 3-pack costs 30: money goes from 100 to 70 and hearts reach 6.
        Launch.Run(game, "click ShopButton", "click HeartsButton", "click Hearts3Button");
        Assert.Equal(70, Singleton<MoneyBar>.Instance.money);
        Assert.Equal(6, Singleton<HeartButton>.Instance.HeartCount);
        // Ten hearts cost more than the remaining 70, so money is unchanged and MoneyMessage
        // opens. While it is open, Click on Hearts3Button returns false.
        Launch.Run(game, "click Hearts10Button");
        Assert.Equal(70, Singleton<MoneyBar>.Instance.money);
        Assert.True(Launch.Shows("MoneyMessage"));
        Assert.False(game.Click("Hearts3Button"));
        // The right button closes the popup within 0.1 seconds, after which the 3-pack buys again:
        // 6 + 3 = 9.
        Launch.Run(game, "click MoneyRightButton", "wait 0.1");
        Assert.False(Launch.Shows("PopupWindow"));
        Assert.True(game.Click("Hearts3Button"));
        Assert.Equal(9, Singleton<HeartButton>.Instance.HeartCount);
    }

    [Fact]
    public void MoneyHeartsWeaponAndHighscoreAreWrittenOnPauseAndReadOnTheNextLaunch()
    {
        // Both launches use this prefs file, which carries the values between them.
        string prefs = Launch.Prefs("WasBriefing\t1", "WasBriefingMiniGame\t1", "MiniGameRagdollHighscore\t345");
        Game game = Launch.Start(prefs);
        // "pause" writes the prefs. The 3-pack leaves Money 70 and Hearts 6, the brick becomes
        // currWeapon, and the highscore of 345 is written back unchanged.
        Launch.Run(game, "click ShopButton", "click HeartsButton", "click Hearts3Button", "click WeaponsButton", "click BounceButton", "click BrickButton", "pause");
        string saved = File.ReadAllText(prefs);
        foreach (string value in new[] { "Money\t70", "Hearts\t6", "currWeapon\tbrick", "MiniGameRagdollHighscore\t345" }) Assert.Contains(value, saved);
        game = Launch.Start(prefs);
        Assert.Equal(70, Singleton<MoneyBar>.Instance.money);
        Assert.Equal("70", Game.Find("MoneyLabel").GetComponent<UILabel>().text);
        Assert.Equal(6, Singleton<HeartButton>.Instance.HeartCount);
        Assert.Equal("brick", Singleton<WeaponController>.Instance.GetCurrentWeaponName());
        Assert.Equal(345, Game.Find("RagdollMiniGame").GetComponent<RagdollMiniGameController>().Highscore);
        // The count is 2 because this is the second launch on this prefs file.
        Assert.Equal(2, Singleton<StoreController>.Instance.numSession);
    }

    [Fact]
    public void EscapeClosesTheTopLayerThenShowsMoreAppsThenTheQuitWindowWhoseRightButtonQuits()
    {
        // A player with empty prefs is still in the tutorial, and there escape shows no more-apps.
        Game game = Launch.Start(Launch.Prefs());
        Launch.Run(game, "key escape");
        Assert.Equal(0, Launch.Count("Chartboost.ShowMoreApps"));
        game = Launch.Played();
        // The pistol costs more than this player's money, so a popup opens. The first escape
        // closes only that popup and leaves the store.
        Launch.Run(game, "click ShopButton", "click ShootButton", "click PistolButton", "key escape", "wait 0.1");
        Assert.False(Launch.Shows("PopupWindow"));
        Assert.True(Launch.Shows("Store"));
        Launch.Run(game, "key escape");
        Assert.False(Launch.Shows("Store"));
        // With nothing open, escape shows more apps. The next escape brings the quit popup.
        Launch.Run(game, "key escape");
        Assert.Equal(1, Launch.Count("Chartboost.ShowMoreApps"));
        Assert.False(Launch.Shows("PopupWindow"));
        Launch.Run(game, "key escape");
        Assert.True(Launch.Shows("QuitMessage"));
        // The left button closes the quit popup, and the next escape starts over with more apps,
        // making the count 2.
        Launch.Run(game, "click QuitLeftButton", "wait 0.1", "key escape");
        Assert.Equal(2, Launch.Count("Chartboost.ShowMoreApps"));
        Launch.Run(game, "key escape", "click QuitRightButton", "wait 0.2");
        Assert.True(game.HasQuit);
        Assert.Equal(1, Launch.Count("Mocean.Kill"));
    }

    [Fact]
    public void AnInterstitialFollowsEvery45TapsOnceSixSecondsHavePassedAndTheSdksStopOnPause()
    {
        // 44 taps show no interstitial and the 45th shows one. The next 45 come too soon and show
        // none. After 6 seconds, another 45 bring the second.
        Game game = Launch.Played();
        Assert.Equal(0, Launch.Count("Chartboost.ShowInterstitial"));
        for (int i = 0; i < 44; i++) Launch.Run(game, "tap 100 600");
        Assert.Equal(0, Launch.Count("Chartboost.ShowInterstitial"));
        Launch.Run(game, "tap 100 600");
        Assert.Equal(1, Launch.Count("Chartboost.ShowInterstitial"));
        for (int i = 0; i < 45; i++) Launch.Run(game, "tap 100 600");
        Assert.Equal(1, Launch.Count("Chartboost.ShowInterstitial"));
        Launch.Run(game, "wait 6");
        for (int i = 0; i < 45; i++) Launch.Run(game, "tap 100 600");
        Assert.Equal(2, Launch.Count("Chartboost.ShowInterstitial"));
        Launch.Run(game, "pause");
        Assert.Equal(1, Launch.Count("Chartboost.StopCB"));
        Launch.Run(game, "resume");
        Assert.Equal(1, Launch.Count("Chartboost.StartCB"));
    }

    [Fact]
    public void TapsTheAppWallAndTheMoneyEarnedAreReported()
    {
        Game game = Launch.Played();
        Launch.Run(game, "tap 100 600", "tap 200 600");
        Assert.Equal(2, Launch.Count("Flurry.Tap"));
        Launch.Run(game, "click MoreAppsButton");
        Assert.Equal(1, Launch.Count("Flurry.OpenAppWall"));
        // After the character is knocked down and two escapes are pressed, SdkLog holds an
        // EarnedMoney line carrying moneyEarned, which must be above zero.
        Launch.Character.Damage(100f);
        Launch.Run(game, "wait 2", "key escape", "key escape");
        Assert.Contains("Flurry.EarnedMoney 1 " + Singleton<MoneyBar>.Instance.moneyEarned, SdkLog.Lines);
        Assert.True(Singleton<MoneyBar>.Instance.moneyEarned > 0);
    }
}

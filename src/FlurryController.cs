using UnityEngine;

/// <summary>
/// Reports the game's events to the analytics SDK.
/// </summary>
public class FlurryController : Singleton<FlurryController> {

    public void Tap() {
        Flurry.LogEvent("Tap");
    }

    public void EarnedMoney(int numSession, int moneyEarned) {
        Flurry.LogEvent("EarnedMoney", numSession, moneyEarned);
    }

    public void TutorialCompleted() {
        Flurry.LogEvent("TutorialCompleted");
    }

    public void OpenAppWall() {
        Flurry.LogEvent("OpenAppWall");
    }
}

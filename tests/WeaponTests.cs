/*
 * Checks weapons from input to effect. A flick throws a knife that sticks in a bone, while a slow
 * drag or a touch on the character throws nothing. A held pistol follows the finger and fires.
 * Weapon buttons buy, select and persist the current weapon. Weapons are counted by finding every
 * Weapon object in the scene, so counts include the weapon spawned for the current input.
 */
using UnityEngine;
using Xunit;

public class WeaponTests
{
    private static Weapon[] Weapons() { return (Weapon[])Object.FindObjectsOfType(typeof(Weapon)); }

    [Fact]
    public void AFlickThrowsTheWeaponAtTheCharacterWhereAStuckKnifeStays()
    {
        Game game = Launch.Played("WeaponBought_knife\t1", "currWeapon\tknife");
        Launch.Run(game, "swipe 100 300 180 300");
        // The flick's knife, and the one the swipe gave WeaponController.OnSlide through SliderController.
        Assert.Equal(2, Weapons().Length);
        Launch.Run(game, "wait 1");
        // One throw takes at least 10 strength.
        Assert.True(Launch.Character.currStrength <= 90f);
        // The stuck knife hangs under a CharacterBone with its collider off. Five seconds later it
        // is the same object and the only Weapon left.
        Weapon stuck = Launch.Character.GetComponentInChildren<Weapon>();
        Assert.NotNull(stuck.transform.parent.GetComponent<CharacterBone>());
        Assert.False(stuck.collider.enabled);
        Launch.Run(game, "wait 5");
        Assert.Equal(stuck, Launch.Character.GetComponentInChildren<Weapon>());
        Assert.Single(Weapons());
        Launch.Character.DestroyStuckWeapons();
        // Unity destroys objects only at the end of the frame, so the wait lets
        // DestroyStuckWeapons take effect before the count.
        Launch.Run(game, "wait 0.1");
        Assert.Empty(Weapons());
        // After clearing, a new flick throws again.
        Launch.Run(game, "swipe 100 300 180 300");
        Assert.Equal(2, Weapons().Length);
    }

    [Fact]
    public void ASlowDragOrATouchOnTheCharacterThrowsNothing()
    {
        Game game = Launch.Played("WeaponBought_knife\t1", "currWeapon\tknife");
        // Holding for a second before a 100-pixel move makes the drag too slow to count as a
        // flick.
        Launch.Run(game, "touch 100 300", "wait 1", "move 200 300", "release");
        Assert.Empty(Weapons());
        // A tap on the head's screen position also throws nothing.
        Launch.Run(game, "tap " + Launch.At(Launch.Character.bodyHead.position), "wait 1");
        Assert.Empty(Weapons());
    }

    [Fact]
    public void AHeldGunFollowsTheFingerFiresAtTheCharacterAndHidesOnRelease()
    {
        Game game = Launch.Played("WeaponBought_pistol\t1", "currWeapon\tpistol");
        Assert.Empty(Weapons());
        // The touch alone spawns the gun, which is the only Weapon in the scene.
        Launch.Run(game, "touch 150 300");
        Weapon gun = Weapons()[0];
        Vector3 first = gun.transform.position;
        Launch.Run(game, "wait 1");
        Assert.True(Launch.Character.currStrength < 100f);
        Launch.Run(game, "move 150 200", "wait 1");
        // Moving the finger down lowers the gun, and a positive dot product means it still faces
        // the character.
        Assert.True(gun.transform.position.y < first.y);
        Assert.True(Vector3.Dot(gun.transform.forward, Launch.Character.transform.position - gun.transform.position) > 0);
        // Release deactivates the gun, and strength then holds steady.
        Launch.Run(game, "release");
        Assert.False(gun.gameObject.activeSelf);
        float strength = Launch.Character.currStrength;
        Launch.Run(game, "wait 1");
        Assert.Equal(strength, Launch.Character.currStrength);
    }

    [Fact]
    public void AWeaponButtonBuysWithEnoughMoneyElseAsksForMoneyAndTheWeaponComesBack()
    {
        string prefs = Launch.Prefs("WasBriefing\t1", "WasBriefingMiniGame\t1");
        Game game = Launch.Start(prefs);
        Launch.Run(game, "click ShopButton", "click WeaponsButton", "click ShootButton", "click PistolButton");
        // The pistol costs more than the 100 a new player has, so no money is spent.
        Assert.True(Launch.Shows("NeedMoneyMessage"));
        Assert.Equal(100, Singleton<MoneyBar>.Instance.money);
        // The popup's right button closes it and switches the store to the money page.
        Launch.Run(game, "click NeedMoneyRightButton", "wait 0.1");
        Assert.False(Launch.Shows("PopupWindow"));
        Assert.True(Launch.Shows("MoneyPage"));
        Assert.False(Launch.Shows("WeaponsPage"));
        Launch.Run(game, "click WeaponsButton", "click StuckButton", "click KnifeButton");
        Assert.Equal(50, Singleton<MoneyBar>.Instance.money);
        Assert.Equal("knife", Singleton<WeaponController>.Instance.GetCurrentWeaponName());
        Launch.Run(game, "click BounceButton", "click BrickButton");
        Assert.Equal("brick", Singleton<WeaponController>.Instance.GetCurrentWeaponName());
        // Choosing the bought knife again costs nothing, so money stays 50.
        Launch.Run(game, "click StuckButton", "click KnifeButton");
        Assert.Equal(50, Singleton<MoneyBar>.Instance.money);
        Launch.Run(game, "click BounceButton", "click BrickButton", "quit");
        // The relaunch keeps the brick selected and the knife marked bought.
        game = Launch.Start(prefs);
        Assert.Equal("brick", Singleton<WeaponController>.Instance.GetCurrentWeaponName());
        Launch.Run(game, "click ShopButton", "click WeaponsButton", "click StuckButton");
        Assert.True(Game.Find("KnifeButton").GetComponent<GuiWeaponButton>().isBought);
        Assert.Equal(50, Singleton<MoneyBar>.Instance.money);
    }
}

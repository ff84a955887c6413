/*
 * Plays the game through text commands, as a host would send them, and checks how the character
 * reacts: dragging and dropping its ragdoll, a swipe slap, getting up, idle clips, death and
 * revival, wounds, its shadow and the sound button. Each test starts a game through Launch,
 * optionally with preference lines in the key, tab, value form that PlayerPrefs reads, then passes
 * commands such as touch, move, wait, release, tap and click to Launch.Run. Results are read back
 * from Launch.Character, from objects found by name with Game.Find, and from singletons. World
 * points become screen points through Launch.At or the main camera, so every expected position
 * depends on where that camera stands.
 */
using UnityEngine;
using Xunit;

public class CharacterTests
{
    private static Transform Bone(string name) { return Game.Find(name).transform; }

    private static void WaitUntilStanding(Game game)
    {
        // Polls in 0.1 second waits, at most 100 of them, so the character has 10 seconds of game
        // time to stand before the assert fails.
        for (int i = 0; i < 100 && Launch.Character.charState != Character.CharState.CS_STAND; i++) Launch.Run(game, "wait 0.1");
        Assert.Equal(Character.CharState.CS_STAND, Launch.Character.charState);
    }

    /// <summary>Picks the pelvis, drags it to the world point and lets it fall from there.</summary>
    private static void DropPelvisAt(Game game, Vector3 world)
    {
        // The touch lands on the pelvis's screen point, and the next assert requires that it
        // grabbed the ragdoll.
        Launch.Run(game, "touch " + Launch.At(Bone("Pelvis").position));
        Assert.Equal(Character.CharState.CS_RAGDOLL_DRAG, Launch.Character.charState);
        // The 0.3 second wait gives the pelvis time to reach the finger before the release lets it
        // fall.
        Launch.Run(game, "move " + Launch.At(world), "wait 0.3", "release");
    }

    [Fact]
    public void ADraggedBoneFollowsTheFingerAndAHardFallHurtsPaysAndSparks()
    {
        Game game = Launch.Played();
        // Drags the spine to world point (1, 3, 0); after 0.3 seconds it must be within 0.2 of
        // that point on both axes.
        Launch.Run(game, "touch " + Launch.At(Bone("Spine").position), "move " + Launch.At(new Vector3(1f, 3f, 0)), "wait 0.3");
        Assert.Equal(Character.CharState.CS_RAGDOLL_DRAG, Launch.Character.charState);
        Assert.InRange(Bone("Spine").position.y, 2.8f, 3.2f);
        Assert.InRange(Bone("Spine").position.x, 0.8f, 1.2f);
        Launch.Run(game, "release");
        Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Launch.Character.charState);
        Launch.Run(game, "wait 1");
        // After a second of falling, strength is hurt but not gone: it must lie between 1 and 99
        // of the full 100.
        Assert.InRange(Launch.Character.currStrength, 1f, 99f);
        // Money is measured against 100, and the fall must have paid a positive, even amount.
        int earned = Singleton<MoneyBar>.Instance.money - 100;
        Assert.True(earned > 0 && earned % 2 == 0);
        // At least one emitter left active stands for the sparks.
        Assert.Contains(Singleton<EmitterManager>.Instance.emitters, emitter => emitter.gameObject.activeSelf);
    }

    [Fact]
    public void AShortFastSwipeOverTheCharacterSlapsItTheWayTheFingerWent()
    {
        Game game = Launch.Played();
        // The swipe starts at the screen point of world (0.6, 1.5, 0) and runs 40 pixels to the
        // right along the same screen row.
        Vector3 start = Camera.main.WorldToScreenPoint(new Vector3(0.6f, 1.5f, 0));
        Launch.Run(game, "swipe " + (int)start.x + " " + (int)start.y + " " + (int)(start.x + 40) + " " + (int)start.y);
        Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Launch.Character.charState);
        // The slap costs exactly 5 of the full 100 strength.
        Assert.Equal(95f, Launch.Character.currStrength);
        Vector3 screenRight = Camera.main.transform.right;
        // Both checks ask for rightward motion: the head's velocity along the camera's right, and
        // the head's screen point to the right of where the swipe began.
        Assert.True(Vector3.Dot(Launch.Character.bodyHead.velocity, screenRight) > 0);
        Assert.True(Vector3.Dot(Camera.main.WorldToScreenPoint(Bone("Head").position) - start, Vector3.right) > 0);
    }

    [Fact]
    public void ARagdollAtRestGetsUpBoneByBoneWhereItLies()
    {
        Game game = Launch.Played();
        DropPelvisAt(game, new Vector3(-1.5f, 1.5f, 0));
        WaitUntilStanding(game);
        // The character stands up where it fell: the pelvis was dropped at x = -1.5, and the body
        // must be within 0.2 of that.
        Assert.InRange(Launch.Character.transform.position.x, -1.7f, -1.3f);
        // Standing again means the head is back at height 1.7, is a child of the character and is
        // kinematic, with the idle clip playing.
        Assert.Equal(1.7f, Bone("Head").position.y, 2);
        Assert.Equal(Launch.Character.transform, Bone("Head").parent);
        Assert.True(Launch.Character.bodyHead.isKinematic);
        Assert.True(Launch.Character.animation.IsPlaying("idle"));
    }

    [Fact]
    public void GettingUpIsClampedBetweenTheBodyColliders()
    {
        Game game = Launch.Played();
        // Dropped at x = 4.7 and then at x = -4.7, the character stands at 1.9 and -1.9, so the
        // get-up spot is held within that range.
        DropPelvisAt(game, new Vector3(4.7f, 1.5f, 0));
        WaitUntilStanding(game);
        Assert.Equal(1.9f, Launch.Character.transform.position.x, 2);
        DropPelvisAt(game, new Vector3(-4.7f, 1.5f, 0));
        WaitUntilStanding(game);
        Assert.Equal(-1.9f, Launch.Character.transform.position.x, 2);
    }

    [Fact]
    public void WhileStandingItPlaysRandomClipsWithTheirSoundsAndPhrases()
    {
        Game game = Launch.Played();
        CharacterAnimation animation = Singleton<CharacterAnimation>.Instance;
        AudioSource voice = Launch.Character.GetComponent<AudioSource>();
        Assert.False(animation.IsPlayAnim());
        System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
        // Runs 6000 single frames and records each listed clip it sees playing and each clip name
        // the voice plays.
        for (int frame = 0; frame < 6000; frame++)
        {
            game.Frames(1);
            foreach (string clip in new[] { "wave", "stretch_start", "stretch_loop", "stretch_end", "talk" })
                if (Launch.Character.animation.IsPlaying(clip)) seen.Add(clip);
            if (voice.isPlaying) seen.Add(voice.clip.name);
        }
        // No engine error may occur, all eight names must have been seen, and the character must
        // end up standing.
        Assert.Empty(Engine.Errors);
        Assert.Superset(new System.Collections.Generic.HashSet<string> { "wave", "wave_sound", "stretch_start", "stretch_loop", "stretch_sound", "stretch_end", "talk", "phrase" }, seen);
        Assert.Equal(Character.CharState.CS_STAND, Launch.Character.charState);
    }

    [Fact]
    public void AtZeroStrengthItDiesAndTheRestoreTimerRevivesIt()
    {
        // The brick is chosen through the preferences. Each tap at screen point (150, 300) lands a
        // hit; the first takes 15 of the 100 strength, and the character stays standing.
        Game game = Launch.Played("currWeapon\tbrick");
        Launch.Run(game, "tap 150 300", "wait 0.8");
        Assert.Equal(85f, Launch.Character.currStrength);
        Assert.Equal(Character.CharState.CS_STAND, Launch.Character.charState);
        // Taps at most 20 more times and stops once strength is zero; that must kill the character
        // with scream_die and leave it as a free ragdoll.
        for (int i = 0; i < 20 && !Launch.Character.IsZeroStrength; i++) Launch.Run(game, "tap 150 300", "wait 0.3");
        Assert.Equal(0f, Launch.Character.currStrength);
        Assert.Equal("scream_die", Launch.Character.GetComponent<AudioSource>().clip.name);
        Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Launch.Character.charState);
        UILabel timer = Game.Find("TimerLabel").GetComponent<UILabel>();
        Launch.Run(game, "wait 3");
        // Three seconds in, the timer shows 0:07, so the restore takes 10 seconds. The 7.1 further
        // seconds pass that mark, refill strength to 100, empty the label and play wake_up.
        Assert.Equal("0:07", timer.text);
        Assert.Equal(0f, Launch.Character.currStrength);
        Launch.Run(game, "wait 7.1");
        Assert.Equal(100f, Launch.Character.currStrength);
        Assert.Equal(string.Empty, timer.text);
        Assert.Equal("wake_up", Launch.Character.GetComponent<AudioSource>().clip.name);
        WaitUntilStanding(game);
    }

    [Fact]
    public void HitsAtZeroStrengthStayAtZeroAndACancelledRestoreNeverRevives()
    {
        Game game = Launch.Played();
        // Damage of 100 and then 10 must leave strength at 0, not at -10.
        Launch.Character.Damage(100f);
        Launch.Character.Damage(10f);
        Assert.Equal(0f, Launch.Character.currStrength);
        // After ResetEvents, 12 seconds pass, longer than the 10 second restore, and the character
        // must still be at zero and lying free.
        Launch.Character.ResetEvents();
        Launch.Run(game, "wait 12");
        Assert.True(Launch.Character.IsZeroStrength);
        Assert.Equal(Character.CharState.CS_RAGDOLL_FREE, Launch.Character.charState);
    }

    [Fact]
    public void PlacedDecalsAreBakedAtStartAndHitsLeaveWoundsOnTheHitBone()
    {
        // Buys and equips the knife through the preferences.
        Game game = Launch.Played("WeaponBought_knife\t1", "currWeapon\tknife");
        // At start the decal and camera target markers are hidden, the spine and head each carry a
        // single renderer, and the camera sits at (0, 1.2, 6) with perspective.
        Assert.False(Launch.Shows("DecalTargets"));
        Assert.False(Launch.Shows("CameraTarget"));
        Assert.Single(Bone("Spine").GetComponentsInChildren<Renderer>());
        Assert.Single(Bone("Head").GetComponentsInChildren<Renderer>());
        Assert.Equal(new Vector3(0, 1.2f, 6f), Camera.main.transform.position);
        Assert.False(Camera.main.orthographic);
        // One knife hit takes 10 strength.
        Launch.Run(game, "tap 150 300", "wait 1");
        Assert.Equal(90f, Launch.Character.currStrength);
        Transform knife = Launch.Character.GetComponentInChildren<Weapon>().transform;
        // The wound is looked for under the knife's parent, which the test takes to be the bone it
        // hit, as a renderer named Decal(Clone).
        Renderer[] wounds = knife.parent.GetComponentsInChildren<Renderer>();
        Assert.Contains(wounds, wound => wound.name == "Decal(Clone)");
    }

    [Fact]
    public void TheShadowFollowsTheCharacterWidensWithItsLegsAndFadesWithHeight()
    {
        Game game = Launch.Played();
        Transform shadow = Game.Find("Shadow").transform;
        Material material = shadow.GetComponent<Renderer>().material;
        // The shadow is not a child of the character; at rest it is 4.8 wide with alpha 0.76.
        Assert.Null(shadow.parent);
        Assert.Equal(4.8f, shadow.localScale.x, 2);
        Assert.Equal(0.76f, material.color.a, 2);
        // Lifting the pelvis to height 1.6 must move the shadow under it on x and fade it below
        // alpha 0.5.
        Launch.Run(game, "touch " + Launch.At(Bone("Pelvis").position), "move " + Launch.At(new Vector3(1f, 1.6f, 0)), "wait 0.1");
        Assert.Equal(Bone("Pelvis").position.x, shadow.position.x, 2);
        Assert.True(material.color.a < 0.5f);
        // The width is the leg gap times 4, clamped between 0.3 and 1, times 5; for example, a gap
        // of 0.1 gives 0.4 × 5 = 2.
        Assert.Equal(Mathf.Clamp(Mathf.Abs(Bone("LeftLeg").position.x - Bone("RightLeg").position.x) * 4, 0.3f, 1f) * 5f, shadow.localScale.x, 2);
    }

    [Fact]
    public void TheSoundButtonMutesTheVoiceAndEverySoundAndIsRemembered()
    {
        // The same preference file serves both launches, so what quit writes in the first launch
        // is read by the second.
        string prefs = Launch.Prefs("WasBriefing\t1", "WasBriefingMiniGame\t1");
        Game game = Launch.Start(prefs);
        AudioSource voice = Launch.Character.GetComponent<AudioSource>();
        Launch.Character.Damage(1f);
        Assert.True(voice.isPlaying);
        // Muting sets the voice's volume to 0 but leaves it playing, both for the sound already
        // going and for new hits.
        Launch.Run(game, "click SoundButton", "wait 1");
        Assert.Equal(0f, voice.volume);
        Launch.Character.Damage(1f);
        Assert.True(voice.isPlaying);
        Assert.Equal(0f, voice.volume);
        // Waits at most 6000 frames for the talk clip, then times it: it must last 2 seconds to
        // one decimal place.
        for (int frame = 0; frame < 6000 && !Launch.Character.animation.IsPlaying("talk"); frame++) game.Frames(1);
        float talkStart = Time.time;
        while (Launch.Character.animation.IsPlaying("talk")) game.Frames(1);
        Assert.Equal(2f, Time.time - talkStart, 1);
        // Quitting writes the preferences, so the new game must start with sound off.
        Launch.Run(game, "quit");
        game = Launch.Start(prefs);
        Assert.False(Singleton<GuiSoundButton>.Instance.isSoundOn);
        Launch.Run(game, "click SoundButton");
        Launch.Character.Damage(1f);
        // A second click turns sound back on, so the next hit plays at a volume above 0.
        Assert.True(Launch.Character.GetComponent<AudioSource>().isPlaying);
        Assert.True(Launch.Character.GetComponent<AudioSource>().volume > 0f);
    }
}

/*
 * Checks the conditions the jobs depend on: the fade lock, lives and their refill, unlocks from
 * purchases and from stars, the rate countdown, and the physics rules that decide landing,
 * carrying, throwing and death. Several tests run the same action twice with one difference
 * between the runs, such as a restart, a purchase or the time elapsed, to show which branch each
 * side takes.
 */
using UnityEngine;
using MadLevelManager;
using Xunit;
using State = MGWaterPlayer.PlayerState;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void OnlyTheFirstSceneChangeOfAFadeIsKept()
    {
        // GotoMainMenu and LoadLevel Slide 3 are tapped during the fade that LoadLevel Slide 2
        // began, so they are dropped and Slide 2 still loads.
        Do("wait 1.1", "tap OnLevelButton Slide", "tap LoadLevel Slide 2", "tap GotoMainMenu", "tap LoadLevel Slide 3", "wait 1.1");
        Assert.Equal("Slide 2", MadLevel.currentLevelName);
    }

    [Fact]
    public void WithoutLivesRestartNextAndLevelSelectOpenTheLifeDialog()
    {
        Play("Slide", 1);
        MGWaterPlayer player = Player;
        // Five ConsumeLife calls take a fresh profile from five lives to none.
        for(int i = 0; i < 5; i++) Game.livesManager.ConsumeLife();
        foreach(string button in new[] { "RestartLevel", "NextLevel" }) {
            Do("tap " + button, "wait 1.2");
            Assert.True(Shown("UnlockLifeDialog"));
            // Unity's bool conversion of the player is false once the object is destroyed, so a
            // true value shows the level was not reloaded.
            Assert.True(player);
            Do("tap ClosePopup");
        }
        // Picking a level from the menu without lives also opens the dialog and stays in the menu
        // scene.
        Do("tap GotoMainMenu", "wait 1.2", "tap LoadLevel Slide 1", "wait 1.2");
        Assert.Equal("MainMenu", Engine.sceneName);
        Assert.True(Shown("UnlockLifeDialog"));
    }

    [Fact]
    public void AFullVersionPlayerLosesNoLife()
    {
        Buy(MGWaterGlobal.FULL_VERSION);
        Play("Slide", 1);
        Do("enter Player Rock", "wait 0.1");
        Assert.Equal(State.Dead, State);
        // With the full version the player dies but keeps all five lives.
        Assert.Equal(5, Lives);
    }

    [Fact]
    public void ARestoredNoAdProductUnlocksLikeTheFullVersion()
    {
        Do("wait 0.1");
        Find("UnlockFullDialog").SetActive(true);
        // Buy taps OnRestoreItems for NO_AD. The restore hands the product to ProcessPurchase
        // within that tap, so the unlock is checked with no wait.
        Buy(MGWaterGlobal.NO_AD);
        Assert.True(Global.isFullVersion);
        Assert.False(Shown("UnlockFullDialog"));
    }

    [Fact]
    public void BestStarsAreKeptAndUnlockTheNextLevel()
    {
        Play("Slide", 1);
        // The second clear, taken without Star1, would earn one star, yet the kept count stays at
        // 2 because only the better result is stored.
        Do("enter Player Star1", "enter Player ClearStar", "wait 3.2", "tap RestartLevel", "wait 2.2", "enter Player ClearStar", "wait 0.1");
        Assert.Equal(2, Game.levelManager.ReloadStarCount());
        Do("tap GotoMainMenu", "wait 1.2", "tap OnLevelButton Slide");
        Assert.Equal("2/219", Game.starTextMain.text);
        // Stars on Slide 1 open Slide 2 but not Slide 3. Buying the full version opens Slide 3
        // too, which shows once the level window is reopened.
        Assert.Equal(new[] { "Slide 1: 2 stars", "Slide 2: 0 stars", "Slide 3: locked" }, Levels("Slide"));
        Buy(MGWaterGlobal.FULL_VERSION);
        Do("tap OnLevelButton Slide");
        Assert.Equal("Slide 3: 0 stars", Levels("Slide")[2]);
    }

    [Fact]
    public void FailingAGroupsLastLevelOffersNoUnlock()
    {
        Play("Slide", 3);
        Do("enter Player Rock", "wait 3.2");
        Assert.Equal("WindowCompleted", Window);
        // A failure on Slide 1 shows the unlock button, but failing Slide 3 shows neither that
        // button nor Next.
        Assert.False(Shown("UnlockFullButton"));
        Assert.False(Shown("NextButton"));
    }

    [Fact]
    public void ARewardedLifeIsGivenOncePer600Seconds()
    {
        Do("wait 0.1");
        Game.livesManager.ConsumeLife();
        // The second request comes right after the first reward and gives nothing, leaving 4
        // lives. After Frame(599) a request is still refused; two more take the time past 600, and
        // the fifth life is given.
        Do("tap RequestLifeAd");
        Game.livesManager.ConsumeLife();
        Do("tap RequestLifeAd");
        Assert.Equal(4, Lives);
        Engine.Frame(599);
        Do("tap RequestLifeAd");
        Assert.Equal(4, Lives);
        Engine.Frame(2);
        Do("tap RequestLifeAd");
        Assert.Equal(5, Lives);
    }

    [Fact]
    public void TheRateCountdownRunsUntilRated()
    {
        Play("Slide", 1);
        Do("enter Player Rock", "wait 3.2");
        // One failure leaves the counter at 9. After the rate button is tapped, a second failure
        // keeps it at 9 while the results still open.
        Assert.Equal(9, PlayerPrefs.GetInt("RateShowCount"));
        Do("tap RateButton", "tap RestartLevel", "wait 2.2", "enter Player Rock", "wait 3.2");
        Assert.Equal("WindowCompleted", Window);
        Assert.Equal(9, PlayerPrefs.GetInt("RateShowCount"));
    }

    [Fact]
    public void AJumpLandsOnlyOnceFalling()
    {
        Play("Slide", 1);
        // A float hit 0.2 seconds into a jump, while still rising, is ignored. A hit at 0.8
        // seconds, while falling, lands the player and plays the landing sound.
        Do("key Jump", "wait 0.2", "hit Player Float", "wait 0.1");
        Assert.Equal(State.Jump, State);
        Do("wait 0.5", "hit Player Float", "wait 0.1");
        Assert.Equal(State.Run, State);
        Assert.Contains("Sound Landing plays", log.ToString());
    }

    [Fact]
    public void AMovingFloatCarriesThePlayerWhoLandsOnIt()
    {
        Play("Slide", 1);
        Do("key Jump", "wait 0.6", "hit Player MovingFloat", "wait 0.1");
        float landed = Position("Player").x;
        Do("wait 1");
        // The float carries the player about one unit along x in the second after landing, checked
        // to one decimal place.
        Assert.Equal(landed + 1, Position("Player").x, 1);
    }

    [Fact]
    public void AJumpPadStartsAJumpAndThrowsAFallingPlayer()
    {
        Play("Slide", 1);
        Do("hit Player JumpPad", "wait 0.1");
        Assert.Equal(State.Jump, State);
        Do("wait 0.6", "hit Player JumpPad");
        // A pad hit while falling sets the upward velocity to exactly the pad's jumpForce, with no
        // wait needed.
        Assert.Equal(Find("JumpPad").GetComponent<MGWaterObject>().jumpForce, Body("Player").velocity.y);
    }

    [Fact]
    public void TouchingAnObstacleOrSinkingInWaterKills()
    {
        Play("Slide", 1);
        // A collision hit with a rock kills just as a trigger enter does.
        Do("hit Player Rock", "wait 0.1");
        Assert.Equal(State.Dead, State);
        Do("tap RestartLevel", "wait 2.2", "key Jump", "wait 1");
        // A jump with nothing under it is still a jump at one second and ends dead by 1.5 seconds,
        // with the water-death sound.
        Assert.Equal(State.Jump, State);
        Do("wait 0.5");
        Assert.Equal(State.Dead, State);
        Assert.Contains("Sound WaterDie plays", log.ToString());
    }

    [Fact]
    public void TheSlideTubeKillsOffItsPathOrTurnedOver()
    {
        Play("Slide", 1);
        // When the tube leaves the slide it still slides one second later and is dead 2.5 seconds
        // later, so the kill comes after a delay.
        Do("hit Player SlideTube", "wait 0.5", "leave SlideTube Slide", "wait 1");
        Assert.Equal(State.Slide, State);
        Do("wait 1.5");
        Assert.Equal(State.Dead, State);
        // The seat touching the slide kills at once and turns off the seat's collider.
        Do("tap RestartLevel", "wait 2.2", "hit Player SlideTube", "enter SlideTubeSeat Slide", "wait 0.1");
        Assert.Equal(State.Dead, State);
        Assert.False(Find("SlideTubeSeat").GetComponent<SphereCollider>().enabled);
    }

    [Fact]
    public void AVehicleJumpsOnceEachTimeItComesDownInWater()
    {
        Play("River", 1);
        // A press 0.1 seconds after boarding lifts the tube. A second press while airborne adds no
        // speed; the tube falls a second later and is rising again 0.4 seconds after that.
        Do("hit Player RiverTube", "wait 0.1", "press", "wait 0.3");
        float rising = Body("RiverTube").velocity.y;
        Assert.True(rising > 0);
        Do("press", "wait 0.1");
        Assert.True(Body("RiverTube").velocity.y < rising);
        Do("wait 0.6");
        Assert.True(Body("RiverTube").velocity.y < 0);
        Do("wait 0.4");
        Assert.True(Body("RiverTube").velocity.y > 0);
    }

    [Fact]
    public void AVehicleCrashKillsAndTheClearZoneClears()
    {
        Play("River", 1);
        // A vehicle dies on a rock just as the player does, and bringing the tube to the clear
        // zone clears the level.
        Do("hit Player Boat", "wait 0.1", "hit Boat Rock", "wait 0.1");
        Assert.Equal(State.Dead, State);
        Do("tap RestartLevel", "wait 2.2", "hit Player RiverTube", "wait 0.1", "hit RiverTube ClearZone", "wait 0.1");
        Assert.Equal(State.GameClear, State);
    }
}

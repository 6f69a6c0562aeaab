/*
 * Runs each of the game's jobs from the main menu through the start's text commands, then checks
 * the scene, the window, the player's state, the physics and what the log holds. The waits are
 * timed against the game's fades and delays. Play ends 2.2 seconds after a level is picked. The
 * results window opens about three seconds after a clear or a death. Several tests look at the log
 * text, so they depend on the messages printed by the billing, window and sound classes.
 */
using UnityEngine;
using MadLevelManager;
using Xunit;
using State = MGWaterPlayer.PlayerState;

/// <summary>One test for each job of the game, run as a player would.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartShowsTheMainMenuWithBannerStarsLivesAndMusic()
    {
        // Show must not log a failure to show. The menu's star text starts with no stars earned,
        // and the music volume of 0.5 is read from the sound object's AudioSource.
        Do("show", "wait 0.1");
        Assert.DoesNotContain("Cannot show", log.ToString());
        Assert.Equal("WindowMain", Window);
        Assert.True(BannerShown);
        Assert.Equal("0/219", Game.starTextMain.text);
        Assert.Equal(5, Lives);
        Assert.Equal(0.5f, MGSoundGlobal.Instance.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void MenuShowsTheChosenLevelWindowWithItsLevels()
    {
        Do("wait 0.1", "tap OnPlayButton", "tap OnLevelButton Slide");
        Assert.Equal("WindowMenu", Window);
        // On a fresh profile only the first Slide level is open; the other two read as locked.
        Assert.Equal(new[] { "Slide 1: 0 stars", "Slide 2: locked", "Slide 3: locked" }, Levels("Slide"));
        Assert.False(Shown("StageLock1"));
        // Choosing chapter 2 swaps the shown level window for its own instead of adding a second
        // one.
        Do("tap OnNewLevelChapter 2");
        Assert.True(Shown("LevelsChapter2"));
        Assert.False(Shown("LevelsSlide"));
        Assert.Equal(3, Levels("Chapter2").Length);
    }

    [Fact]
    public void ChosenLevelLoadsAfterTheFadeOut()
    {
        Do("wait 1.1", "tap OnLevelButton River", "tap LoadLevel River 2", "wait 0.5");
        // Half a second into the fade-out the menu scene is still loaded. By 1.1 seconds the
        // course scene holds the chosen level, so the fade ends between the two.
        Assert.Equal("MainMenu", Engine.sceneName);
        Do("wait 0.6");
        Assert.Equal("Course", Engine.sceneName);
        Assert.Equal("River 2", MadLevel.currentLevelName);
    }

    [Fact]
    public void JoystickRunsThePlayerAndHoldingJumpJumpsHigher()
    {
        Play("Slide", 1);
        Do("stick 0 1", "wait 1");
        // After one second of full forward stick the speed is ten, to two decimal places.
        Assert.Equal(10, Body("Player").velocity.magnitude, 2);
        Assert.Equal("Run", Find("Character").GetComponent<Animator>().currentState);
        Do("lift", "key Jump", "wait 0.6");
        // This is the height 0.6 seconds into a tapped jump. After a restart it is compared with a
        // jump whose button stays pressed for the same time, which must reach at least half a unit
        // higher.
        float tapped = Position("Player").y;
        Do("tap RestartLevel", "wait 2.2", "press", "wait 0.6");
        Assert.Equal(State.Jump, State);
        Assert.True(Position("Player").y > tapped + 0.5f);
        // Landing on a float brings the player back to running, and a new press jumps again.
        Do("release", "wait 0.5", "hit Player Float", "wait 0.1");
        Assert.Equal(State.Run, State);
        Do("press", "wait 0.2");
        Assert.Equal(State.Jump, State);
    }

    [Fact]
    public void RiverTubeIsPushedAlongTheWaterWithThePlayerInIt()
    {
        Play("River", 1);
        Do("hit Player RiverTube", "wait 1");
        Assert.Equal(State.RiverTube, State);
        // The tube moves forward on z by itself and holds the player at its seat.
        Assert.True(Position("RiverTube").z > 1);
        Assert.Equal(Position("RiverTubeSeat"), Position("Player"));
    }

    [Fact]
    public void SlideTubeSteersAndScaresThePlayerAtSpeed()
    {
        Play("Slide", 1);
        Do("hit Player SlideTube", "stick -1 0", "wait 0.5");
        Assert.Equal(State.Slide, State);
        // A left stick pushes the tube towards negative x.
        Assert.True(Body("SlideTube").velocity.x < 0);
        Do("lift", "wait 5.5");
        // After six seconds on the tube, the character switches to its scared animation and the
        // scream is logged.
        Assert.Equal("TubeScary", Find("Character").GetComponent<Animator>().currentState);
        Assert.Contains("Sound Scream plays", log.ToString());
    }

    [Fact]
    public void BoatIsPushedAlongItsFacingAndTurnedByTheStick()
    {
        Play("River", 1);
        Do("hit Player Boat", "stick 1 0", "wait 1");
        Vector3 facing = Find("Boat").transform.forward;
        Assert.True(facing.x > 0.1f);
        Do("lift", "wait 1");
        // A second of right stick turns the boat's forward towards positive x. Once the stick is
        // released, the boat's velocity stays within about 26 degrees of that facing, because a
        // dot product of 0.9 between unit vectors is an angle of about 25.8 degrees.
        Assert.True(Vector3.Dot(Body("Boat").velocity.normalized, facing) > 0.9f);
    }

    [Fact]
    public void StarsCountAndTheClearStarClearsTheLevel()
    {
        Play("Slide", 1);
        Do("enter Player Star1");
        Assert.Equal("1 / 3", Game.starTextGame.text);
        // The game window stays for 2.9 seconds after the clear star, and the results replace it
        // by 3.1 seconds.
        Do("enter Player ClearStar", "wait 2.9");
        Assert.Equal("WindowGame", Window);
        Do("wait 0.2");
        Assert.Equal(State.GameClear, State);
        Assert.Equal("WindowCompleted", Window);
        Assert.True(Shown("StarUI") && Shown("NextButton") && !Shown("FailedUI"));
        // Star1 and the clear star together leave a kept count of 2.
        Assert.Equal(2, Game.levelManager.ReloadStarCount());
    }

    [Fact]
    public void ObstacleKillsCostsALifeAndEndsInGameOver()
    {
        Play("Slide", 1);
        Do("enter Player Rock", "wait 0.1");
        Assert.Equal(State.Dead, State);
        // A death costs one of the five lives at once. After 3.1 seconds the failed results
        // follow, and they offer the full-version unlock.
        Assert.Equal(4, Lives);
        Do("wait 3.1");
        Assert.Equal("WindowCompleted", Window);
        Assert.True(Shown("FailedUI") && !Shown("StarUI") && !Shown("NextButton"));
        Assert.True(Shown("UnlockFullButton"));
    }

    [Fact]
    public void ResultsLeadToTheNextLevelARestartOrTheMainMenu()
    {
        Play("Slide", 2);
        Do("enter Player ClearStar", "wait 3.2", "tap NextLevel", "wait 1.2");
        Assert.Equal("Slide 3", MadLevel.currentLevelName);
        Do("wait 1", "enter Player Star1", "tap RestartLevel", "wait 2.2");
        Assert.Equal("Slide 3", MadLevel.currentLevelName);
        // A restart resets the level's star counter even though Star1 was taken before it.
        Assert.Equal("0 / 3", Game.starTextGame.text);
        // Slide 3 is the last level of the Slide group, so Next after clearing it returns to the
        // main menu.
        Do("enter Player ClearStar", "wait 3.2", "tap NextLevel", "wait 1.2");
        Assert.Equal("MainMenu", Engine.sceneName);
        Do("wait 0.1", "tap OnLevelButton Slide", "tap LoadLevel Slide 1", "wait 2.2", "tap GotoMainMenu", "wait 1.2");
        Assert.Equal("MainMenu", Engine.sceneName);
    }

    [Fact]
    public void PauseFreezesTheGameUntilResume()
    {
        Play("Slide", 1);
        Do("stick 0 1", "tap StopGame");
        Vector3 paused = Position("Player");
        Do("wait 1");
        // While the time scale is zero the player stays where the pause left it, even with the
        // stick still held. After Resume, that held stick carries it on along z.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("WindowPaused", Window);
        Assert.False(Shown("JoystickObject"));
        Assert.True(BannerShown);
        Assert.Equal(paused, Position("Player"));
        Do("tap ResumeGame", "wait 0.5");
        Assert.True(Shown("JoystickObject") && !BannerShown);
        Assert.True(Position("Player").z > paused.z);
    }

    [Fact]
    public void SoundTogglesSetVolumesAndAreKeptInTheProfile()
    {
        // BGM mutes the music source and SE mutes the AudioListener. Reloading the menu reads both
        // toggles back as off, so the choice outlives the scene.
        Do("wait 0.1", "toggle BGM", "toggle SE");
        Assert.Equal(0, MGSoundGlobal.Instance.GetComponent<AudioSource>().volume);
        Assert.Equal(0, AudioListener.volume);
        Do("tap GotoMainMenu", "wait 1.2");
        Assert.False(Game.toggleBGMButton.IsOn);
        Assert.False(Game.toggleSEButton.IsOn);
    }

    [Fact]
    public void WatchedVideoInTheLifeDialogGivesALife()
    {
        Play("Slide", 1);
        Do("enter Player Rock", "wait 0.1", "tap ShowLifeDialog");
        Assert.True(Shown("UnlockLifeDialog"));
        // The open life dialog turns tk2d UI input off. The watched video takes lives from 4 back
        // to 5, closes the dialog and turns input back on.
        Assert.False(tk2dUIManager.Instance.InputEnabled);
        Do("tap RequestLifeAd");
        Assert.Equal(5, Lives);
        Assert.False(Shown("UnlockLifeDialog"));
        Assert.True(tk2dUIManager.Instance.InputEnabled);
    }

    [Fact]
    public void AdsFollowSceneAndStateAndVideoUnlocks()
    {
        Do("wait 0.1");
        Assert.True(BannerShown);
        Find("UnlockFullDialog").SetActive(true);
        // The unlock dialog is forced open so its video button can be tapped; the dialog closes
        // after the Unity ad video.
        Do("tap RequestUnlockAd");
        Assert.Contains("Unity ad video shown", log.ToString());
        Assert.False(Shown("UnlockFullDialog"));
        Do("tap OnLevelButton Slide", "tap LoadLevel Slide 1", "wait 2.2");
        // The banner hides during play and shows again on death, and the interstitial is logged
        // once the results open.
        Assert.False(BannerShown);
        Do("enter Player Rock", "wait 0.1");
        Assert.True(BannerShown);
        Do("wait 3.1");
        Assert.Contains("Interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown", log.ToString());
    }

    [Fact]
    public void StoreOpensOnItsTabAndSellsTheFullVersion()
    {
        Do("wait 0.1", "tap StoreOpen");
        Assert.Equal("WindowStore", Window);
        // Navigate logs its arguments, so the tab key with value 1 shows which tab was opened.
        Assert.Contains("Window WindowStore [tab, 1]", log.ToString());
        // With nothing paid, both the purchase and the restore leave the full version locked.
        Do("tap OnFullVersion", "tap OnRestoreItems", "wait 1");
        Assert.False(Global.isFullVersion);
        Assert.True(Find("FullVersionButton").activeSelf);
        // Once the purchase is paid, the full-version button and the banner are hidden.
        Buy(MGWaterGlobal.FULL_VERSION);
        Do("wait 1");
        Assert.True(Global.isFullVersion);
        Assert.False(Find("FullVersionButton").activeSelf);
        Assert.False(BannerShown);
    }

    [Fact]
    public void LinksOpenTheirAddresses()
    {
        // Each button opens its own address, and the log records each one after Opened.
        Do("tap OnMoreGames", "tap RateButton");
        Assert.Contains("Opened http://links.example/more-games", log.ToString());
        Assert.Contains("Opened http://links.example/rate", log.ToString());
    }

    [Fact]
    public void MainMenuPlaysWavesAndBirds()
    {
        // No bird sound is logged 3.9 seconds after start, but one is by 6.9 seconds, along with
        // the waves.
        Do("wait 3.9");
        Assert.DoesNotContain("Sound Bird", log.ToString());
        Do("wait 3");
        Assert.Contains("Sound Bird plays", log.ToString());
        Assert.Contains("Sound Wave plays", log.ToString());
    }
}

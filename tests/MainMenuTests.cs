/*
 * Drives the main menu through the shared test harness. Each test seeds saved progress with Saved,
 * then calls Start, which builds the menu from that data. It then acts through Do commands such as
 * "click Object#n Method", "wait seconds" or "escape", and checks visible text, shown children,
 * GameManager state and PlayerPrefs. Calling Start again later in a test reloads the menu from
 * whatever has been saved so far, which is how persistence is checked.
 */
using System.Linq;
using DoozyUI;
using Evsanor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void StartLoadsSavedProgressIntoTheMenuAndPlaysTheSelectedSong()
    {
        Saved("DIAMOND", 25);
        Saved("UNLOCK_Midnight", 1);
        Saved("Balls_1", 1);
        Saved("Ball", 1);
        Saved("Selected_Music", 1);
        Saved("STAR_Sunrise", 2);
        Saved("HIGHSCORE_Sunrise", 17);
        Saved("Ready_Score 30", 1);
        Saved("Achievement_First Game", 1);
        Start();

        Assert.Equal("Midnight", Text("Title"));
        Assert.Equal("25", Text("Diamonds"));
        Assert.Equal("17", Text("HighScore", 1));
        // The two stars come from "STAR_Sunrise" 2 and must sit under the first song entry.
        Assert.Equal(2, EnginePlayer.activeObjects.Count(o => o.name == "Star" && o.transform.parent.gameObject == Find("Song(Clone)", 1)));
        // The second song shows Play only because "UNLOCK_Midnight" was saved. The first song
        // needs no unlock.
        Assert.True(Shown(Find("Song(Clone)", 1), "Play") && Shown(Find("Song(Clone)", 2), "Play"));
        Assert.True(Shown(Find("Song(Clone)", 3), "WatchAd"));
        // "Balls_1" unlocks the second ball, and "Ball" 1 marks it selected.
        Assert.True(Shown(Find("Ball(Clone)", 2), "Selected") && !Shown(Find("Ball(Clone)", 2), "Lock"));
        Assert.True(Shown(Find("Ball(Clone)", 3), "Lock"));
        // Only "Score 30" is marked ready, so exactly one AchievementReady marker is expected
        // among the two achievements.
        Assert.Equal(2, EnginePlayer.activeObjects.Count(o => o.name == "Achievement(Clone)"));
        Assert.NotNull(Find("AchievementReady"));
        AudioSource music = Find("MainMenuManager").GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip.name == "Midnight");
    }

    [Fact]
    public void PlayingAFreeSongRemembersItAndLoadsGameplay()
    {
        Saved("Selected_Music", 1);
        Start();
        Do("click Song(Clone)#1 ClickPlay");

        // Playing the first song overwrites the saved index 1 with 0 before the scene loads.
        Assert.Equal(0, PlayerPrefs.GetInt("Selected_Music"));
        Assert.NotNull(Find("LoadingPanel"));
        // 2.2 seconds is enough time for the loading panel to hand over to build index 1.
        Do("wait 2.2");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Object.FindObjectOfType<StageManager>());
    }

    [Fact]
    public void UnlockingASongWithDiamondsNeedsEnoughOfThem()
    {
        Saved("DIAMOND", 15);
        Start();
        // 15 diamonds is not enough for the second song, so the get-diamond panel opens and the
        // song stays locked.
        Do("click Song(Clone)#2 ClickBuyDiamond");
        Assert.NotNull(Find("GetDiamondPanel"));
        Assert.True(GameManager.instance.musics[1].isLock);

        // The bonus adds 20 for 35 in total. Buying then leaves 5, so Midnight costs 30.
        Do("click MainMenuManager GetBonusDiamond", "click Song(Clone)#2 ClickBuyDiamond");
        Assert.Equal(5, GameManager.instance.diamond);
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCK_Midnight"));
        Assert.Equal("Midnight", GameManager.instance.selectedMusic.name);
        Assert.NotNull(Find("LoadingPanel"));
    }

    [Fact]
    public void RewardedAdsUnlockASongAndABallAndGiveBonusDiamonds()
    {
        Start();
        // No diamonds are seeded, so the ad is the only way to unlock the third song.
        Do("click Song(Clone)#3 ClickWatchAds", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCK_Skyline"));
        Assert.NotNull(Find("LoadingPanel"));

        Do("click Ball(Clone)#3 ClickMe", "click MainMenuManager UnlockBallWithAds", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("Balls_2"));
        Assert.Equal(2, PlayerPrefs.GetInt("Ball"));

        Do("click MainMenuManager GetBonusDiamond", "wait 0.1");
        // Starting from 0, one bonus ad gives exactly 20, which matches the 15 + 20 used in the
        // diamond-unlock test.
        Assert.Equal(20, GameManager.instance.diamond);
        Assert.Equal("20", Text("Diamonds"));
        Assert.Contains("Rewarded video shown", output.ToString());
    }

    [Fact]
    public void ChoosingAndBuyingBallsIsRemembered()
    {
        Saved("DIAMOND", 60);
        Start();
        // 60 - 50 leaves 10, so the second ball costs 50.
        Do("click Ball(Clone)#2 ClickMe", "click MainMenuManager BuyWithDiamond");
        Assert.Equal(10, GameManager.instance.diamond);
        Assert.False(GameManager.instance.balls[1].isLock);
        Assert.False(Shown(Find("Ball(Clone)", 2), "Lock"));

        // Selecting the first ball and then calling Start again checks that both the selection and
        // the purchase were saved.
        Do("click Ball(Clone)#1 ClickMe");
        Start();
        Assert.Same(GameManager.instance.balls[0], GameManager.instance.selectedBall);
        Assert.False(GameManager.instance.balls[1].isLock);
        Assert.Equal(10, GameManager.instance.diamond);
    }

    [Fact]
    public void ClaimingAReadyAchievementAddsItsPrizeOnce()
    {
        Saved("Ready_Score 30", 1);
        Start();
        // The first achievement is not ready, so its click does nothing. The second click on the
        // ready one must not pay out again, so the total stays at one prize of 50.
        Do("click Achievement(Clone)#1 ClickMe", "click Achievement(Clone)#2 ClickMe", "click Achievement(Clone)#2 ClickMe");

        Assert.Equal(50, GameManager.instance.diamond);
        Assert.Equal(1, PlayerPrefs.GetInt("Achievement_Score 30"));
        Assert.False(Shown(Find("Achievement(Clone)", 2), "Lock"));
        Assert.True(Shown(Find("Achievement(Clone)", 1), "Lock"));
    }

    [Fact]
    public void RateUsOpensTheStoreAndEscapeQuits()
    {
        Start();
        Do("click MainMenuManager RateUs");
        Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.openedURL);

        // After the store URL is opened, the escape key must request that the application quit.
        Do("escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void AgreedConsentIsNotAskedAgain()
    {
        Start();
        Assert.True(Find("ConsentPanel").GetComponent<UIElement>().isVisible);
        Do("click ConsentPanel Agree");

        // After Agree, a fresh Start must not create the consent panel at all.
        Start();
        Assert.Null(Find("ConsentPanel"));
    }
}

/*
 * Plays a run in the gameplay scene, reached by starting the menu and playing the first song,
 * Sunrise. Steer keeps the ball on tiles for the given number of seconds, Miss lets it fall, and
 * Do sends timed waits, taps and clicks. The assertions read StageManager and GameManager state,
 * panel visibility and the harness output to check scoring, pickups, speed-ups, the continue
 * countdown, game over bookkeeping, ads and the scene changes back to the menu.
 */
using System.Linq;
using DoozyUI;
using Evsanor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Returns false both when the panel does not exist and when its UIElement is hidden, so a test
    /// can assert absence either way.
    /// </summary>
    static bool Visible(string panel)
    {
        GameObject go = Find(panel);
        return go != null && go.GetComponent<UIElement>().isVisible;
    }

    [Fact]
    public void TapStartsTheSongAndTheBallHopsFromTileToTile()
    {
        Start();
        PlayFirstSong();
        Assert.False(Visible("LoadingPanel"));
        AudioSource song = Find("StageManager").GetComponent<AudioSource>();
        Assert.True(song.isPlaying && song.clip.name == "Sunrise");
        // The colour is taken before steering so the test can check that scoring moved the colour
        // on.
        Color color = StageManager.instance.colorNow;

        Steer(6f);

        Assert.True(StageManager.instance.SCORE >= 10, "score " + StageManager.instance.SCORE);
        Assert.Equal(StageManager.instance.SCORE.ToString(), Text("Score"));
        Assert.Contains(EnginePlayer.activeObjects, o => o.GetComponent<TilesController>() != null && o.transform.position.z > 15f);
        Assert.NotEqual(color, StageManager.instance.colorNow);
        // The camera background follows the current colour divided by 2.3. This is an exact
        // equality, so the division must stay the same.
        Assert.Equal(StageManager.instance.colorNow / 2.3f, Find("Camera").GetComponent<Camera>().backgroundColor);
        GameObject piece = Find("BackgroundPiece(Clone)");
        float z = piece.transform.position.z;
        // Tile positions are copied before a 0.1 s wait so the test can check that at least one
        // tile moved sideways while the background piece moved toward lower z.
        var tiles = EnginePlayer.activeObjects.Where(o => o.name == "Tile(Clone)").ToList();
        var before = tiles.Select(t => t.transform.position).ToList();
        Do("wait 0.1");
        Assert.True(piece.transform.position.z < z);
        Assert.Contains(tiles, t => t.transform.position.x != before[tiles.IndexOf(t)].x);
        Assert.False(StageManager.instance.waiting);
    }

    [Fact]
    public void StarsDiamondsAndTheLevelTileArePickedUp()
    {
        Start();
        PlayFirstSong();
        Steer(9f);

        Assert.True(StageManager.instance.SCORE >= 16, "score " + StageManager.instance.SCORE);
        // Nine seconds of play reaches at least score 16. That gives one star, with the next star
        // threshold moved to 20.
        Assert.Equal(1, StageManager.instance.starGet);
        Assert.Equal(20, StageManager.instance.nextStar);
        Assert.True(StageManager.instance.diamondGet > 0);
        Assert.Equal(1, StageManager.instance.levelNow);
        Assert.Equal(1.2f, Find("StageManager").GetComponent<AudioSource>().pitch, 3);
        // Speed is the base 8 multiplied by the level pitch of 1.2 and by the frame time. With
        // levelNow 1, this gives 8 × 1.2 × frameTime, asserted to three decimal places.
        Assert.Equal(8f * 1.2f * EnginePlayer.frameTime, StageManager.instance.GetSpeed, 3);
    }

    [Fact]
    public void AMissedTileCountsDownToGameOverAndKeepsTheRun()
    {
        Start();
        PlayFirstSong();
        Steer(8f);
        int score = StageManager.instance.SCORE, diamonds = StageManager.instance.diamondGet;
        Miss();
        // After a miss the continue panel shows within 0.6 s and counts down one step per second,
        // 3 then 2. By the extra 2.5 s it has handed over to the game over panel.
        Do("wait 0.6");
        Assert.True(Visible("ContinuePanel"));
        Assert.Equal("3", Text("Countdown"));
        Assert.Equal("Sunrise", Text("ContinueMusic"));
        Do("wait 1");
        Assert.Equal("2", Text("Countdown"));
        Do("wait 2.5");

        Assert.False(Visible("ContinuePanel"));
        Assert.True(Visible("GameOverPanel"));
        Assert.Equal(score.ToString(), Text("LastScore"));
        Assert.Equal("+" + diamonds, Text("DiamondGet"));
        Assert.Equal(1, EnginePlayer.activeObjects.Count(o => o.name == "StarImage"));
        // The diamonds collected in the run, the high score, one star, the play count and the
        // "First Game" ready flag must all be saved at game over.
        Assert.Equal(diamonds, GameManager.instance.diamond);
        Assert.Equal(score, GameManager.instance.musics[0].HIGHSCORE);
        Assert.Equal(1, GameManager.instance.musics[0].STAR);
        Assert.Equal(1, PlayerPrefs.GetInt("TOTAL PLAY"));
        Assert.Equal(1, PlayerPrefs.GetInt("Ready_First Game"));
        // No interstitial is shown on the first game over. The second run after a restart must
        // show one.
        Assert.DoesNotContain("Interstitial shown", output.ToString());

        Do("click StageManager RestartGame", "wait 0.1", "tap");
        Miss();
        Do("wait 4");
        Assert.True(Visible("GameOverPanel"));
        Assert.Contains("Interstitial shown", output.ToString());
    }

    [Fact]
    public void ContinueWithDiamondsOrAnAdResetsTheTilesAndATapResumes()
    {
        Saved("DIAMOND", 5);
        Start();
        PlayFirstSong();
        Steer(1f);
        Miss();
        // With only 5 diamonds, ContinueDiamond does nothing. The countdown keeps running to 2 and
        // the balance is unchanged.
        Do("wait 0.6", "click StageManager ContinueDiamond", "wait 1");
        Assert.Equal("2", Text("Countdown"));
        Assert.Equal(5, GameManager.instance.diamond);

        Do("click StageManager ContinueWatchAds");
        Assert.False(Visible("ContinuePanel"));
        // Continuing by ad resets the ball to (0, -3.5, -2) and the first tile to z -2. The run
        // then waits on the tutorial until a tap.
        Assert.Equal(new Vector3(0, -3.5f, -2f), Find("Ball").transform.position);
        Assert.Equal(-2f, Find("Tile").transform.position.z);
        Do("wait 3");
        Assert.True(StageManager.instance.waiting);
        Assert.NotNull(Find("Tutorial"));
        Do("tap");
        Steer(2f);
        Assert.False(StageManager.instance.waiting);
        Assert.True(StageManager.instance.SCORE > 3);

        Saved("DIAMOND", 15);
        Start();
        PlayFirstSong();
        Miss();
        Do("wait 0.6", "click StageManager ContinueDiamond");
        // With 15 diamonds, continuing costs 10 and leaves 5. Play stops waiting after a tap.
        Assert.Equal(5, GameManager.instance.diamond);
        Assert.False(Visible("ContinuePanel"));
        Do("tap", "wait 0.5");
        Assert.False(StageManager.instance.waiting);

        Start();
        // An ad closed before its end gives no continue, so the run falls through to game over.
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.closedBeforeEnd = true;
        PlayFirstSong();
        Miss();
        Do("wait 0.6", "click StageManager ContinueWatchAds", "wait 0.1");
        Assert.False(Visible("ContinuePanel"));
        Assert.True(Visible("GameOverPanel"));
    }

    [Fact]
    public void GameOverSharesRestartsOrGoesHome()
    {
        Start();
        PlayFirstSong();
        Miss();
        Do("wait 4", "click StageManager Share");
        Assert.Contains("Share sheet: Can you beat my score? [screenshot attached]", output.ToString());

        Do("click StageManager RestartGame", "wait 0.1");
        // Restart reloads build index 1 and waits for a tap. BackToHome returns to index 0 with
        // the last played song as the menu title.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Visible("GameOverPanel"));
        Assert.True(StageManager.instance.waiting);
        Do("tap");
        Miss();
        Do("wait 4", "click StageManager BackToHome", "wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Visible("MainMenuPanel"));
        Assert.Equal("Sunrise", Text("Title"));
    }
}

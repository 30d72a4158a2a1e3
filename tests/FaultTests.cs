/*
 * Plays short sessions through the host's text commands and checks results that span several
 * steps. These are stars and high score kept across a restart, the stage's speed taken from the
 * song, which purchase panel a ball shows, the hop's midpoint, and background pieces after a
 * continue. Each test starts the host and mostly plays the first song, then steers or misses with
 * GameTest's helpers.
 */
using System.Linq;
using Evsanor;
using UnityEngine;
using Xunit;

public class FaultTests : GameTest
{
    [Fact]
    public void StarsAndHighScoreAreSavedAtGameOver()
    {
        Start();
        PlayFirstSong();
        Steer(8f);
        // The score is read before the miss, so the saved high score must equal what steering
        // earned.
        int score = StageManager.instance.SCORE;
        Miss();
        Do("wait 4");

        // A second Start builds a new host on the same save folder, so these values can only come
        // from what was saved.
        Start();
        Assert.Equal(1, GameManager.instance.musics[0].STAR);
        Assert.Equal(score, GameManager.instance.musics[0].HIGHSCORE);
        Assert.Equal(score.ToString(), Text("HighScore", 1));
    }

    [Fact]
    public void TheStageTakesTheSongsSpeed()
    {
        Start();
        PlayFirstSong();
        Assert.Equal(GameManager.instance.musics[0].baseSpeed, StageManager.instance.baseSpeed);
    }

    [Fact]
    public void APricedBallIsBoughtAndAnAdBallIsWatchedFor()
    {
        Start();
        Do("click Ball(Clone)#2 ClickMe");
        Assert.NotNull(Find("BuyBall"));
        Assert.Null(Find("WatchAdBall"));
        Assert.Equal("50", Text("BallPrice"));

        Do("click Ball(Clone)#3 ClickMe");
        Assert.NotNull(Find("WatchAdBall"));
        Assert.Null(Find("BuyBall"));
    }

    [Fact]
    public void TheHopTurnsHalfwayToTheTarget()
    {
        Start();
        PlayFirstSong();
        PlayerController ball = Object.FindObjectOfType<PlayerController>();
        // The expected midpoint is the mean of the ball's z and startPos, to 3 decimal places. For
        // example, z 4 and startPos 0 expect 2.
        Assert.Equal((ball.transform.position.z + ball.startPos) / 2f, ball.middlePos, 3);
    }

    [Fact]
    public void BackgroundPiecesSpawnAgainAfterAContinue()
    {
        Saved("DIAMOND", 10);
        Start();
        PlayFirstSong();
        Steer(2f);
        Miss();
        Do("wait 3", "click StageManager ContinueDiamond", "tap");
        Steer(6f);
        Assert.Contains(EnginePlayer.activeObjects, o => o.name == "BackgroundPiece(Clone)" && o.transform.position.z > 0f);
    }
}

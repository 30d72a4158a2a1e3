/*
 * Checks that saved progress is loaded and that the game manager outlives a scene change. The
 * first scene builds a GameManager with two unlocked balls and one song. The test keeps the
 * instance from that scene and loads the second scene by name. It then checks the kept object's
 * diamonds, selected ball, the active build index and that the object is still active.
 */
using Evsanor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EngineTests : GameTest
{
    [Fact]
    public void GameManagerLoadsSavedProgressAndSurvivesASceneLoad()
    {
        Saved("DIAMOND", 42);
        Saved("Ball", 1);
        EnginePlayer.Reset();
        EnginePlayer.AddScene("Menu", () =>
        {
            GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
            game.balls = new[] { new Ball { isLock = false }, new Ball { isLock = false } };
            game.achievements = new Achievement[0];
            game.musics.Add(new Music { name = "Song", levels = new Music.Level[0] });
        });
        EnginePlayer.AddScene("Gameplay", () => new GameObject("Empty"));
        SceneManager.LoadScene(0);
        EnginePlayer.Frame();
        GameManager loaded = GameManager.instance;

        SceneManager.LoadScene("Gameplay");
        EnginePlayer.Frame();

        Assert.Equal(42, loaded.diamond);
        // The saved Ball value of 1 is expected to pick the second ball, balls[1], as the selected
        // one.
        Assert.Same(loaded.balls[1], loaded.selectedBall);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(loaded && loaded.gameObject.activeInHierarchy);
    }
}

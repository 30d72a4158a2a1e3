using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Evsanor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, on a fresh save folder, with the stand-in server as proxy.</summary>
public abstract class GameTest : IDisposable
{
    static MusicServer server;
    protected readonly string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid(), "save");
    protected readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected Host host;

    protected GameTest()
    {
        if (server == null)
        {
            server = new MusicServer(Path.Combine(AppContext.BaseDirectory, "www"), 0);
            server.Start();
        }
        Proxy(server.Port);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (Directory.Exists(Path.GetDirectoryName(save)))
            Directory.Delete(Path.GetDirectoryName(save), true);
    }

    protected static void Proxy(int port)
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    /// <summary>Saved progress, as an earlier start left it.</summary>
    protected void Saved(string key, int value)
    {
        Application.persistentDataPath = save;
        PlayerPrefs.SetInt(key, value);
    }

    protected void Start(int seed = 1)
    {
        host = new Host(save, seed) { realTime = false };
        host.Do("wait 0.1");
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
            host.Do(line);
    }

    /// <summary>Runs frames until the condition holds, giving the network real time.</summary>
    protected void Until(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            host.Do("wait 0.02");
            Thread.Sleep(10);
        }
        Assert.True(condition());
    }

    protected static GameObject Find(string name, int n = 1)
    {
        return EnginePlayer.activeObjects.Where(o => o.name == name).Skip(n - 1).FirstOrDefault();
    }

    protected static bool Shown(GameObject parent, string child)
    {
        foreach (Transform t in parent.transform)
            if (t.name == child && t.gameObject.activeSelf)
                return true;
        return false;
    }

    protected static string Text(string name, int n = 1)
    {
        return Find(name, n).GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>From the menu's first song to the first tap in play.</summary>
    protected void PlayFirstSong()
    {
        Do("click Song(Clone)#1 ClickPlay", "wait 2.2", "tap");
    }

    /// <summary>Plays as a player would: before each landing, drags the ball over the next tile.</summary>
    protected void Steer(float seconds)
    {
        PlayerController ball = UnityEngine.Object.FindObjectOfType<PlayerController>();
        for (float t = 0; t < seconds; t += 0.05f)
        {
            float dx = ball.targetObj.position.x - ball.transform.position.x;
            if (ball.targetObj.position.z - ball.transform.position.z < 1.5f && Math.Abs(dx) > 0.2f)
                host.Do("drag " + dx / EnginePlayer.frameTime);
            else
                host.Do("wait 0.05");
        }
    }

    /// <summary>Drags the ball off every tile, so the next hop misses.</summary>
    protected void Miss()
    {
        Do("drag 400");
        Until(() => StageManager.instance.waiting);
    }
}

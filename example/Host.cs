// The console host: does the engine player's part. It registers the game's scenes, loads the
// main menu, runs frames and takes a player's commands from standard input, one a line.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Evsanor;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    /// <summary>Frames take real time, as on a device; tests turn it off.</summary>
    public bool realTime = true;

    /// <summary>
    /// Reset comes first so objects, scenes and static fields left by an earlier Host in the same
    /// process are gone before this one adds its scenes.
    /// </summary>
    public Host(string saveFolder, int seed)
    {
        EnginePlayer.Reset();
        Application.persistentDataPath = saveFolder;
        Application.quitRequested = false;
        // A fixed seed makes Random draws repeat from run to run, so the same commands replay the
        // same game.
        UnityEngine.Random.InitState(seed);
        // The order of AddScene sets the indices: MainMenu is 0, the index LoadScene asks for
        // below, and Gameplay is 1.
        EnginePlayer.AddScene("MainMenu", Scenes.MainMenu);
        EnginePlayer.AddScene("Gameplay", Scenes.Gameplay);
        SceneManager.LoadScene(0);
        Frame();
    }

    public static void Main(string[] args)
    {
        string save = Option(args, "--save", "save");
        var host = new Host(Path.GetFullPath(save), int.Parse(Option(args, "--seed", Environment.TickCount.ToString())));
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            host.Do(line);
    }

    static string Option(string[] args, string name, string fallback)
    {
        int i = Array.IndexOf(args, name);
        // A name given as the last argument, with no value after it, counts as absent.
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
    }

    public void Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        switch (words[0])
        {
            case "click":
                // "click" needs both NAME and METHOD; with fewer words the index is out of range.
                Click(words[1], words[2]);
                break;
            case "tap":
                // The press lasts one whole frame before the release, so scripts that poll input
                // each frame see both edges.
                Input.Press();
                Frame();
                Input.Release();
                Frame();
                break;
            case "drag":
                Input.Press();
                Frame();
                // The pointer moves only in the frame between press and release, so the drag
                // arrives as one step of PIXELS along x.
                Input.mousePosition.x += float.Parse(words[1]);
                Frame();
                Input.Release();
                Frame();
                break;
            case "escape":
                Input.PressKey(KeyCode.Escape);
                Frame();
                break;
            case "wait":
                // At 1/60 s a frame, "wait 1" runs about 60 frames; it stops early once the game
                // asks to quit.
                for (float t = 0; t < float.Parse(words[1]) && !Application.quitRequested; t += EnginePlayer.frameTime)
                    Frame();
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("Commands: click NAME[#N] METHOD, tap, drag PIXELS, escape, wait SECONDS, show");
                break;
        }
    }

    void Frame()
    {
        EnginePlayer.Frame();
        if (realTime)
            Thread.Sleep((int)(EnginePlayer.frameTime * 1000));
    }

    void Click(string target, string method)
    {
        string[] parts = target.Split('#');
        // "Song#2" picks the second active object named Song; without "#" the first.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        GameObject go = EnginePlayer.activeObjects.Where(o => o.name == parts[0]).Skip(n - 1).FirstOrDefault();
        // Only public parameterless methods are found, and the first script on the object that has
        // one is used.
        MonoBehaviour script = go?.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethod(method, Type.EmptyTypes) != null);
        if (script == null)
        {
            Console.WriteLine("Nothing to click: " + target + " " + method);
            return;
        }
        script.GetType().GetMethod(method, Type.EmptyTypes).Invoke(script, null);
        Frame();
    }

    void Show()
    {
        foreach (GameObject root in EnginePlayer.activeObjects.Where(o => o.name == "Canvas" && o.transform.parent == null))
            Print(root, "");
        PlayerController ball = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (ball)
        {
            Console.WriteLine("Ball " + ball.transform.position);
            foreach (GameObject tile in EnginePlayer.activeObjects.Where(o => o.GetComponent<TilesController>() != null))
                Console.WriteLine("Tile " + tile.transform.position);
        }
    }

    static void Print(GameObject go, string indent)
    {
        TMP_Text text = go.GetComponent<TMP_Text>();
        Image image = go.GetComponent<Image>();
        // A fill below 1 shows as a whole percent, truncated: 0.456 gives "[45%]".
        Console.WriteLine(indent + go.name + (text ? ": " + text.text : "") + (image && image.fillAmount < 1f ? " [" + (int)(image.fillAmount * 100) + "%]" : ""));
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf)
                Print(child.gameObject, indent + "  ");
    }
}

// Plain stand-in for Unity's value types, services and built-in components: only what the
// game's scripts call, plus what Scenes needs to build a scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }

        public static Quaternion Euler(float x, float y, float z)
        {
            double r = Math.PI / 360;
            double cx = Math.Cos(x * r), sx = Math.Sin(x * r), cy = Math.Cos(y * r), sy = Math.Sin(y * r), cz = Math.Cos(z * r), sz = Math.Sin(z * r);
            return new Quaternion
            {
                w = (float)(cx * cy * cz + sx * sy * sz),
                x = (float)(sx * cy * cz + cx * sy * sz),
                y = (float)(cx * sy * cz - sx * cy * sz),
                z = (float)(cx * cy * sz - sx * sy * cz)
            };
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion
            {
                w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
                x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w
            };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator /(Color c, float d) { return new Color(c.r / d, c.g / d, c.b / d, c.a / d); }
        public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time)
        {
            GradientColorKey[] keys = colorKeys.OrderBy(k => k.time).ToArray();
            if (keys.Length == 0)
                return new Color(1, 1, 1);
            if (time <= keys[0].time)
                return keys[0].color;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float t = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    Color a = keys[i - 1].color, b = keys[i].color;
                    return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
                }
            }
            return keys[keys.Length - 1].color;
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + random.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    /// <summary>The host sets the pointer and keys; what it sets counts for the next frame.</summary>
    public static class Input
    {
        static bool held, down;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        public static void Press()
        {
            held = down = true;
        }

        public static void Release()
        {
            held = false;
        }

        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        internal static void EndFrame()
        {
            down = false;
            keys.Clear();
        }

        internal static void Clear()
        {
            held = false;
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                // Unlike Unity, prefs live in a tab-separated text file and are reloaded whenever
                // persistentDataPath changes, so each save folder has its own values. A key is
                // split from its value at the last tab.
                if (values == null || loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.LastIndexOf('\t');
                            values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            // Each SetInt rewrites the whole file, whereas Unity writes prefs to disk on Save or
            // on quit.
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Messages go to standard output rather than Unity's console, so a redirected Console
            // receives them.
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Unity's property is read-only, but here it is a settable field, which lets a caller
        /// point saves at another folder.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-save");
        public static string identifier = "com.example.game";
        public static string openedURL { get; private set; }
        public static bool quitRequested { get; set; }

        /// <summary>
        /// Nothing is opened: the URL is only recorded and logged, and Quit likewise only sets
        /// quitRequested.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public class CustomYieldInstruction
    {
        public virtual bool keepWaiting { get { return false; } }
    }

    public class WaitForEndOfFrame
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A request through HttpClient (so http_proxy applies), or a file:// read.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(byte[], string)> request;

        public WWW(string url)
        {
            request = url.StartsWith("file://") ? Task.FromResult(ReadFile(url.Substring(7))) : Task.Run(() => Get(url));
        }

        static (byte[], string) ReadFile(string path)
        {
            try
            {
                return (File.ReadAllBytes(path), null);
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }

        static async Task<(byte[], string)> Get(string url)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone { get { return request.IsCompleted; } }
        /// <summary>
        /// Progress jumps from 0 to 1, with none of the partial values Unity reports during a
        /// download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? request.Result.Item2 : null; } }
        public byte[] bytes { get { return isDone && request.Result.Item1 != null ? request.Result.Item1 : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public AudioClip GetAudioClipCompressed(bool threeD)
        {
            // The clip only holds the raw downloaded bytes, while Unity decodes them into playable
            // audio.
            return new AudioClip { data = bytes };
        }

        /// <summary>Nothing native is held here: the finished request is left to the collector.</summary>
        public void Dispose() { }
    }

    public class AudioClip : Object
    {
        public byte[] data;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        /// <summary>
        /// PlayOneShot does nothing and Play only sets isPlaying. No sound plays, and the flag
        /// stays set since a clip never ends here.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        internal virtual Vector3 Size { get { return Vector3.zero; } }

        internal bool Overlaps(Collider other)
        {
            // Overlap is a test of axis-aligned boxes from positions and sizes only, ignoring
            // rotation and scale, unlike Unity's physics. Two base Colliders have zero size and
            // never overlap.
            Vector3 a = transform.position, b = other.transform.position, s = (Size + other.Size) * 0.5f;
            return Math.Abs(a.x - b.x) < s.x && Math.Abs(a.y - b.y) < s.y && Math.Abs(a.z - b.z) < s.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 Size { get { return size; } }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() { isPlaying = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>Loads at the next frame, over the scenes the host registered with EnginePlayer.AddScene.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { EnginePlayer.RequestLoad(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { EnginePlayer.RequestLoad(EnginePlayer.SceneIndex(sceneName)); }
        public static Scene GetActiveScene() { return new Scene { buildIndex = EnginePlayer.activeScene }; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public float fillAmount = 1f;
    }
}

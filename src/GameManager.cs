/*
 * Persistent singleton that holds the player's progress: songs, balls, achievements and diamonds.
 * Load reads these from PlayerPrefs and then starts GetData, which fetches a song list from the
 * server. GetData appends each entry to musics as a Music built from the onlineMusic template. The
 * setters below write each change straight back to PlayerPrefs, and the menu waits for onlineCek
 * before it lists the fetched songs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json;
using System;

namespace Evsanor
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;
        
        public Ball[] balls;
        public Achievement[] achievements;
        public List<Music> musics = new List<Music>();
        [Space]
        public Music onlineMusic;
        public Music selectedMusic;
        public Ball selectedBall;

        public int diamond;
        public int continueDiamond = 10;
        public int bonusDiamond = 20;

        public int totalPlay { get; set; }

        public bool onlineCek { get; protected set; }

        public string shareMessage = "Can you beat my score?";

        public const string addr = "http://music-server.example/songs/";
        public const string php = "PHP/";

        /// <summary>
        /// The first instance stays alive across scene loads. Any later copy, such as one in a
        /// reloaded scene, destroys itself, so instance keeps pointing at the first.
        /// </summary>
        private void Awake()
        {
            if (instance != null)
            {
                Destroy(this.gameObject);
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }

        private void Start()
        {
            onlineCek = false;
            Load();
        }

        public void Load()
        {
            // The STAR and HIGHSCORE setters only raise values, so a stored value lower than the
            // asset's own is ignored. Only songs locked by default consult the unlock key, and any
            // nonzero stored value unlocks them.
            for (int i = 0; i < musics.Count; i++)
            {
                musics[i].STAR = PlayerPrefs.GetInt("STAR_" + musics[i].name);
                musics[i].HIGHSCORE = PlayerPrefs.GetInt("HIGHSCORE_" + musics[i].name);
                if (musics[i].isLock)
                    musics[i].isLock = PlayerPrefs.GetInt("UNLOCK_" + musics[i].name) == 0;
            }

            for (int i = 0; i < achievements.Length; i++)
            {
                achievements[i].prizeReady = PlayerPrefs.GetInt("Ready_" + achievements[i].name) == 1;
                achievements[i].isDone = PlayerPrefs.GetInt("Achievement_" + achievements[i].name) == 1;
            }

            for (int i = 0; i < balls.Length; i++)
            {
                // Ids follow array order, so the "Balls_" keys and the saved "Ball" index both
                // depend on the order of balls staying fixed.
                balls[i].id = i;
                if (balls[i].isLock)
                    balls[i].isLock = PlayerPrefs.GetInt("Balls_" + i) == 0;
            }

            totalPlay = PlayerPrefs.GetInt("TOTAL PLAY", 0);
            diamond = PlayerPrefs.GetInt("DIAMOND");

            selectedBall = balls[PlayerPrefs.GetInt("Ball")];
            // This is read before GetData appends online songs. An index saved for an online song
            // therefore points past the local list on the next launch and falls back to a random
            // local pick.
            int sm = PlayerPrefs.GetInt("Selected_Music");
            if (sm < musics.Count)
            {
                selectedMusic = musics[sm];
            }
            else
            {
                selectedMusic = musics[UnityEngine.Random.Range(0, musics.Count)];
            }
            StartCoroutine("GetData");
        }

        public void CekAchievement(int score)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                // A prize becomes ready once both the play count and this run's score reach the
                // targets. For example, with totalPlay 12 and score 60, an achievement needing 10
                // plays and 50 points turns ready. Done or already ready achievements are skipped.
                if (!achievements[i].isDone && !achievements[i].prizeReady && totalPlay >= achievements[i].totalPlay && score >= achievements[i].scoreTarget)
                {
                    achievements[i].prizeReady = true;
                    PlayerPrefs.SetInt("Ready_" + achievements[i].name, 1);
                }
            }
        }

        public void AchievementDone(Achievement achieve)
        {
            achieve.isDone = true;
            PlayerPrefs.SetInt("Achievement_" + achieve.name, 1);
            AddDiamond(achieve.prize);
        }

        public void SetBall(Ball ball)
        {
            selectedBall = ball;
            PlayerPrefs.SetInt("Ball", ball.id);
        }

        public void SetMusic(Music music)
        {
            // Stores the song's position in musics, matched by name. If no name matches, nothing
            // is saved, but the in-memory selection still changes.
            for (int i = 0; i < musics.Count; i++)
            {
                if (music.name == musics[i].name)
                {
                    PlayerPrefs.SetInt("Selected_Music", i);
                    break;
                }
            }
            selectedMusic = music;
        }

        public void AddDiamond(int add)
        {
            diamond += add;
            // Spending more than is held clamps to zero: 5 diamonds plus -8 saves 0.
            if (diamond < 0)
            {
                diamond = 0;
            }
            PlayerPrefs.SetInt("DIAMOND", diamond);
        }

        public void UnlockBall(Ball ball)
        {
            ball.isLock = false;
            PlayerPrefs.SetInt("Balls_" + ball.id, 1);
        }

        public void UnlockMusic(Music music)
        {
            music.isLock = false;
            PlayerPrefs.SetInt("UNLOCK_" + music.name, 1);
        }

        public void ChangeScene(int index)
        {
            SceneManager.LoadScene(index);
        }
        public void ChangeScene(string scene)
        {
            SceneManager.LoadScene(scene);
        }

        public void Share()
        {
            // Shares shareMessage with a screenshot through the native share sheet.
            ShareSheet shareSheet = new ShareSheet();
            shareSheet.Text = shareMessage;
            shareSheet.AttachScreenShot();
            NPBinding.Sharing.ShowView(shareSheet, null);
        }

        public void Restart()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        IEnumerator GetData()
        {
            WWW www = new WWW(addr + php + @"GetDatabase.php");
            MUSIK[] musik = null;
            Debug.Log(addr + php + @"GetDatabase.php");
            // Polls at each frame end until the request finishes, logging progress.
            while (!www.isDone)
            {
                Debug.Log(www.progress);
                yield return new WaitForEndOfFrame();
            }

            if (!String.IsNullOrEmpty(www.error))
            {
                print(www.error);
                www.Dispose();
                yield break;
            }
            print(www.text);
            // A response containing "Failed" is treated like a network error: nothing is parsed
            // and onlineCek stays false.
            if (www.text.Contains("Failed"))
            {
                www.Dispose();
                yield break;
            }
            musik = JsonConvert.DeserializeObject<MUSIK[]>(www.text);
            www.Dispose();
            for (int i = 0; i < musik.Length; i++)
            {
                // Each fetched song starts as a copy of the onlineMusic template, so its clip,
                // star thresholds and levels come from the template. Only its name, speed and
                // price come from the server.
                Music tempMusic = new Music();
                tempMusic.Copy = onlineMusic;
                AddOnlineMusic(tempMusic, musik[i]);
            }
            onlineCek = true;
        }

        protected void AddOnlineMusic(Music music, MUSIK musik)
        {
            music.name = musik.Nama;
            music.baseSpeed = musik.Speed;
            music.STAR = PlayerPrefs.GetInt("STAR_" + music.name);
            music.HIGHSCORE = PlayerPrefs.GetInt("HIGHSCORE_" + music.name);
            // Price 0 means free, -1 means unlock through an ad, and any other value is a diamond
            // cost. A saved unlock flag then overrides the lock, as in Load.
            if(musik.Price == 0)
            {
                music.isLock = false;
            }
            else if(musik.Price == -1)
            {
                music.isLock = true;
                music.unlockAds = true;
            }
            else
            {
                music.isLock = true;
                music.unlockDiamond = musik.Price;
            }

            if (music.isLock)
                music.isLock = PlayerPrefs.GetInt("UNLOCK_" + music.name) == 0;
            // Kept so that the download can build the file's server path later.
            music.onlineMusik = musik;
            musics.Add(music);
        }
    }

    /// <summary>
    /// Shape of one entry in the server's JSON array, which Newtonsoft.Json reads into these
    /// fields.
    /// </summary>
    public class MUSIK
    {
        public int ID;
        public string Nama;
        public string Path;
        public int Price;
        public float Speed;
    }

    [System.Serializable]
    public class Ball
    {
        public int id;
        public Material material;
        public Sprite uiSprite;
        public Color uiTint;
        public bool isLock = true;
        /// <summary>
        /// -1 is the default price, which BallSelection treats like zero: unlock by ad.
        /// </summary>
        public int price = -1;
    }

    [System.Serializable]
    public class Achievement
    {
        public string name;
        public int prize;
        public int scoreTarget;
        public int totalPlay;
        public bool prizeReady;
        public bool isDone;
    }
}

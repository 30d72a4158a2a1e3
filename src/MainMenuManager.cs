/*
 * Builds the main menu from GameManager's data. Song rows, ball tiles and achievement rows are
 * cloned from prefab items under the same parent, and each item's Setup fills it. The menu plays
 * the selected song as a preview and adds rows for online songs once GameManager reports them
 * fetched. It also handles ball purchases and ad unlocks, ad diamond bonuses and starting play,
 * which loads the song clip from a cached file or downloads and caches it before switching to the
 * Gameplay scene.
 */
using System.Collections;
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.IO;

namespace Evsanor
{
    public class MainMenuManager : MonoBehaviour
    {
        public static MainMenuManager instance;

        public TMP_Text txtTittleSong;
        public TMP_Text txtDiamondHave;
        public TMP_Text txtLoading;
        public TMP_Text[] txtDiamondBonus;
        public Image imgLoadClip;

        public SongList prefab;

        public UIElement uiMainMenu;
        public UIElement uiLoading;
        public UIElement uiGetDiamond;

        [Header("Ball Selection")]
        public BallSelection prefabBall;

        public TMP_Text txtPrice;
        public GameObject buttWatchAdsBall;
        public GameObject buttBuyBall;

        [Header("Achievement")]
        public GameObject achievementInfo;
        public AchievementList prefabAchievement;

        /// <summary>
        /// The ball tile clicked last. BallSelection sets it, and the buy and ad-unlock paths act
        /// on its ball.
        /// </summary>
        public BallSelection tempSelection { get; set; }

        protected AudioSource source;

        protected List<BallSelection> listBall = new List<BallSelection>();
        protected List<AchievementList> listAchievement = new List<AchievementList>();
        protected List<SongList> listSong = new List<SongList>();


        private void Awake()
        {
            // Set in Awake so that tiles set up from Start can reach this menu through instance.
            instance = this;
            txtTittleSong.text = string.Empty;
        }

        IEnumerator Start()
        {          

            source = GetComponent<AudioSource>();
            Initialize();
            // Waits until the end of the frame before reading the selected song's name and clip.
            yield return new WaitForEndOfFrame();

            txtTittleSong.text = GameManager.instance.selectedMusic.name;
            source.clip = GameManager.instance.selectedMusic.clip;
            source.Play();

            // Checked each frame until GetData finishes. Rows already built by Initialize are
            // kept, and only songs appended after them get new rows, starting at index
            // listSong.Count.
            while (!GameManager.instance.onlineCek)
            {
                yield return null;
            }
            SongList temp = null;
            for (int i = listSong.Count; i < GameManager.instance.musics.Count; i++)
            {
                if(i < listSong.Count)
                {
                    temp = listSong[i];
                }
                else
                {
                    temp = Instantiate(prefab, prefab.transform.parent);
                    listSong.Add(temp);
                }
                temp.Setup(GameManager.instance.musics[i]);
            }
        }

        public void Initialize()
        {
            SongList temp = null;
            for (int i = 0; i < GameManager.instance.musics.Count; i++)
            {
                // Existing song rows are reused and only missing ones are cloned, so calling this
                // again does not duplicate them. Ball and achievement items below are cloned on
                // every call.
                if(i < listSong.Count)
                {
                    temp = listSong[i];
                }
                else
                {
                    temp = Instantiate(prefab, prefab.transform.parent);
                    listSong.Add(temp);
                }
                temp.Setup(GameManager.instance.musics[i]);
            }

            txtDiamondHave.text = GameManager.instance.diamond.ToString();
            
            for (int i = 0; i < txtDiamondBonus.Length; i++)
            {
                txtDiamondBonus[i].text = "+" + GameManager.instance.bonusDiamond;
            }

            BallSelection tempBall = null;
            for (int i = 0; i < GameManager.instance.balls.Length; i++)
            {
                tempBall = Instantiate(prefabBall, prefabBall.transform.parent);
                tempBall.Setup(GameManager.instance.balls[i]);
                listBall.Add(tempBall);
                // Clicking the saved ball's tile highlights it and sets tempSelection, so the buy
                // and ad buttons start in the right state.
                if (tempBall.ball == GameManager.instance.selectedBall)
                {
                    tempBall.ClickMe();
                }
            }

            AchievementList tempAchieve = null;
            for (int i = 0; i < GameManager.instance.achievements.Length; i++)
            {
                tempAchieve = Instantiate(prefabAchievement, prefabAchievement.transform.parent);
                tempAchieve.Setup(GameManager.instance.achievements[i]);
                listAchievement.Add(tempAchieve);
            }
            CekAchievementReady();
        }

        /// <summary>
        /// Shows the achievement notice while any prize is ready but unclaimed. It also refreshes
        /// the diamond count, which a claim may have raised.
        /// </summary>
        public void CekAchievementReady()
        {
            achievementInfo.SetActive(false);
            for (int i = 0; i < GameManager.instance.achievements.Length; i++)
            {
                if (GameManager.instance.achievements[i].prizeReady && !GameManager.instance.achievements[i].isDone)
                {
                    achievementInfo.SetActive(true);
                    break;
                }
            }

            txtDiamondHave.text = GameManager.instance.diamond.ToString();
        }

        public void BuyWithDiamond()
        {
            // The price must not exceed the balance. After paying, the tile is redrawn to hide its
            // lock and clicked again, so the unlocked ball is saved as the selection and both
            // buttons hide.
            if(tempSelection.ball.price <= GameManager.instance.diamond)
            {
                GameManager.instance.AddDiamond(-tempSelection.ball.price);
                GameManager.instance.UnlockBall(tempSelection.ball);
                tempSelection.Setup(tempSelection.ball);
                tempSelection.ClickMe();
            }
            txtDiamondHave.text = GameManager.instance.diamond.ToString();
        }

        public void UnlockBallWithAds()
        {
            if (AdsManager.instance.ShowReward())
            {
                StartCoroutine("UnlockBall");
            }
        }

        /// <summary>
        /// Waits until the end of the frame, then each frame until the ad stops showing. It unlocks
        /// the ball only if the ad reported its reward.
        /// </summary>
        IEnumerator UnlockBall()
        {
            yield return new WaitForEndOfFrame();
            while (AdsManager.instance.rewardInShow)
            {
                yield return null;
            }
            if (AdsManager.instance.rewardGet)
            {
                GameManager.instance.UnlockBall(tempSelection.ball);
                tempSelection.Setup(tempSelection.ball);
                tempSelection.ClickMe();

            }
        }

        public void GetBonusDiamond()
        {
            if (AdsManager.instance.ShowReward())
            {
                StartCoroutine("WaitForBonusDiamond");
            }
        }

        
        public void ClickPlay()
        {
            instance.uiLoading.Show();
            imgLoadClip.fillAmount = 0;
            txtLoading.text = "Loading...";
            // A clip that is already present only needs the two-second loading delay. Otherwise
            // the clip must be loaded or downloaded first.
            if (GameManager.instance.selectedMusic.clip)
            {
                Invoke("GoToGamePlay", 2);
            }
            else
            {
                txtLoading.text = "Downloading...";
                StartCoroutine("DownloadMusic");
            }
        }


        IEnumerator DownloadMusic()
        {
            Music temp = GameManager.instance.selectedMusic;
            WWW www;
            // The song name is part of the file path. A name that resolves outside the persistent
            // data folder, such as one containing a slash, stops the load here.
            if (!IsInDataFolder(Application.persistentDataPath + "/" + temp.name + ".mp3"))
            {
                print("Invalid music name: " + temp.name);
                imgLoadClip.fillAmount = 0;
                yield break;
            }
            // A copy cached by an earlier download is read from disk. Otherwise the file comes
            // from the server path stored in onlineMusik and is written to the cache for next
            // time.
            if (File.Exists(Application.persistentDataPath + "/" + temp.name + ".mp3"))
            {
                www = new WWW("file:///" + Application.persistentDataPath + "/" + temp.name + ".mp3");
                while (!www.isDone)
                {
                    imgLoadClip.fillAmount = www.progress;
                    yield return new WaitForEndOfFrame();
                }

                if (www.error != null)
                {
                    print(www.error);
                    imgLoadClip.fillAmount = 0;
                    www.Dispose();
                    yield break;
                }
            }
            else
            {
                www = new WWW(GameManager.addr + temp.onlineMusik.Path + temp.name + ".mp3");
                while (!www.isDone)
                {
                    imgLoadClip.fillAmount = www.progress;
                    yield return new WaitForEndOfFrame();
                }

                if (www.error != null)
                {
                    print(www.error);
                    imgLoadClip.fillAmount = 0;
                    www.Dispose();
                    yield break;
                }

                File.WriteAllBytes(Application.persistentDataPath + "/" + temp.name + ".mp3", www.bytes);
            }
            imgLoadClip.fillAmount = 0;
            // Builds a compressed, non-3D clip from the loaded data and keeps it on the Music, so
            // later plays of this song skip the load.
            temp.clip = www.GetAudioClipCompressed(false);
            www.Dispose();
            temp.clip.name = temp.name;
            Invoke("GoToGamePlay", 2);
        }

        protected void GoToGamePlay()
        {
            GameManager.instance.ChangeScene("Gameplay");
        }

        /// <summary>
        /// Appending "/_" makes GetDirectoryName return the normalized data folder itself. For
        /// example, a path ending in "/sub/song.mp3" yields ".../sub" and fails the match, while
        /// one ending in "/song.mp3" passes.
        /// </summary>
        private static bool IsInDataFolder(string localPath)
        {
            string expected = Path.GetDirectoryName(Path.GetFullPath(Application.persistentDataPath + "/_"));
            string actual = Path.GetDirectoryName(Path.GetFullPath(localPath));
            return string.Equals(expected, actual);
        }

        IEnumerator WaitForBonusDiamond()
        {
            yield return new WaitForEndOfFrame();
            while (AdsManager.instance.rewardInShow)
            {
                yield return null;
            }
            // Pays bonusDiamond only when the ad reported its reward, then refreshes the balance
            // and bonus labels.
            if (AdsManager.instance.rewardGet)
            {
                GameManager.instance.AddDiamond(GameManager.instance.bonusDiamond);
                txtDiamondHave.text = GameManager.instance.diamond.ToString();
                for (int i = 0; i < txtDiamondBonus.Length; i++)
                {
                    txtDiamondBonus[i].text = "+" + GameManager.instance.bonusDiamond;
                }
            }
        }

        public void RateUs()
        {
            // Opens the store page built from the app's own identifier.
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }

        private void Update()
        {
            // Escape, which is also the Android back button, quits only while the main menu panel
            // is visible; elsewhere this check does nothing.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (uiMainMenu.isVisible)
                {
                    Application.Quit();
                }
            }
        }
    }
}

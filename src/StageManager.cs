/*
 * Runs one play session. It picks a background, waits for the first tap, then tracks score, stars,
 * diamonds and level settings taken from the selected music, and moves a shared color along a
 * gradient. Other components read waiting, GetSpeed, colorNow and the chance values every frame,
 * so waiting works as the pause switch for the whole stage. On a miss, a three-second prompt
 * offers to continue by paying diamonds or watching a rewarded ad. Continuing rebuilds the tiles
 * and the player and waits for a tap. Otherwise GameOver saves the results and shows the game-over
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using DoozyUI;

namespace Evsanor {
    public class StageManager : MonoBehaviour {
        /// <summary>
        /// Assigned in Start rather than Awake. Readers in this code touch it from Update, from
        /// triggers, or after waiting a frame.
        /// </summary>
        public static StageManager instance;
        [Header("Gameplay")]
        public Gradient gradient;
        /// <summary>
        /// Seconds for one pass through the gradient: with 100, colorRatio gains 0.01 per second.
        /// </summary>
        public float colorSpeed = 100f;
        public float baseSpeed;
        public AudioClip diamondGetClip;
        public AudioClip starGetClip;
        public GameObject tutorial;
        public TMP_Text txtScore;

        public List<BackgroundController> listBackground = new List<BackgroundController>();
        public float multiplier { get; protected set; }
        public float chanceLong { get; protected set; }
        public float chanceMoving { get; protected set; }
        public float chanceDiamond { get; protected set; }
        public int diamondGet { get; protected set; }
        public int starGet { get; protected set; }
        public int nextStar { get; protected set; }
        public int levelNow { get; protected set; }
        public int nextLevel { get; protected set; }
        public Music music;
        public TilesPooler pooler { get; protected set; }
        public BackgroundController bgCtrl { get; protected set; }
        protected PlayerController player;
        /// <summary>
        /// True before the first tap, during the continue prompt and until the tap after a
        /// continue. Movement, color change and player height all stop while it is set.
        /// </summary>
        public bool waiting { get; protected set; }
        protected float colorRatio;
        public Color colorNow { get; protected set; }
        protected AudioSource audio;
        protected int score;

        [Header("UI")]
        public UIElement uiGameover;
        public UIElement uiContinue;
        public UIElement uiLoading;
        public TMP_Text txtMusicName, txtLastScore, txtDiamondGet,
            txtContinueMusic, txtContinueDiamond, txtContinueCountdown;
        public GameObject[] imgStars;

        /// <summary>
        /// The setter completes and rewinds the score tween before replaying it, so quick
        /// increments restart the pulse instead of stacking. The ++ in TilesController runs this
        /// setter once.
        /// </summary>
        public int SCORE {
            get {
                return score;
            }
            set {
                DOTweenAnimation anim = txtScore.GetComponent<DOTweenAnimation>();
                anim.DOComplete();
                anim.DORewind();
                score = value;
                txtScore.text = score.ToString();
                anim.DOPlay();
            }
        }

        void Awake() {
            waiting = true;
            score = 0;
            pooler = FindObjectOfType<TilesPooler>();
            player = FindObjectOfType<PlayerController>();
            audio = GetComponent<AudioSource>();
            // The int overload of Random.Range excludes its maximum, so any index from 0 to Count
            // - 1 can be picked. The list must not be empty.
            bgCtrl = listBackground[Random.Range(0, listBackground.Count)];
            bgCtrl.gameObject.SetActive(true);
            // Keeps the inspector-assigned music unless GameManager holds a selection.
            if (GameManager.instance.selectedMusic) {
                music = GameManager.instance.selectedMusic;
            }
        }

        // Use this for initialization
        IEnumerator Start() {
            colorRatio = Random.Range(0f, 1f);
            // The color starts at a random point on the gradient, so each session begins with a
            // different tint.
            colorNow = gradient.Evaluate(colorRatio);
            instance = this;

            yield return new WaitForEndOfFrame();
            uiLoading.Hide();

            // wait start
            while (waiting) {
                if (Input.GetMouseButtonDown(0)) {
                    StartGame();
                }
                yield return null;
            }

            GameManager.instance.totalPlay++;
            PlayerPrefs.SetInt("TOTAL PLAY", GameManager.instance.totalPlay);
        }

        /// <summary>
        /// Pauses the stage for a continue: audio stops, the tutorial shows, and WaitContinue
        /// resumes on the next tap.
        /// </summary>
        public void Reset() {
            waiting = true;
            audio.Pause();
            tutorial.SetActive(true);
            StartCoroutine("WaitContinue");
        }

        IEnumerator WaitContinue() {
            while (waiting) {
                if (Input.GetMouseButtonDown(0)) {
                    waiting = false;
                    audio.Play();
                    tutorial.SetActive(false);
                    // Targets the front tile of the queue that TilesPooler.Reset rebuilt.
                    SetNextTiles();
                }
                yield return null;
            }
        }

        public void StartGame() {
            waiting = false;
            baseSpeed = music.baseSpeed;
            audio.clip = music.clip;
            audio.Play();
            diamondGet = 0;
            starGet = 0;
            levelNow = 0;
            tutorial.SetActive(false);
            // Level values must be loaded before the first tile is targeted, because spawning
            // reads the chance values and the star and level targets.
            SetLevel();
            SetNextTiles();
        }

        /// <summary>
        /// Reads the settings of level levelNow and the tile number of the next star. When every
        /// entry of starScore is earned, such as starGet 3 with three entries, nextStar falls back
        /// to 1. Pitch follows the multiplier as a percent, so 20 gives pitch 1.2.
        /// </summary>
        public void SetLevel() {
            if (starGet < music.starScore.Length) {
                nextStar = music.starScore[starGet];
            } else {
                nextStar = 1;
            }
            nextLevel = music.levels[levelNow].nextScore;
            multiplier = music.levels[levelNow].multiplier;
            chanceLong = music.levels[levelNow].chanceLong;
            chanceMoving = music.levels[levelNow].chanceMoving;
            chanceDiamond = music.levels[levelNow].chanceDiamond;
            audio.pitch = 1f + (multiplier / 100);
        }

        /// <summary>
        /// At the last level nothing changes; GetNextMultiplier reports this as infinite mode.
        /// </summary>
        public void SetNextLevel() {
            if (levelNow + 1 < music.levels.Length) {
                levelNow++;
                SetLevel();
            }
        }

        public void GetStar() {
            starGet++;
            // Raising starGet before SetLevel moves nextStar to the following entry; the level
            // values are re-read unchanged.
            SetLevel();
            audio.PlayOneShot(starGetClip);
        }

        public void GetDiamond() {
            diamondGet++;
            audio.PlayOneShot(diamondGetClip);
        }

        public void Lose() {
            StartCoroutine("ShowContinue");
        }

        /// <summary>
        /// Sets waiting at once so tiles and ball freeze. After half a second it shows the prompt
        /// and counts 3, 2, 1 at one-second steps, then ends the game. Both continue methods stop
        /// it by name, which works because Lose starts it by name.
        /// </summary>
        protected IEnumerator ShowContinue() {
            waiting = true;
            yield return new WaitForSeconds(0.5f);
            txtContinueMusic.text = music.name;
            txtContinueDiamond.text = GameManager.instance.continueDiamond.ToString();
            uiContinue.Show();

            yield return new WaitForEndOfFrame();
            int count = 3;
            DOTweenAnimation anim = txtContinueCountdown.GetComponent<DOTweenAnimation>();
            while (count > 0) {
                txtContinueCountdown.text = count.ToString();
                anim.DOComplete();
                anim.DORewind();
                yield return new WaitForSeconds(1f);
                count--;
                anim.DOPlay();
            }

            if (count < 1) {
                GameOver();
            }
        }

        /// <summary>
        /// When diamonds are short, nothing happens and the countdown keeps running.
        /// </summary>
        public void ContinueDiamond() {
            if (GameManager.instance.diamond >= GameManager.instance.continueDiamond) {
                StopCoroutine("ShowContinue");
                GameManager.instance.AddDiamond(-GameManager.instance.continueDiamond);
                ContinueGame();
            }
        }

        public void ContinueWatchAds() {
            // When ShowReward returns false, because no ad is loaded or ads are removed, the
            // countdown keeps running.
            if (AdsManager.instance.ShowReward()) {
                StopCoroutine("ShowContinue");
                StartCoroutine("WaitContinueAds");
            }
        }

        /// <summary>
        /// Waits until the ad closes; with no reward the countdown has already been stopped, so
        /// the game ends here.
        /// </summary>
        IEnumerator WaitContinueAds() {
            while (AdsManager.instance.rewardInShow) {
                yield return null;
            }

            if (AdsManager.instance.rewardGet) {
                ContinueGame();
            } else {
                GameOver();
            }
        }

        /// <summary>
        /// Order matters here: the pool is rebuilt and the player placed before Reset waits for the
        /// tap that calls SetNextTiles.
        /// </summary>
        protected void ContinueGame() {
            uiContinue.Hide();
            pooler.Reset();
            player.Reset();
            Reset();
        }

        /// <summary>
        /// Adds the session's diamonds to the total and stores stars and high score under keys
        /// built from the music name, such as STAR_ followed by that name. It then fills the
        /// summary and shows one star image per star earned.
        /// </summary>
        protected void GameOver() {
            AdsManager.instance.ShowCountInterstitial();
            audio.pitch = 1f;
            uiContinue.Hide();

            GameManager.instance.AddDiamond(diamondGet);
            music.STAR = starGet;
            music.HIGHSCORE = score;
            PlayerPrefs.SetInt("STAR_" + music.name, music.STAR);
            PlayerPrefs.SetInt("HIGHSCORE_" + music.name, music.HIGHSCORE);

            // The diamond line appears only when at least one diamond was collected, as +3 for
            // three.
            if (diamondGet > 0) {
                txtDiamondGet.transform.parent.gameObject.SetActive(true);
                txtDiamondGet.text = "+" + diamondGet;
            } else {
                txtDiamondGet.transform.parent.gameObject.SetActive(false);
            }

            txtMusicName.text = music.name;
            txtLastScore.text = score.ToString();

            for (int i = 0; i < imgStars.Length; i++) {
                imgStars[i].SetActive(false);
            }

            // imgStars needs at least starGet entries.
            for (int i = 0; i < starGet; i++) {
                imgStars[i].SetActive(true);
            }
            GameManager.instance.CekAchievement(score);
            uiGameover.Show();
        }

        public void BackToHome() {
            GameManager.instance.ChangeScene(0);
        }

        public void RestartGame() {
            GameManager.instance.Restart();
        }

        public void Share() {
            GameManager.instance.Share();
        }

        /// <summary>
        /// Each call dequeues a tile. GetNextTiles dequeues too, so every call of either method
        /// uses up one tile.
        /// </summary>
        public void SetNextTiles() {
            player.SetTarget(pooler.GetNextiles().transform);
        }

        public Transform GetNextTiles() {
            return pooler.GetNextiles().transform;
        }

        // Update is called once per frame
        void Update() {
            if (waiting) {
                return;
            }

            // With colorSpeed 100, the ratio climbs 0.01 per second. Past 1 it jumps back to 0, so
            // the color wraps to the gradient start.
            colorRatio += Time.deltaTime / colorSpeed;
            if (colorRatio > 1f) {
                colorRatio = 0f;
            }
            colorNow = gradient.Evaluate(colorRatio);
        }

        /// <summary>
        /// Label for the tile that triggers the next level: the coming level's multiplier with a
        /// percent sign, or the infinite mode text at the last level.
        /// </summary>
        public string GetNextMultiplier {
            get {
                if (levelNow + 1 < music.levels.Length) {
                    return music.levels[levelNow + 1].multiplier + "%";
                }
                return "Enter Infinite Mode";
            }
        }

        /// <summary>
        /// Distance per frame: baseSpeed raised by multiplier percent, times deltaTime. With
        /// baseSpeed 10, multiplier 20 and deltaTime 0.02, that is (10 + 2) × 0.02 = 0.24 units.
        /// </summary>
        public float GetSpeed {
            get {
                return (baseSpeed + (multiplier * baseSpeed / 100f)) * Time.deltaTime;
            }
        }
    }
}

using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using MK.Glow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evsanor
{
    /// <summary>
    /// The start: builds the game's two scenes, the main menu (0) and "Gameplay" (1), from the
    /// real classes with their fields wired as the scenes hold them. Art is blank placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Scene builds run while EnginePlayer.building is set, so no Awake runs until the whole
        /// scene is made; every field wired here is in place before any script's Awake.
        /// </summary>
        public static void MainMenu()
        {
            // One Levels array is shared by every song, onlineMusic included, so a change to one
            // song's levels shows in all of them.
            Music.Level[] levels = Levels();
            GameManager game = Make("GameManager").AddComponent<GameManager>();
            game.balls = new[]
            {
                new Ball { material = Asset<Material>("White"), uiSprite = Asset<Sprite>("Ball"), uiTint = new Color(1, 1, 1), isLock = false, price = 0 },
                new Ball { material = Asset<Material>("Gold"), uiSprite = Asset<Sprite>("Ball"), uiTint = new Color(1, 0.8f, 0), isLock = true, price = 50 },
                new Ball { material = Asset<Material>("Neon"), uiSprite = Asset<Sprite>("Ball"), uiTint = new Color(0, 1, 0.6f), isLock = true, price = -1 }
            };
            game.achievements = new[]
            {
                new Achievement { name = "First Game", prize = 10, scoreTarget = 0, totalPlay = 1 },
                new Achievement { name = "Score 30", prize = 50, scoreTarget = 30, totalPlay = 0 }
            };
            game.musics = new List<Music>
            {
                Song("Sunrise", levels, false, false, 0),
                Song("Midnight", levels, true, false, 30),
                Song("Skyline", levels, true, true, 0)
            };
            // Built with the shared levels, then cleared to have no clip, where Song would
            // otherwise give it a placeholder clip.
            game.onlineMusic = Song(null, levels, false, false, 0);
            game.onlineMusic.clip = null;

            AdsManager ads = Make("AdsManager").AddComponent<AdsManager>();
            ads.isOnlineAds = true;
            ads.adsURL = "http://ads.example/Ads.txt";

            GameObject menuObject = Make("MainMenuManager");
            menuObject.AddComponent<AudioSource>();
            MainMenuManager menu = menuObject.AddComponent<MainMenuManager>();
            Transform canvas = Make("Canvas").transform;
            // Hidden panels are made inactive, so their scripts get no Awake until the panel is
            // activated.
            menu.uiMainMenu = Panel("MainMenuPanel", canvas, true);
            menu.uiLoading = Panel("LoadingPanel", canvas, false);
            menu.uiGetDiamond = Panel("GetDiamondPanel", canvas, false);
            Transform main = menu.uiMainMenu.transform;
            menu.txtTittleSong = Text("Title", main);
            menu.txtDiamondHave = Text("Diamonds", main);
            // Two texts with the same name, one in each panel, both held in this field.
            menu.txtDiamondBonus = new[] { Text("Bonus", main), Text("Bonus", menu.uiGetDiamond.transform) };
            menu.txtLoading = Text("LoadingText", menu.uiLoading.transform);
            menu.imgLoadClip = Make("LoadBar", menu.uiLoading.transform).AddComponent<Image>();

            // Template rows are made inactive: they get no Awake or Update of their own, and since
            // Instantiate copies keep activeSelf, copies start inactive too.
            GameObject song = Make("Song", Make("Songs", main).transform, false);
            menu.prefab = song.AddComponent<SongList>();
            menu.prefab.txtTittle = Text("SongTitle", song.transform);
            menu.prefab.txtHighscore = Text("HighScore", song.transform);
            // Price is the parent of the DiamondPrice text made next, as objPlay[2].
            menu.prefab.objPlay = new[] { Make("Play", song.transform), Make("WatchAd", song.transform), Make("Price", song.transform) };
            menu.prefab.txtDiamondPrice = Text("DiamondPrice", menu.prefab.objPlay[2].transform);
            menu.prefab.stars = new[] { Make("Star", song.transform), Make("Star", song.transform), Make("Star", song.transform) };

            GameObject ball = Make("Ball", Make("Balls", main).transform, false);
            menu.prefabBall = ball.AddComponent<BallSelection>();
            menu.prefabBall.imgBall = ball.AddComponent<Image>();
            menu.prefabBall.selected = Make("Selected", ball.transform);
            menu.prefabBall.lockInfo = Make("Lock", ball.transform);
            menu.buttBuyBall = Make("BuyBall", main);
            menu.txtPrice = Text("BallPrice", menu.buttBuyBall.transform);
            menu.buttWatchAdsBall = Make("WatchAdBall", main);

            GameObject achievement = Make("Achievement", Make("Achievements", main).transform, false);
            menu.prefabAchievement = achievement.AddComponent<AchievementList>();
            menu.prefabAchievement.imgBase = achievement.AddComponent<Image>();
            menu.prefabAchievement.txtName = Text("Name", achievement.transform);
            menu.prefabAchievement.txtPrize = Text("Prize", achievement.transform);
            menu.prefabAchievement.imgLock = Make("Lock", achievement.transform).AddComponent<Image>();
            menu.prefabAchievement.spriteLock = new[] { Asset<Sprite>("Locked"), Asset<Sprite>("Ready") };
            menu.prefabAchievement.spriteImg = new[] { Asset<Sprite>("Base"), Asset<Sprite>("BaseReady"), Asset<Sprite>("BaseDone") };
            menu.achievementInfo = Make("AchievementReady", main);

            Panel("ConsentPanel", canvas, true).gameObject.AddComponent<GDPR>();
            RandomSprite background = Make("Background", canvas).AddComponent<RandomSprite>();
            background.gameObject.AddComponent<Image>();
            background.sprites = new[] { Asset<Sprite>("Pattern1"), Asset<Sprite>("Pattern2") };
            background.gradient = Colors();
        }

        public static void Gameplay()
        {
            GameObject stageObject = Make("StageManager");
            stageObject.AddComponent<AudioSource>();
            StageManager stage = stageObject.AddComponent<StageManager>();
            stage.gradient = Colors();
            stage.colorSpeed = 20f;
            stage.baseSpeed = 6f;
            stage.diamondGetClip = Asset<AudioClip>("Diamond");
            stage.starGetClip = Asset<AudioClip>("Star");
            Transform canvas = Make("Canvas").transform;
            stage.tutorial = Make("Tutorial", canvas);
            stage.txtScore = Text("Score", canvas);
            stage.txtScore.gameObject.AddComponent<DOTweenAnimation>();
            stage.uiLoading = Panel("LoadingPanel", canvas, true);
            stage.uiContinue = Panel("ContinuePanel", canvas, false);
            stage.uiGameover = Panel("GameOverPanel", canvas, false);
            stage.txtContinueMusic = Text("ContinueMusic", stage.uiContinue.transform);
            stage.txtContinueDiamond = Text("ContinueDiamond", stage.uiContinue.transform);
            stage.txtContinueCountdown = Text("Countdown", stage.uiContinue.transform);
            stage.txtContinueCountdown.gameObject.AddComponent<DOTweenAnimation>();
            Transform over = stage.uiGameover.transform;
            stage.txtMusicName = Text("MusicName", over);
            stage.txtLastScore = Text("LastScore", over);
            stage.txtDiamondGet = Text("DiamondGet", Make("DiamondGetGroup", over).transform);
            stage.imgStars = new GameObject[3];
            for (int i = 0; i < stage.imgStars.Length; i++)
            {
                stage.imgStars[i] = Make("StarImage", over);
                stage.imgStars[i].AddComponent<Image>();
            }
            for (int i = 0; i < 2; i++)
            {
                // Both backgrounds are inactive roots with no parent, so the scene load's Awake
                // pass skips them.
                BackgroundController background = Make("Background" + i, null, false).AddComponent<BackgroundController>();
                background.movingSprite = Asset<Sprite>("Moving" + i);
                stage.listBackground.Add(background);
            }

            GameObject tile = Make("Tile", Make("Tiles").transform);
            tile.tag = "Tiles";
            // Pickups sit 0.6 above the tile: -4.1 + 0.6 = -3.5, the ball's start height and its
            // minY.
            tile.transform.position = new Vector3(0, -4.1f, -2f);
            tile.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 1f);
            TilesController tiles = tile.AddComponent<TilesController>();
            tiles.bouncyEffect = Make("Bouncy", tile.transform);
            tiles.bouncyEffect.AddComponent<DOTweenAnimation>();
            tiles.touchEffect = Make("Touch", tile.transform, false);
            tiles.touchEffect.AddComponent<DOTweenAnimation>();
            tiles.diamond = Pickup<DiamondHandler>("Diamond", tile.transform).gameObject;
            tiles.diamond.GetComponent<DiamondHandler>().particle = Make("Particle", tiles.diamond.transform).AddComponent<ParticleSystem>();
            tiles.stars = new[] { Pickup<StarHandler>("Star", tile.transform).gameObject, Pickup<StarHandler>("Star", tile.transform).gameObject, Pickup<StarHandler>("Star", tile.transform).gameObject };
            tiles.txtRatio = Text("Ratio", tile.transform);
            tiles.txtRatio.gameObject.SetActive(false);
            TilesPooler pooler = Make("TilesPooler").AddComponent<TilesPooler>();
            pooler.prefabs = tiles;
            pooler.spawnZ = 20f;
            pooler.minDistance = 4f;
            pooler.maxDistance = 6f;

            GameObject ball = Make("Ball");
            ball.tag = "Player";
            ball.transform.position = new Vector3(0, -3.5f, -2f);
            ball.AddComponent<Renderer>();
            // The Rigidbody makes the ball's collider one that is tested against the others for
            // overlaps; being kinematic, the frame loop does not move it by velocity.
            ball.AddComponent<Rigidbody>().isKinematic = true;
            ball.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            PlayerController player = ball.AddComponent<PlayerController>();
            player.minY = -3.5f;
            player.maxY = -1f;

            BackgroundPooler backgrounds = Make("BackgroundPooler").AddComponent<BackgroundPooler>();
            backgrounds.transform.position = new Vector3(0, 2f, 30f);
            backgrounds.delayMin = 1f;
            backgrounds.delayMax = 3f;
            // An inactive root, like the other templates, so only its copies take part in the
            // game.
            backgrounds.prefab = Make("BackgroundPiece", null, false);
            backgrounds.prefab.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
            backgrounds.prefab.AddComponent<AutoHideOnDistance>();
            backgrounds.prefab.AddComponent<ColorChanger>();

            GameObject camera = Make("Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<MKGlow>();
            camera.AddComponent<ColorChanger>();
        }

        /// <summary>
        /// The parent is set before SetActive, so the active state is judged under the parent.
        /// Setting a parent keeps the world position, so a new child stays at the origin, with a
        /// local offset of minus the parent's position.
        /// </summary>
        static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// A placeholder asset: a new object that carries only the name.
        /// </summary>
        static T Asset<T>(string name) where T : Object, new()
        {
            return new T { name = name };
        }

        static TMP_Text Text(string name, Transform parent)
        {
            return Make(name, parent).AddComponent<TMP_Text>();
        }

        static UIElement Panel(string name, Transform parent, bool visible)
        {
            return Make(name, parent, visible).AddComponent<UIElement>();
        }

        static T Pickup<T>(string name, Transform tile) where T : MonoBehaviour, new()
        {
            GameObject go = Make(name, tile, false);
            // Set after parenting: the position setter stores the offset from the tile, 0.6 up, so
            // the pickup moves with the tile.
            go.transform.position = tile.position + new Vector3(0, 0.6f, 0);
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            return go.AddComponent<T>();
        }

        static Gradient Colors()
        {
            // The first and last keys are the same colour, so the gradient ends where it begins.
            return new Gradient { colorKeys = new[] { new GradientColorKey(new Color(1, 0.2f, 0.4f), 0), new GradientColorKey(new Color(0.2f, 0.6f, 1), 0.5f), new GradientColorKey(new Color(1, 0.2f, 0.4f), 1) } };
        }

        static Music.Level[] Levels()
        {
            return new[]
            {
                new Music.Level { multiplier = 0, chanceLong = 20, chanceMoving = 20, chanceDiamond = 20, nextScore = 15 },
                new Music.Level { multiplier = 20, chanceLong = 30, chanceMoving = 40, chanceDiamond = 25, nextScore = 30 },
                new Music.Level { multiplier = 40, chanceLong = 40, chanceMoving = 60, chanceDiamond = 30, nextScore = 45 }
            };
        }

        static Music Song(string name, Music.Level[] levels, bool locked, bool byAd, int price)
        {
            return new Music { name = name, clip = Asset<AudioClip>(name), baseSpeed = 8f, starScore = new[] { 10, 20, 30 }, levels = levels, isLock = locked, unlockAds = byAd, unlockDiamond = price };
        }
    }
}

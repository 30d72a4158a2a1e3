/*
 * Drives one tile. It moves toward negative z at the stage speed, optionally sweeping sideways
 * between the pooler's x limits, and deactivates below z -8 so TilesPooler can reuse it. Setup
 * clears the star, diamond and label markers before the pooler turns one on. Touch adds a point
 * and plays the effects, and a tile marked by SetRatioSpeed also moves the stage to its next
 * level.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Evsanor {
    public class TilesController : MonoBehaviour {
        public GameObject bouncyEffect;
        public GameObject touchEffect;
        public GameObject diamond;
        public GameObject[] stars;
        public TMP_Text txtRatio;
        protected DOTweenAnimation bouncyTween, touchTween;
        protected bool isMoving;
        protected bool toLeft;
        protected bool setNextLevel = false;

        /// <summary>
        /// Caches the tweens that Touch plays and Update rewinds on every reuse.
        /// </summary>
        private void Awake() {
            bouncyTween = bouncyEffect.GetComponent<DOTweenAnimation>();
            touchTween = touchEffect.GetComponent<DOTweenAnimation>();
        }

        /// <summary>
        /// Random.Range(0, 100) yields 0 to 99, so below 50 is an even chance of starting leftward.
        /// Non-moving tiles keep their old toLeft, which Update ignores.
        /// </summary>
        public void Setup(bool isMove = false) {
            isMoving = isMove;

            if (isMoving) {
                toLeft = Random.Range(0, 100) < 50;
            }

            diamond.SetActive(false);
            txtRatio.gameObject.SetActive(false);
            for (int i = 0; i < stars.Length; i++) {
                stars[i].SetActive(false);
            }

            setNextLevel = false;
            touchEffect.SetActive(false);
            gameObject.SetActive(true);
        }

        public void SetRatioSpeed(string ratio) {
            txtRatio.text = ratio;
            txtRatio.gameObject.SetActive(true);
            // Only this label triggers a level change on touch; the high score label does not.
            setNextLevel = true;
        }

        public void SetHighScore() {
            txtRatio.text = "New High Score";
            txtRatio.gameObject.SetActive(true);
        }

        /// <summary>
        /// The index is the stage's starGet at spawn time, so stars must hold that many entries
        /// plus one.
        /// </summary>
        public void SetStar(int star) {
            stars[star].SetActive(true);
        }

        public void SetDiamond() {
            diamond.SetActive(true);
        }

        public void Touch() {
            StageManager.instance.SCORE++;
            touchEffect.SetActive(true);
            touchTween.DOPlay();
            bouncyTween.DOPlay();
            
            if (setNextLevel) {
                StageManager.instance.SetNextLevel();
            }
        }

        // Update is called once per frame
        void Update() {
            if (StageManager.instance.waiting) {
                return;
            }

            Vector3 pos = transform.position;
            pos.z -= StageManager.instance.GetSpeed;
            // Each sideways step is half the forward step. The direction flips once a limit is
            // passed, so a tile can end up one step beyond a limit.
            if (isMoving) {
                if (toLeft) {
                    pos.x -= StageManager.instance.GetSpeed / 2f;
                    if (pos.x < StageManager.instance.pooler.minX) {
                        toLeft = false;
                    }
                } else {
                    pos.x += StageManager.instance.GetSpeed / 2f;
                    if (pos.x > StageManager.instance.pooler.maxX) {
                        toLeft = true;
                    }
                }
            }

            transform.position = pos;
            // Completing and rewinding the tweens before deactivating lets a reused tile start
            // from its initial pose.
            if (pos.z < -8f) {
                bouncyTween.DOComplete();
                bouncyTween.DORewind();
                touchTween.DOComplete();
                touchTween.DORewind();
                gameObject.SetActive(false);
            }
        }
    }
}

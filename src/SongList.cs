/*
 * One row in the song list, showing the title, earned stars and high score, with one of three
 * buttons: play, unlock by ad or unlock with diamonds. Either unlock route saves the unlock
 * through GameManager and starts the song right away through ClickPlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Evsanor
{
    public class SongList : MonoBehaviour
    {
        protected Music music;    

        /// <summary>
        /// Indexed by action: 0 play, 1 watch ad, 2 buy with diamonds.
        /// </summary>
        public GameObject[] objPlay;
        public GameObject[] stars;
        public TMP_Text txtTittle;
        public TMP_Text txtHighscore;
        public TMP_Text txtDiamondPrice;

        void Start()
        {
            
        }

        public void Setup(Music msc)
        {
            music = msc;
            txtTittle.text = music.name;
            for (int i = 0; i < stars.Length; i++)
            {
                // Shows one star per star earned: with STAR at 2 and three star objects, the first
                // two show.
                if(i < music.STAR)
                {
                    stars[i].SetActive(true);
                }
                else
                {
                    stars[i].SetActive(false);
                }
            }

            // All buttons are hidden first, so only the one chosen below is left active.
            for (int i = 0; i < objPlay.Length; i++)
            {
                objPlay[i].SetActive(false);
            }

            txtHighscore.text = music.HIGHSCORE.ToString();
            if (music.isLock)
            {
                if (music.unlockAds)
                {
                    objPlay[1].SetActive(true);
                }
                else
                {
                    objPlay[2].SetActive(true);
                    txtDiamondPrice.text = music.unlockDiamond.ToString();
                }
            }
            else
            {
                objPlay[0].SetActive(true);
            }
            this.gameObject.SetActive(true);
        }

        public void ClickPlay()
        {
            // Saves the choice first, because MainMenuManager.ClickPlay reads selectedMusic to
            // decide whether it must load the clip.
            GameManager.instance.SetMusic(music);
            MainMenuManager.instance.ClickPlay();
        }

        public void ClickWatchAds()
        {
            if (AdsManager.instance.ShowReward())
            {
                StartCoroutine("OpenMusic");
            }
        }

        public void ClickBuyDiamond()
        {
            // Without enough diamonds, this opens the get-diamond panel instead of unlocking.
            if(GameManager.instance.diamond >= music.unlockDiamond)
            {
                GameManager.instance.AddDiamond(-music.unlockDiamond);
                GameManager.instance.UnlockMusic(music);
                ClickPlay();
            }
            else
            {
                MainMenuManager.instance.uiGetDiamond.Show();
            }
        }

        IEnumerator OpenMusic()
        {
            // Waits until the end of the frame, then until the ad stops showing. The song is
            // unlocked and played only if the reward was reported.
            yield return new WaitForEndOfFrame();
            while (AdsManager.instance.rewardInShow)
            {
                yield return null;
            }
            if (AdsManager.instance.rewardGet)
            {
                GameManager.instance.UnlockMusic(music);
                ClickPlay();
            }
        }

        void Update()
        {
            
        }
    }
}

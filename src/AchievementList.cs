/*
 * Shows one achievement row with its name and diamond prize, picking sprites from its state, and
 * lets the player claim a ready prize. A claim goes through GameManager, which marks the
 * achievement done and pays out, and then the row redraws itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evsanor
{
    public class AchievementList : MonoBehaviour
    {
        public TMP_Text txtName;
        public TMP_Text txtPrize;
        public Image imgLock;
        public Image imgBase;

        /// <summary>
        /// Both arrays are indexed by state: 0 for not yet reached and 1 for prize ready; spriteImg
        /// also has 2 for done.
        /// </summary>
        public Sprite[] spriteLock;
        public Sprite[] spriteImg;

        protected Achievement achievement;

        public void Setup(Achievement achieve)
        {
            achievement = achieve;
            txtName.text = achieve.name;
            txtPrize.text = achieve.prize.ToString();
            if (achievement.isDone)
            {
                imgBase.sprite = spriteImg[2];
                imgLock.gameObject.SetActive(false);
            }
            else
            {
                if (achievement.prizeReady)
                {
                    imgBase.sprite = spriteImg[1];
                    imgLock.sprite = spriteLock[1];
                }
                else
                {
                    imgBase.sprite = spriteImg[0];
                    imgLock.sprite = spriteLock[0];
                }
                imgLock.gameObject.SetActive(true);
            }
            this.gameObject.SetActive(true);
        }

        public void ClickMe()
        {
            // Only a ready, unclaimed prize pays out, so clicks after claiming do nothing.
            if(!achievement.isDone && achievement.prizeReady)
            {
                GameManager.instance.AchievementDone(achievement);
                Setup(achievement);
            }
        }
    }
}

/*
 * One tile in the ball picker. A click moves the highlight from the tile in
 * MainMenuManager.tempSelection to this one. For a locked ball it then shows the buy or watch-ad
 * button; for an unlocked ball it makes that ball the saved choice. Other menu code reads
 * tempSelection to know which ball to buy or unlock.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evsanor
{
    public class BallSelection : MonoBehaviour
    {
        public Ball ball { get; protected set; }

        public Image imgBall;
        public GameObject selected;
        public GameObject lockInfo;

        public void Setup(Ball b)
        {
            ball = b;
            imgBall.sprite = ball.uiSprite;
            imgBall.color = ball.uiTint;
            selected.SetActive(false);
            lockInfo.SetActive(ball.isLock);
            this.gameObject.SetActive(true);
        }

        public void ClickMe()
        {
            if (MainMenuManager.instance.tempSelection)
            {
                MainMenuManager.instance.tempSelection.selected.SetActive(false);
            }
            selected.SetActive(true);
            if (ball.isLock)
            {
                // A positive price means the ball costs diamonds. Zero or the default -1 means an
                // ad unlocks it.
                if (ball.price > 0)
                {
                    MainMenuManager.instance.buttBuyBall.SetActive(true);
                    MainMenuManager.instance.buttWatchAdsBall.SetActive(false);
                    MainMenuManager.instance.txtPrice.text = ball.price.ToString();
                }
                else
                {
                    MainMenuManager.instance.buttBuyBall.SetActive(false);
                    MainMenuManager.instance.buttWatchAdsBall.SetActive(true);
                }
            }
            else
            {
                MainMenuManager.instance.buttBuyBall.SetActive(false);
                MainMenuManager.instance.buttWatchAdsBall.SetActive(false);
                GameManager.instance.SetBall(ball);
            }

            // Recorded last so that the next click can clear this tile's highlight.
            MainMenuManager.instance.tempSelection = this;           
        }
    }
}

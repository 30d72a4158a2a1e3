/*
 * Hides the consent panel at start once a stored flag shows the player agreed; Agree stores that
 * flag for later launches.
 */
using UnityEngine;
using DoozyUI;
using UnityEngine.SceneManagement;

namespace Evsanor
{
    public class GDPR : MonoBehaviour
    {
        protected UIElement element;

        void Start()
        {
            element = GetComponent<UIElement>();
            if(PlayerPrefs.GetInt("GDPR") == 1)
            {
                element.Hide(true);
            }
        }

        public void Agree()
        {
            PlayerPrefs.SetInt("GDPR", 1);
        }
    }
}

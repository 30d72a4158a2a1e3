/*
 * On wake, gives its Image a random sprite and a tint from a random point on the gradient.
 * Randomize can be called again to reroll both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evsanor
{
    public class RandomSprite : MonoBehaviour
    {
        public Sprite[] sprites;
        public Gradient gradient;

        protected Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
            Randomize();
        }

        public void Randomize()
        {
            image.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
            image.color = gradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
        }
    }
}

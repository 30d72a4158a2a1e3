using UnityEngine;

namespace Evsanor {
    /// <summary>
    /// Holds the sprite that BackgroundPooler puts on every piece it spawns for this background.
    /// </summary>
    public class BackgroundController : MonoBehaviour {
        public Sprite movingSprite;
        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
        }
    }
}

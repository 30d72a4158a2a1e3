/*
 * Copies the stage's current color each frame to whichever of a sprite renderer, glow effect and
 * camera sit on this object. The sprite keeps the alpha it had at Start. The camera background
 * gets every channel, alpha included, divided by 2.3, so a channel of 0.92 becomes 0.4.
 */
using UnityEngine;
using MK.Glow;

namespace Evsanor {
    public class ColorChanger : MonoBehaviour {
        private SpriteRenderer spriteRenderer;
        private MKGlow glow;
        private Camera camera;
        private float defaultAlpha;

        // Use this for initialization
        void Start() {
            spriteRenderer = GetComponent<SpriteRenderer>();
            glow = GetComponent<MKGlow>();
            camera = GetComponent<Camera>();

            if (spriteRenderer) {
                defaultAlpha = spriteRenderer.color.a;
            }
        }

        // Update is called once per frame
        void Update() {
            if (spriteRenderer) {
                spriteRenderer.color = StageManager.instance.colorNow;
                Color c = spriteRenderer.color;
                c.a = defaultAlpha;
                spriteRenderer.color = c;
            }

            if (glow) {
                glow.GlowTint = StageManager.instance.colorNow;
            }

            if (camera) {
                camera.backgroundColor = StageManager.instance.colorNow / 2.3f;
            }
        }
    }
}

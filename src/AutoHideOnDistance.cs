/*
 * Slides its object toward negative z each frame by the stage's current speed while the stage
 * runs, and deactivates it once z drops below -8 so it can be reused.
 */
using UnityEngine;

namespace Evsanor {
    public class AutoHideOnDistance : MonoBehaviour {
        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
            if (StageManager.instance.waiting) {
                return;
            }

            Vector3 pos = transform.position;
            pos.z -= StageManager.instance.GetSpeed;
            transform.position = pos;
            if (pos.z < -8f) {
                gameObject.SetActive(false);
            }
        }
    }
}

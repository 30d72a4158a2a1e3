/*
 * When an object tagged Player enters the trigger, counts a diamond with the stage and hides this
 * object. The particle effect is first moved here and given this object's parent, so it keeps
 * playing after this object is deactivated.
 */
using UnityEngine;

namespace Evsanor {
    public class DiamondHandler : MonoBehaviour {
        public ParticleSystem particle;

        private void OnTriggerEnter(Collider other) {
            if (other.tag == "Player") {
                StageManager.instance.GetDiamond();
                if (particle) {
                    particle.transform.position = transform.position;
                    particle.transform.parent = transform.parent;
                    particle.Play();
                }
                gameObject.SetActive(false);
            }
        }
    }
}

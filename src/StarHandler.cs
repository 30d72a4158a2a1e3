/*
 * When an object tagged Player enters the trigger, counts a star with the stage and hides this
 * object. The particle effect is moved here and given this object's parent, so it keeps playing
 * after the star is deactivated.
 */
using UnityEngine;

namespace Evsanor {
    public class StarHandler : MonoBehaviour {
        public ParticleSystem particle;

        private void OnTriggerEnter(Collider other) {
            if (other.tag == "Player") {
                StageManager.instance.GetStar();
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

/*
 * Spawns background sprites at random x positions on this object's z, reusing inactive copies of a
 * prefab. Start waits until the stage leaves its waiting state, fills a pool of ten hidden copies
 * that carry the sprite of the stage's chosen background, and then calls Spawn. Spawn reschedules
 * itself with Invoke, so one chain of spawns runs for the object's life.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evsanor {
    public class BackgroundPooler : MonoBehaviour {
        public GameObject prefab;
        public float maxX = 2f;
        public float minX = -2f;
        public float delayMin = 3f;
        public float delayMax = 10f;
        protected List<GameObject> listObj = new List<GameObject>();
        // Use this for initialization
        IEnumerator Start() {
            // Waiting to the end of the frame lets StageManager.Start assign its static instance
            // before it is read here.
            yield return new WaitForEndOfFrame();
            while (StageManager.instance.waiting) {
                yield return null;
            }

            yield return new WaitForEndOfFrame();
            for (int i = 0; i < 10; i++) {
                GameObject temp = Instantiate(prefab, transform);
                temp.GetComponent<SpriteRenderer>().sprite = StageManager.instance.bgCtrl.movingSprite;
                temp.SetActive(false);
                listObj.Add(temp);
            }

            Spawn();
        }

        protected void Spawn() {
            // While the stage pauses nothing spawns, but the Invoke chain goes on, so spawning
            // resumes once the stage runs again.
            if (StageManager.instance.waiting) {
                // Pausing only delays the chain by delayMin; it does not stop it.
                Invoke("Spawn", delayMin);
                return;
            }
            GameObject result = null;
            // The first inactive copy is used. When all are active, a new copy is made and kept,
            // so the pool grows to the largest number ever shown at once.
            for (int i = 0; i < listObj.Count; i++) {
                if (!listObj[i].activeInHierarchy) {
                    result = listObj[i];
                    break;
                }
            }

            if (!result) {
                result = Instantiate(prefab, transform);
                result.GetComponent<SpriteRenderer>().sprite = StageManager.instance.bgCtrl.movingSprite;
                result.SetActive(false);
                listObj.Add(result);
            }

            Vector3 temp = transform.position;
            temp.x = Random.Range(minX, maxX);
            result.transform.position = temp;
            result.SetActive(true);
            // The next spawn comes after a random delay between delayMin and delayMax, such as 3
            // to 10 seconds with the defaults.
            Invoke("Spawn", Random.Range(delayMin, delayMax));
        }

        // Update is called once per frame
        void Update() {

        }
    }
}

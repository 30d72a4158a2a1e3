/*
 * Keeps the queue of tiles the ball will aim for, in spawn order. StarterTiles places
 * totalStarterTiles copies of the scene tile, each minDistance further in z, and queues them.
 * Whenever the newest tile moves below spawnZ, SpawnNextTile reuses an inactive tile or makes one,
 * places it beyond spawnZ, and may mark it with a star, level label, diamond or high score label.
 * counter numbers the tiles, so marks land on the tile whose number matches the stage's target.
 * StageManager takes tiles from the front through GetNextiles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evsanor {
    public class TilesPooler : MonoBehaviour {
        /// <summary>
        /// The scene's own tile is both the template and a pooled tile: it joins listTiles but is
        /// never queued.
        /// </summary>
        public TilesController prefabs;
        public int totalStarterTiles = 6;
        public float maxX = 2f;
        public float minX = -2f;
        public float spawnZ = 23f;
        /// <summary>
        /// Extra z gap beyond spawnZ for each new tile; chanceLong decides when maxDistance is
        /// used.
        /// </summary>
        public float minDistance = 0.1f;
        public float maxDistance = 0.3f;
        protected List<TilesController> listTiles = new List<TilesController>();
        protected Queue<TilesController> queueTiles = new Queue<TilesController>();
        protected TilesController lastTilesSpawn;
        protected int counter;
        protected Vector3 startingPos;

        public TilesController nextTiles { get; protected set; }

        // Use this for initialization
        void Start() {
            StarterTiles();
        }

        protected void StarterTiles() {
            // Counting restarts at zero, so after this method counter equals totalStarterTiles.
            counter = 0;
            TilesController result = null;
            Vector3 pos = prefabs.transform.position;
            startingPos = pos;

            listTiles.Add(prefabs);

            for (int i = 0; i < totalStarterTiles; i++) {
                pos.x = Random.Range(minX, maxX);
                pos.y = prefabs.transform.position.y;
                // Starter tiles step forward by minDistance from the template's z: with z 5 and
                // 0.1, six tiles sit at 5.1 to 5.6.
                pos.z += minDistance;
                result = Instantiate(prefabs, pos, prefabs.transform.rotation, prefabs.transform.parent);
                result.Setup();
                listTiles.Add(result);
                queueTiles.Enqueue(result);
                lastTilesSpawn = result;
                counter++;
            }
        }

        /// <summary>
        /// Hides every pooled tile, restores and shows the template, empties the queue, and
        /// rebuilds the starter row with counter back at zero.
        /// </summary>
        public void Reset() {
            for (int i = 0; i < listTiles.Count; i++) {
                listTiles[i].gameObject.SetActive(false);
            }
            prefabs.transform.position = startingPos;
            prefabs.gameObject.SetActive(true);
            queueTiles.Clear();
            StarterTiles();
        }

        public void SpawnNextTile() {
            TilesController result = null;
            // Raised before the marks are checked, so after six starter tiles the first spawned
            // tile is number 7.
            counter++;
            for (int i = 0; i < listTiles.Count; i++) {
                if (!listTiles[i].gameObject.activeInHierarchy) {
                    result = listTiles[i];
                    break;
                }
            }

            if (!result) {
                result = Instantiate(prefabs, prefabs.transform.parent);
                result.Setup();
                listTiles.Add(result);
            }

            Vector3 temp = prefabs.transform.position;
            temp.x = Random.Range(minX, maxX);
            temp.z = spawnZ;
            // chanceLong is a percent. Rolls of 0 to 99 above it give the short gap, so with
            // chanceLong 30 the 31 rolls from 0 to 30 give the long gap.
            temp.z += Random.Range(0, 100) > StageManager.instance.chanceLong ? minDistance : maxDistance;
            result.transform.position = temp;
            result.Setup(Random.Range(0, 100) < StageManager.instance.chanceMoving);

            // A tile gets at most one mark, in this order of priority. A tile that is both the
            // star and the level target shows only the star, and the diamond roll is skipped.
            if (counter == StageManager.instance.nextStar) {
                result.SetStar(StageManager.instance.starGet);
            } else if (counter == StageManager.instance.nextLevel) {
                result.SetRatioSpeed(StageManager.instance.GetNextMultiplier);
            } else if (Random.Range(0, 100) < StageManager.instance.chanceDiamond) {
                result.SetDiamond();
            } else if (StageManager.instance.music.HIGHSCORE > 0 && counter == StageManager.instance.music.HIGHSCORE) {
                result.SetHighScore();
            }

            queueTiles.Enqueue(result);
            lastTilesSpawn = result;
        }

        /// <summary>
        /// Dequeue on an empty Queue throws InvalidOperationException.
        /// </summary>
        public TilesController GetNextiles() {
            nextTiles = queueTiles.Dequeue();
            return nextTiles;
        }

        // Update is called once per frame
        void Update() {
            // Only the newest tile is checked, so at most one tile spawns per frame. The next
            // spawn waits until that tile has moved back below spawnZ.
            if (lastTilesSpawn.transform.position.z < spawnZ) {
                SpawnNextTile();
            }
        }
    }
}

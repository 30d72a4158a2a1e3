/*
 * Moves the ball sideways by mouse drag and lifts it in an arc toward the current target tile,
 * then detects the landing or a miss. SetTarget, called by the stage for each new tile, records
 * the tile's start z and the midpoint between that z and the ball. MovementCalculation raises y
 * from minY to maxY until the tile reaches that midpoint, then lowers it back to minY as the tile
 * reaches the ball. A trigger with the target tile marks the touch and asks the stage for the next
 * tile. A tile that passes more than 2 units beyond the ball untouched makes the stage lose and
 * hands the ball to physics.
 */
using UnityEngine;

namespace Evsanor {
    public class PlayerController : MonoBehaviour {
        public float minY;
        public float maxY;
        public Transform targetObj;
        public float startPos;
        public float middlePos;
        public float distance;
        protected float midY;
        protected float mouseX;
        protected Renderer renderer;
        protected Rigidbody rigidbody;
        protected bool touch;
        protected float rotateSpeed = 0f;
        protected float deltaX = 0f;
        // Use this for initialization
        void Start() {
            renderer = GetComponent<Renderer>();
            rigidbody = GetComponent<Rigidbody>();

            renderer.material = GameManager.instance.selectedBall.material;
        }

        /// <summary>
        /// Puts the ball back at its start point with physics off, ready for the next SetTarget
        /// after a continue.
        /// </summary>
        public void Reset() {
            rigidbody.velocity = Vector3.zero;
            rigidbody.isKinematic = true;
            rotateSpeed = 0f;
            deltaX = 0f;
            transform.position = new Vector3(0, -3.5f, -2f);
        }

        public void SetTarget(Transform target) {
            distance = 0f;
            // -1 marks that the descent start height has not been captured yet. It is filled on
            // the first frame past middlePos.
            midY = -1f;
            targetObj = target;
            startPos = targetObj.position.z;
            // With the ball at z -2 and the tile at 10: startPos is 10 and middlePos is (-12 / 2)
            // + 10 = 4. rotateSpeed is then -120 times baseSpeed.
            middlePos = ((transform.position.z - targetObj.position.z) / 2f) + startPos;
            rotateSpeed = (transform.position.z - targetObj.position.z) * 10f * StageManager.instance.baseSpeed;
        }

        void Update() {
            MovementCalculation();
            RotationCalculation();
        }

        public void MovementCalculation() {
            Vector3 temp = transform.position;
            // On the press frame only the start x is recorded. While dragging, x moves by the
            // pixel change times deltaTime. The new x is applied only if the method reaches its
            // end, so it is dropped while the stage waits; deltaX is kept either way for the
            // rotation.
            if (Input.GetMouseButtonDown(0)) {
                mouseX = Input.mousePosition.x;
            } else if (Input.GetMouseButton(0)) {
                deltaX = Input.mousePosition.x - mouseX;
                temp.x += deltaX * Time.deltaTime;
                mouseX = Input.mousePosition.x;
            } else {
                deltaX = 0f;
            }

            if (StageManager.instance.waiting) {
                return;
            }
            // A non-kinematic body means the ball has already fallen and physics moves it.
            if (!rigidbody.isKinematic) {
                return;
            }

            if (!targetObj) {
                return;
            }

            // Rise phase. With start 10 and middle 4, a tile at z 7 gives distance 1 - 3/6 = 0.5,
            // halfway between minY and maxY.
            if (targetObj.position.z > middlePos) {
                if (touch) {
                    touch = false;
                }
                distance = 1f - ((targetObj.position.z - middlePos) / (startPos - middlePos));
                temp.y = Mathf.Lerp(minY, maxY, distance);
            } else {
                if (midY == -1f) {
                    midY = temp.y;
                }
                // Fall phase. distance goes from 0 when the tile is at middlePos to 1 when it
                // reaches the ball's z, lerping from midY down to minY.
                distance = 1f - ((targetObj.position.z - transform.position.z) / (middlePos - transform.position.z));
                temp.y = Mathf.Lerp(midY, minY, distance);

                // touch is set by the trigger only for the target tile. If the target is more than
                // 2 units past the ball untouched, the ball drops at 10 units per second.
                if (targetObj.position.z < transform.position.z - 2f && !touch) {
                    StageManager.instance.Lose();
                    rigidbody.isKinematic = false;
                    rigidbody.velocity = Vector3.down * 10f;
                    return;
                }
            }
            transform.position = temp;
        }

        public void RotationCalculation() {
            // Spins around x at -rotateSpeed degrees per second. It also spins around z ten times
            // faster, in the sign of the drag, and not at all when the finger is still.
            transform.Rotate(-rotateSpeed * Time.deltaTime, 0, rotateSpeed * 10f * (deltaX == 0 ? 0 : Mathf.Sign(deltaX)) * Time.deltaTime);
        }

        private void OnTriggerEnter(Collider other) {
            if (other.tag == "Tiles" && targetObj) {
                TilesController tiles = other.GetComponent<TilesController>();

                // Only the current target counts; other tiles passing through the trigger are
                // ignored.
                if (tiles && tiles.transform == targetObj.transform) {
                    touch = true;
                    tiles.Touch();
                    StageManager.instance.SetNextTiles();
                }
            }
        }
    }
}

/*
 * Lets the player click a tank to select it and then drag to aim: while the button is held, the
 * arrow sprite stretches from the tank toward the point under the cursor, and on release that
 * point becomes the tank's target. Update handles press, hold and release each frame, passing
 * state between them through isMouseDown, targetSet and lastTargetPoint. UpdateScroll pans the
 * transform sideways by mouse drag, and AngleSigned supplies the arrow's yaw.
 */
using UnityEngine;

public class TGCameraControl : MonoBehaviour
{
        private Vector2 mouseStartPos;

        private Vector2 mouseLastPos;

        private bool isMouseDown;

        private Ray ray;

        private RaycastHit hit;

        public SpriteRenderer sprTargetPoint;

        public SpriteRenderer sprArrow;

        public Transform arrowPoint;

        public Transform targetPoint;

        private Vector3 lastTargetPoint;

        private bool targetSet;

        private TankControl selectedTankControl;

        private void Start()
        {
        }

        private void Update()
        {
                // This branch runs before the press check, so on the press frame isMouseDown still
                // holds the previous frame's false and the arrow stays hidden until the next
                // frame.
                if (isMouseDown)
                {
                        if (selectedTankControl)
                        {
                                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                                if (Physics.Raycast(ray, out hit))
                                {
                                        // v runs from the tank to the hit point; its yaw sets the
                                        // arrow's rotation and its length the arrow's z scale, so
                                        // the arrow grows with distance.
                                        Vector3 v = hit.point - selectedTankControl.transform.position;
                                        // Example: v = (1, 0, 0) gives 90, the Euler yaw that
                                        // faces +x.
                                        float yaw = AngleSigned(v, Vector3.forward, Vector3.down);
                                        sprArrow.enabled = true;
                                        arrowPoint.position = selectedTankControl.transform.position;
                                        arrowPoint.rotation = Quaternion.Euler(0f, yaw, 0f);
                                        arrowPoint.localScale = new Vector3(1f, 1f, v.magnitude);
                                        lastTargetPoint = hit.point;
                                        // Pinned just above y = 0 so the target marker sits at
                                        // ground level whatever surface the ray hit.
                                        lastTargetPoint.y = 0.01f;
                                        targetSet = true;
                                }
                                else
                                {
                                        // A miss clears targetSet, so releasing over empty space
                                        // issues no target.
                                        targetSet = false;
                                }
                        }
                }
                else
                {
                        sprArrow.enabled = false;
                }
                if (Input.GetMouseButtonDown(0))
                {
                        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(ray, out hit))
                        {
                                print(hit.collider.name);
                                // Only a collider tagged "tank" that has a TankControl changes the
                                // selection; a click elsewhere keeps the previously selected tank.
                                if (hit.collider.tag == "tank")
                                {
                                        TankControl tankControl = hit.collider.GetComponent<TankControl>();
                                        if (tankControl)
                                        {
                                                selectedTankControl = tankControl;
                                                tankControl.SetSelected(true);
                                        }
                                }
                                else if (hit.collider.tag == "ground")
                                {
                                }
                        }
                        // Set even when the ray misses, so the hold branch runs from the next
                        // frame on.
                        isMouseDown = true;
                }
                if (Input.GetMouseButtonUp(0))
                {
                        isMouseDown = false;
                        // True only if, on the last held frame with a selected tank, the ray hit
                        // something.
                        if (targetSet)
                        {
                                targetPoint.position = lastTargetPoint;
                                if (selectedTankControl)
                                {
                                        selectedTankControl.SetTarget(lastTargetPoint);
                                }
                                else
                                {
                                        selectedTankControl = null;
                                }
                                targetSet = false;
                        }
                }
        }

        /// <summary>
        /// Pans along world x by the horizontal drag since the previous call, divided by
        /// Screen.dpi: a 96-pixel leftward drag on a 96 dpi screen moves the transform 1 unit
        /// right. It writes the same isMouseDown flag that Update reads.
        /// </summary>
        private void UpdateScroll()
        {
                if (Input.GetMouseButtonDown(0))
                {
                        isMouseDown = true;
                        mouseStartPos = Input.mousePosition;
                        mouseLastPos = mouseStartPos;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                        isMouseDown = false;
                }
                if (isMouseDown)
                {
                        Vector2 drag = mouseLastPos - (Vector2)Input.mousePosition;
                        mouseLastPos = Input.mousePosition;
                        base.transform.position += Vector3.right * drag.x / Screen.dpi;
                }
        }

        /// <summary>
        /// Signed angle in degrees, within ±180, from v1 to v2 around axis n: atan2 of the cross
        /// product's component along n over the dot product, so vector lengths cancel out. With v1
        /// = (1,0,0), v2 = forward and n = down, the cross is (0,-1,0), its dot with n is 1 and the
        /// dot of v1 and v2 is 0, giving 90.
        /// </summary>
        public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
        {
                return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
        }
}

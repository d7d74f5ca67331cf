/*
 * Scales a tank's body with its level and, outside preview mode, keeps it seated on the ground
 * below it each frame. changeSet handles sizing: Awake and OnSpawn call it with 0, it skips a
 * level equal to prevlevel, and boss tanks always get level 0. Update raycasts downward, snaps the
 * height to the hit and eases the tilt toward the surface normal while keeping the tank's own yaw.
 * The two context-menu methods fill the turret, body bounds, fire point and sorting order from the
 * child hierarchy.
 */
using UnityEngine;

public class TankUpgradeSet2 : MonoBehaviour
{
        public bool isBoss;

        public Transform turretTransform;
        public Transform bodyTransform;

        public FirePointSet[] currentFirePoint;

        public Transform thisTransform;

        public Bounds bodyBound;

        public bool isPreview;

        public int sortingLayer;

        private RaycastHit hit;

        /// <summary>
        /// -1 matches no level, so the first changeSet call always applies a scale; OnSpawn passing
        /// 0 again is skipped when the tank is still at level 0.
        /// </summary>
        private int prevlevel = -1;

        private Vector3 temp;

        private void Awake()
        {
                thisTransform = base.transform;
                changeSet(0);
        }

        private void OnSpawn()
        {
                changeSet(0);
        }

        public void SetSkin(int skinidx)
        {
                if (isBoss)
                {
                        return;
                }
        }

        public void changeSet(int level)
        {
                if (isBoss)
                {
                        level = 0;
                }
                if (level == prevlevel)
                {
                        return;
                }
                prevlevel = level;
                if (isPreview)
                {
                        // Preview ignores the configured maximum and grows from 1 at level 0 to 5
                        // at level 49.
                        bodyTransform.localScale = (level / 49f * 4f + 1f) * Vector3.one;
                        return;
                }
                // TANK_SIZE_MAX is a percentage. For example, 300 gives maxScale 3 and growth 2, so level
                // 49 scales to 3. Values at or below 100 clamp the growth to 0, keeping scale 1.
                float maxScale = TankClient3.instance.TANK_SIZE_MAX / 100f;
                float growth = Mathf.Max(maxScale - 1f, 0f);
                // level is not clamped, so levels above 49 scale past maxScale.
                bodyTransform.localScale = (level / 49f * growth + 1f) * Vector3.one;
        }

        [ContextMenu("set sortinglayer")]
        public void setSortingLayer()
        {
                // Writes sortingLayer into sortingOrder, not the sorting layer, of each Renderer
                // found under this object.
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                        renderer.sortingOrder = sortingLayer;
                }
        }

        [ContextMenu("set upgradeset")]
        public void setup()
        {
                // Transform.Find with a plain name looks only at direct children; the lookup falls
                // back to "Cannon", and turretTransform stays null if neither exists.
                turretTransform = base.transform.Find("Turret");
                if (!turretTransform)
                {
                        turretTransform = base.transform.Find("Cannon");
                }
                bodyTransform = base.transform;
                // Reset first so the world-space, axis-aligned renderer bounds are measured in the
                // unrotated pose.
                bodyTransform.localRotation = Quaternion.identity;
                Transform body = base.transform.Find("Body");
                Bounds bounds = body.GetComponent<Renderer>().bounds;
                // Stores the center as an offset from this transform's local position and keeps
                // the world size.
                bodyBound = new Bounds(bounds.center - bodyTransform.localPosition, bounds.size);
                Transform firePointTransform = null;
                // Walks this object and its descendants in hierarchy order and keeps the first one
                // named "FirePoint"; if there is none, the single FirePointSet gets a null trans.
                Transform[] children = GetComponentsInChildren<Transform>();
                foreach (Transform child in children)
                {
                        if (child.gameObject.name == "FirePoint")
                        {
                                firePointTransform = child;
                                break;
                        }
                }
                currentFirePoint = new FirePointSet[1]
                {
                        new FirePointSet
                        {
                                ftype = FireType.NORMAL,
                                trans = firePointTransform
                        }
                };
        }

        private void Update()
        {
                if (isPreview)
                {
                        return;
                }
                // Casts 2 units down from 1 unit above the pivot, so ground within 1 unit above or
                // below it is found; the layer mask 256 limits hits to layer 8.
                if (Physics.Raycast(thisTransform.position + Vector3.up, Vector3.down, out hit, 2f, 256))
                {
                        float y = thisTransform.eulerAngles.y;
                        temp = thisTransform.position;
                        // The tank sits 0.02 above the hit point.
                        temp.y = hit.point.y + 0.02f;
                        thisTransform.position = temp;
                        // Projects forward onto the ground plane by removing its component along
                        // the normal, giving LookRotation a forward on the surface with the normal
                        // as up.
                        temp = thisTransform.forward - Vector3.Dot(thisTransform.forward, hit.normal) * hit.normal;
                        Quaternion rotation = Quaternion.LookRotation(temp, hit.normal);
                        // Lerp by 4 × deltaTime eases the tilt over several frames; at 60 fps each
                        // frame covers about 6.7% of the remaining rotation.
                        rotation = Quaternion.Lerp(thisTransform.rotation, rotation, Time.deltaTime * 4f);
                        temp = rotation.eulerAngles;
                        // Restores the yaw read before the snap, so only pitch and roll follow the
                        // ground.
                        temp.y = y;
                        rotation.eulerAngles = temp;
                        thisTransform.rotation = rotation;
                }
        }
}

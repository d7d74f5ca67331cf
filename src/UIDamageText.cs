/*
 * Floating damage number pinned over a world point. Init parents it to a canvas rectangle, styles
 * it as critical (red, 1.5×) or normal (yellow, 1×), triggers the "fire" animation and returns it
 * to the LeanPool after despawnTimer seconds. LateUpdate projects the world point again each
 * frame, so the text follows camera movement.
 */
using Lean;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDamageText : MonoBehaviour
{
        public TextMeshProUGUI damageText;

        private Vector3 setPos;

        public Animator anim;

        private Camera mainCam;

        public float despawnTimer = 1f;

        public RectTransform thisRectTransform;

        private RectTransform parentRectTransform;

        private void Awake()
        {
                mainCam = TankClient3.instance.gameCam.GetComponentInChildren<Camera>(true);
        }

        public void Init(bool isCritical, string dText, RectTransform parent, Vector3 pos)
        {
                setPos = pos;
                parentRectTransform = parent;
                thisRectTransform.SetParent(parent);
                // Called once here so the text is placed correctly before it first renders.
                LateUpdate();
                if (isCritical)
                {
                        damageText.color = Color.red;
                        thisRectTransform.localScale = Vector3.one * 1.5f;
                }
                else
                {
                        damageText.color = Color.yellow;
                        thisRectTransform.localScale = Vector3.one * 1f;
                }
                damageText.text = dText;
                anim.SetTrigger("fire");
                LeanTween.delayedCall(despawnTimer, delegate
                {
                        LeanPool.Despawn(base.gameObject, 0f);
                });
        }

        private void LateUpdate()
        {
                thisRectTransform.anchoredPosition3D = WorldToCanvasPosition(parentRectTransform, mainCam, setPos);
        }

        /// <summary>
        /// Viewport coordinates (0 to 1) times the canvas size, minus the pivot offset, give a
        /// position relative to the parent's pivot. On a 1920×1080 canvas with a centered pivot,
        /// viewport point (0.75, 0.5) gives (480, 0). The Vector2 return drops z, so
        /// anchoredPosition3D gets z = 0.
        /// </summary>
        private Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
        {
                Vector3 point = camera.WorldToViewportPoint(position);
                point.x *= canvas.sizeDelta.x;
                point.y *= canvas.sizeDelta.y;
                point.x -= canvas.sizeDelta.x * canvas.pivot.x;
                point.y -= canvas.sizeDelta.y * canvas.pivot.y;
                return point;
        }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Feeds a per-Image copy of UVAnimationMat with the sprite's UV rect and animation values.
/// </summary>
public class UGUIUVAnimation : MonoBehaviour
{
        public Image ImageInst;

        public Material UVAnimationMat;

        public Vector2 UVAnimMask;

        public float UVAnimRatio;

        private Vector2 prevUVAnimMask;

        private float prevUVAnimRatio;

        private Vector4 UVRectInfo;

        private Vector4 UVPlayInfo;

        private Material UVAnimationMatCopy;

        private void Start()
        {
                // Distinct u and v values, sorted so the ends give the sprite's rect in the atlas,
                // whatever its vertex count. For example, u in {0.25, 0.5} gives x 0.25 and width
                // z 0.25.
                HashSet<float> hashSet = new HashSet<float>();
                HashSet<float> hashSet2 = new HashSet<float>();
                for (int i = 0; ImageInst.sprite.uv.Length > i; i++)
                {
                        hashSet.Add(ImageInst.sprite.uv[i].x);
                        hashSet2.Add(ImageInst.sprite.uv[i].y);
                }
                List<float> list = new List<float>(hashSet);
                List<float> list2 = new List<float>(hashSet2);
                list.Sort();
                list2.Sort();
                ((Graphic)ImageInst).material = UVAnimationMatCopy = new Material(UVAnimationMat);
                UVRectInfo.x = list[0];
                UVRectInfo.y = list2[0];
                UVRectInfo.z = list[list.Count - 1] - list[0];
                UVRectInfo.w = list2[list2.Count - 1] - list2[0];
                ((Graphic)ImageInst).material.SetVector("_UVRectInfo", UVRectInfo);
                updateMaterialPropeties();
                ((Graphic)ImageInst).SetMaterialDirty();
        }

        private void OnDestroy()
        {
                // The per-Image copy made in Start.
                Destroy(UVAnimationMatCopy);
        }

        private void LateUpdate()
        {
                bool flag = false;
                // The material is only written when the mask or ratio changed since the last
                // frame.
                if (prevUVAnimMask != UVAnimMask)
                {
                        prevUVAnimMask = UVAnimMask;
                        flag |= true;
                }
                if (prevUVAnimRatio != UVAnimRatio)
                {
                        // The clamped ratio is written back so the field itself stays within 0 to
                        // 1.
                        UVAnimRatio = Mathf.Clamp01(UVAnimRatio);
                        prevUVAnimRatio = UVAnimRatio;
                        flag |= true;
                }
                if (flag)
                {
                        updateMaterialPropeties();
                }
        }

        private void updateMaterialPropeties()
        {
                UVPlayInfo.x = UVAnimMask.x;
                UVPlayInfo.y = UVAnimMask.y;
                UVPlayInfo.z = UVAnimRatio;
                // w is unused and always 0.
                UVPlayInfo.w = 0f;
                ((Graphic)ImageInst).material.SetVector("_UVPlayInfo", UVPlayInfo);
        }
}

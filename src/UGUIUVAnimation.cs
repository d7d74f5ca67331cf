/*
 * Gives an Image its own copy of a UV-animation material and feeds it two vectors: the sprite's UV
 * rectangle once in Start, and the mask and ratio whenever LateUpdate sees either change. The copy
 * is destroyed with the component, so the shared material asset is never written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
                // Collecting distinct u and v values and sorting them gives the sprite's UV bounds
                // however many vertices it has; the first and last entries are the minimum and
                // maximum.
                HashSet<float> uSet = new HashSet<float>();
                HashSet<float> vSet = new HashSet<float>();
                for (int i = 0; ImageInst.sprite.uv.Length > i; i++)
                {
                        uSet.Add(ImageInst.sprite.uv[i].x);
                        vSet.Add(ImageInst.sprite.uv[i].y);
                }
                List<float> uValues = new List<float>(uSet);
                List<float> vValues = new List<float>(vSet);
                uValues.Sort();
                vValues.Sort();
                // The copy lets the SetVector calls below change this Image only.
                ImageInst.material = UVAnimationMatCopy = new Material(UVAnimationMat);
                UVRectInfo.x = uValues[0];
                UVRectInfo.y = vValues[0];
                // z and w hold width and height: u values 0.25 and 0.5 give x = 0.25 and z = 0.25.
                UVRectInfo.z = uValues[uValues.Count - 1] - uValues[0];
                UVRectInfo.w = vValues[vValues.Count - 1] - vValues[0];
                ImageInst.material.SetVector("_UVRectInfo", UVRectInfo);
                updateMaterialPropeties();
                ImageInst.SetMaterialDirty();
        }

        private void OnDestroy()
        {
                // The per-Image copy made in Start.
                Destroy(UVAnimationMatCopy);
        }

        private void LateUpdate()
        {
                bool changed = false;
                if (prevUVAnimMask != UVAnimMask)
                {
                        prevUVAnimMask = UVAnimMask;
                        changed |= true;
                }
                if (prevUVAnimRatio != UVAnimRatio)
                {
                        // Clamped to 0..1 before it is stored, so an out-of-range value set from
                        // outside is corrected, and the next frame compares against the clamped
                        // value.
                        UVAnimRatio = Mathf.Clamp01(UVAnimRatio);
                        prevUVAnimRatio = UVAnimRatio;
                        changed |= true;
                }
                if (changed)
                {
                        updateMaterialPropeties();
                }
        }

        private void updateMaterialPropeties()
        {
                UVPlayInfo.x = UVAnimMask.x;
                UVPlayInfo.y = UVAnimMask.y;
                UVPlayInfo.z = UVAnimRatio;
                UVPlayInfo.w = 0f;
                ImageInst.material.SetVector("_UVPlayInfo", UVPlayInfo);
        }
}

/*
 * Holds a projectile's data and a set of target markers, and reports the projectile delay and the
 * positions of as many markers as the projectile type uses. GetCurrentTarget maps the type string
 * to a marker count, UpdateRadius only stores modifyRadius, and SetParticleStartSize scales any
 * transform uniformly.
 */
using System.Collections.Generic;
using TGDataCommon;
using UnityEngine;

public class TargetController : MonoBehaviour
{
        public Transform root;

        public Transform[] targetList;

        public GameObject[] targetRendererList;

        public Animator[] targetAnimator;

        public ProjectileData projectile;

        public float modifyRadius;

        private Color red = new Color(1f, 0f, 0f, 1f);

        private Color black = new Color(0f, 0f, 0f, 0.33f);

        public float GetDelay()
        {
                return projectile.delay;
        }

        public List<Vector2> GetCurrentTarget()
        {
                List<Vector2> list = new List<Vector2>();
                // "single" uses one marker, "double" and "line2" two, "triple" three and "quad"
                // four; any other type returns an empty list. targetList needs at least as many
                // entries as the type uses.
                if (projectile.type == "single")
                {
                        // Each Vector3 position converts implicitly to Vector2, dropping z.
                        list.Add(targetList[0].position);
                }
                else if (projectile.type == "double")
                {
                        list.Add(targetList[0].position);
                        list.Add(targetList[1].position);
                }
                else if (projectile.type == "triple")
                {
                        list.Add(targetList[0].position);
                        list.Add(targetList[1].position);
                        list.Add(targetList[2].position);
                }
                else if (projectile.type == "line2")
                {
                        list.Add(targetList[0].position);
                        list.Add(targetList[1].position);
                }
                else if (projectile.type == "quad")
                {
                        list.Add(targetList[0].position);
                        list.Add(targetList[1].position);
                        list.Add(targetList[2].position);
                        list.Add(targetList[3].position);
                }
                return list;
        }

        public void UpdateRadius(float radius)
        {
                modifyRadius = radius;
        }

        /// <summary>
        /// Sets a uniform scale, so 0.5 gives (0.5, 0.5, 0.5); no particle system setting is
        /// changed.
        /// </summary>
        public static void SetParticleStartSize(Transform particle, float startSize)
        {
                particle.localScale = Vector3.one * startSize;
        }
}

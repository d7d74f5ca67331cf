/*
 * Coroutine that each frame copies the mesh's vertex colors and sets every alpha to 0 or 1.
 * Repeat(time × 10, 2) runs from 0 to 2, and Floor gives 0 for 0.1 s, then 1 for 0.1 s.
 */
using System.Collections;
using UnityEngine;

public class TrackTexAnimator : MonoBehaviour
{
        private IEnumerator __Start()
        {
                MeshFilter mf = GetComponent<MeshFilter>();
                Color[] colors = new Color[mf.mesh.vertexCount];
                while (Application.isPlaying)
                {
                        for (int i = 0; colors.Length > i; i++)
                        {
                                colors[i] = mf.mesh.colors[i];
                                colors[i].a = Mathf.Floor(Mathf.Repeat(Time.time * 10f, 2f));
                        }
                        mf.mesh.colors = colors;
                        yield return 0;
                }
        }
}

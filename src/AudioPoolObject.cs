/*
 * Plays one clip at a position and hands this object back to the "audio" pool once playback ends.
 */
using UnityEngine;

public class AudioPoolObject : MonoBehaviour
{
    public AudioSource audioSource;

    private Transform thisTransform;
    private GameObject thisGameObject;

    private void Awake()
    {
        thisTransform = base.transform;
        thisGameObject = base.gameObject;
    }

    public void Spawn(Vector3 position, AudioClip clip)
    {
        thisTransform.position = position;
        audioSource.clip = clip;
        audioSource.Play();
        // Enabling the component turns on Update polling; it stays disabled while idle in the
        // pool.
        base.enabled = true;
    }

    /// <summary>
    /// Disabling before the despawn stops further polls on this object.
    /// </summary>
    private void Update()
    {
        //플레이가 끝났으면
        if (!audioSource.isPlaying)
        {
            //비활성 후 풀에 반납
            base.enabled = false;
            PrefabPreloader.preload_pooler["audio"].FastDespawn(thisGameObject, 0f); //Pool방식으로 전환.
        }
    }
}

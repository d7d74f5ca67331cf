/*
 * On spawn, plays its clip in 3D at the object's position.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
	public int audioID;

	Transform thisTransform;
	void Awake()
	{
		this.thisTransform = transform;
	}
	
	public void OnSpawn()
	{
		SoundManager.Instance.PlaySFX3D(thisTransform.position,audioID);
	}
}

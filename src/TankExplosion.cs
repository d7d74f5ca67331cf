/*
 * When spawned from the pool, places a randomly yawed explosion effect matching this object's
 * position and scale, then despawns itself after that frame's updates.
 */
using UnityEngine;
using Lean;

public class TankExplosion : MonoBehaviour {

	public GameObject effectExplosion;
	public float power = 3f;
	public float range = 3f;

	private Transform thisTransform;

	void Awake(){
		thisTransform = transform;
	}

	public void OnSpawn(){
		var effectObject = LeanPool.Spawn(effectExplosion, thisTransform.position, Quaternion.Euler(0f, Random.Range(-180f, 180f), 0f));		
		effectObject.transform.localScale = thisTransform.localScale;
	}

	void LateUpdate() {
		LeanPool.Despawn(gameObject);
	}
}

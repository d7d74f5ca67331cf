/*
 * Destroys a tank: spawns a ground explosion ring sized like the tank, flings the body with random
 * impulse and spin, then pools it after five seconds.
 */
using Lean;
using UnityEngine;

public class SpawnDestroyTank : MonoBehaviour
{
	public GameObject explotionEffect;
	public string poolerid;
	LeanPool pooler;

	Rigidbody rigid;
	void Awake()
	{
		rigid = GetComponent<Rigidbody>();
	}
	
	public void Action()
	{
		pooler = PrefabPreloader.preload_pooler[poolerid];
		Vector3 ringPos = transform.position;


		ringPos.y = 0.1f;
		var circle = PrefabPreloader.preload_pooler["tankexplosion"].FastSpawn(ringPos, Quaternion.identity);
		circle.transform.localScale = transform.localScale;


		// The circle fills x and y; z stays 0 and y is then replaced by the upward push.
		Vector3 impulse = Random.insideUnitCircle;
		impulse.y = Random.Range(10f, 8f);
		rigid.AddForce(impulse, ForceMode.Impulse);
		rigid.AddTorque(Random.insideUnitSphere, ForceMode.Impulse);
		pooler.FastDespawn(gameObject, 5f);
	}
}

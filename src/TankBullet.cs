/*
 * Projectile that moves forward each frame and returns to the pool once it passes its range or
 * touches a Player-tagged collider, which gets a Hit message.
 */
using UnityEngine;
using Lean;

public class TankBullet : MonoBehaviour
{
	public float speed = 0f;
	public float range = 0f;
	public float damage;
	public Transform thisTransform;
	TrailRenderer trail;
	Vector2 startPos;
	bool isDead = false;

	void Awake ()
	{
		thisTransform = transform;
		trail = GetComponent<TrailRenderer> ();
	}

	void OnSpawn ()
	{
		trail.Clear ();
		// Reset on every pool spawn, since Start runs only once per object.
		startPos = thisTransform.position;
		isDead = false;
	}

	void Start ()
	{
		startPos = thisTransform.position;
	}

	// Update is called once per frame
	void Update ()
	{
		thisTransform.position += thisTransform.forward * speed * Time.deltaTime;

		// Distance is measured in the x-y plane only.
		if (Vector2.Distance (startPos, thisTransform.position) > range)
		{
			isDead = true;
		}
	}

	private void LateUpdate ()
	{
		// Despawn waits for LateUpdate so the frame's movement and trigger checks finish first.
		if (isDead == true)
		{
			isDead = false;
			LeanPool.Despawn (this.gameObject);
		}
	}

	public void OnTriggerEnter2D (Collider2D collision)
	{
		if (collision.gameObject != this.gameObject)
		{
			if (collision.gameObject.tag == "Player")
			{
				collision.gameObject.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);
				isDead = true;
			}
		}
	}
}

using System;
using TGServer.Server;
using UnityEngine;

/// <summary>
/// A shell on screen. The server sends only its start; it flies on here as the server's shell does
/// (Bullet.cs: 25 u/s, linear damping 1, one second), then marks itself to be destroyed.
/// </summary>
public class NetTransform : MonoBehaviour
{
	public const uint REQ_CREATE = GameRoom.REQ_CREATE;
	public const uint REQ_DESTROY = GameRoom.REQ_DESTROY;
	public const uint REQ_DESTROY_BY_HIT_BULLET = GameRoom.REQ_DESTROY_BY_HIT_BULLET;

	const float SPEED = 25f;
	const float DAMPING = 1f;
	const float LIFE_TIME = 1f;

	public uint uid;
	public Transform thisTransform;
	public bool willBeDestroy;

	TankBulletTail tail;
	Vector3 startPosition;
	Vector3 direction;
	float flightTime;

	void Awake()
	{
		thisTransform = transform;
		tail = GetComponent<TankBulletTail>();
	}

	void OnSpawn()
	{
		willBeDestroy = false;
		flightTime = 0;
	}

	/// <summary>
	/// The start of the flight: the angle is the server's, in degrees.
	/// </summary>
	public void NetRead(Vector3 position, float angle)
	{
		startPosition = position;
		direction = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0, Mathf.Sin(angle * Mathf.Deg2Rad));
		thisTransform.SetPositionAndRotation(position, Quaternion.LookRotation(direction));
		willBeDestroy = false;
		flightTime = 0;
	}

	public void UpdatePosition()
	{
		if (!willBeDestroy) {
			flightTime += Time.deltaTime;
			thisTransform.position = startPosition + direction * (SPEED / DAMPING * (1 - (float)Math.Exp(-DAMPING * flightTime)));
			willBeDestroy = flightTime >= LIFE_TIME;
		}
		if (willBeDestroy) {
			// The trails fade while the despawn waits; the shells go now.
			foreach (GameObject shell in tail.bulletGO) {
				shell.SetActive(false);
			}
		}
	}
}

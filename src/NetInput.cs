/*
 * Holds one networked input sample: target angle, acceleration, sequence number.
 */
using UnityEngine;

public class NetInput
{
	public float serverTargetAngle = 0f;
	public float accel = 0f;
	public ulong inputSequence = 0;
}

/*
 * Timestamped snapshot of a tank's angles and target position.
 */
using UnityEngine;

public class TankPosBuffer {

    public float TurretAngle;
    public float Angle;
	public float TargetAngle;
    public Vector3 TargetPosition;
    public float timestamp = 0f;
}

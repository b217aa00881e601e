/*
 * Serializable per-wheel data: collider and graphic transforms, steer and drive roles, velocities,
 * and skidmark emission state (lastSkidmark starting at -1).
 */
using System;
using UnityEngine;

[Serializable]
public class Wheel {
	public WheelCollider collider;
	public Transform wheelGraphic;
	public Transform tireGraphic;
	public bool steerWheel;
	public bool driveWheel;
	public Vector3 wheelVelo = Vector3.zero;
	public Vector3 groundSpeed = Vector3.zero;
	public int lastSkidmark = -1;
	public Vector3 lastEmitPosition = Vector3.zero;
	public float lastEmitTime;
}

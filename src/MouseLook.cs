/*
 * Turns this object from mouse motion, relative to the local rotation captured in Start.
 */
using System;
using UnityEngine;

[Serializable]
public class MouseLook : MonoBehaviour
{
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 15f;
	public float sensitivityY = 15f;
	public float minimumX = -360f;
	public float maximumX = 360f;
	public float minimumY = -60f;
	public float maximumY = 60f;
	public float resetCoef = 0.9f;
	private float rotationX;
	private float rotationY;
	private float xMove;
	private float yMove;
	private float prevMouseX;
	private float prevMouseY;
	public Quaternion originalRotation;
	
	public virtual void  Update ()
	{
		Quaternion xQuaternion = new Quaternion();
		Quaternion yQuaternion = new Quaternion();
		var mX = Input.GetAxis("Mouse X");
		var mY = Input.GetAxis("Mouse Y");
		// Each axis adds the change in input since the last frame, then decays by resetCoef, so a
		// step from 0 to 1 gives 0.9, then 0.81, then 0.729, and the turn fades out.
		xMove += (mX - prevMouseX);
		yMove += (mY - prevMouseY);
		xMove *= resetCoef;
		yMove *= resetCoef;
		prevMouseX = mX;
		prevMouseY = mY;
		rotationX += xMove;
		rotationY += yMove;
		rotationX = MouseLook.ClampAngle(rotationX, minimumX, maximumX);
		rotationY = MouseLook.ClampAngle(rotationY, minimumY, maximumY);
		// Yaw about up uses rotationX and pitch about left uses rotationY, both applied after
		// originalRotation.
		yQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);
		xQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);
		transform.localRotation = originalRotation * yQuaternion * xQuaternion;
	}
	
	public virtual void  Start ()
	{
		// Make the rigid body not change rotation
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
		originalRotation = transform.localRotation;
	}
	
	/// <summary>
	/// Wraps once by 360 and then clamps, so 370 with limits of -60 and 60 becomes 10.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360)
		{
			angle += 360;
		}
		if (angle > 360)
		{
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
	
}

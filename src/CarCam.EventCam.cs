/*
 * Creates a new eventCam object whose camera takes the car camera's FOV.
 */
using UnityEngine;

public partial class CarCam
{
	public virtual void createEventCam ()
	{
		GameObject camObj = new GameObject("eventCam");
		eventCam = (Camera)camObj.AddComponent(typeof(Camera));
		eventCam.fieldOfView = FOV;
	}
}

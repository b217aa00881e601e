/*
 * Moves and aims a camera that follows a Rigidbody target. Start places the camera at scene pan
 * points while the game is in "pan" mode. Update switches fog and the water's rotation when the
 * camera crosses the water's height. FixedUpdate chooses how to move the camera from the car and
 * game mode: finish shot, multiplayer event views, gun view or normal chase. State carries over
 * between fixed steps through the cFinishDelay counter, the static eventCam and prevMode, which
 * makes the chase camera jump rather than glide right after a mode change.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class CarCam : MonoBehaviour

{
	/// <summary>
	/// Found in Start and read by Update and FixedUpdate with no null check, so the scene must
	/// contain a Game object.
	/// </summary>
	private Game g;

	// smooth camera follow

	[HideInInspector]
	public Rigidbody target;

	/// <summary>
	/// Static, so every CarCam shares one event camera. It is built by createEventCam the first
	/// time a flag is captured.
	/// </summary>
	[System.NonSerialized]
	public static Camera eventCam;
	public bool flipWater = true;
	public float height = 1f;
	public float targetHeight = 2f;
	public float distance = 7.5f;
	public float speed = 0.2f;
	/// <summary>
	/// Number of objects named CamPan1..CamPanN that Start cycles through. With 3 the order is 1,
	/// 2, 3, 1.
	/// </summary>
	public int totalPans = 3;
	public bool isUnderwater;
	public Transform insideCarCamT;

	private Transform tf;
	/// <summary>
	/// Saved in Awake so the surface fog can be put back when the camera leaves the water.
	/// </summary>
	private float fogFar;
	private Color fogClr;



	/// <summary>
	/// Counts fixed steps. In "finish" the shot begins only after it passes 110. In multiplayer,
	/// the value 1 marks the first step of "flagCaptured", and any nonzero value in another mode
	/// removes the event camera.
	/// </summary>
	private int cFinishDelay;

	/// <summary>
	/// Baseline field of view taken from the main camera. Every zoom and turbo change eases back to
	/// it.
	/// </summary>
	private float FOV;
	private float FOVzoom = 60;
	private float FOVturbo = 80;
	/// <summary>
	/// Mode seen in the previous fixed step. A mismatch makes the chase camera jump to its spot
	/// instead of lerping.
	/// </summary>
	private string prevMode = "";


	
	
	public virtual void Awake ()
	{
		// get default fog range
		fogFar = RenderSettings.fogEndDistance;
		fogClr = RenderSettings.fogColor;
		FOV = Camera.main.fieldOfView;
		
		// With no object tagged Player, target stays unset and FixedUpdate returns early while the
		// player is in a car.
		if (GameObject.FindGameObjectWithTag("Player"))	target = GameObject.FindGameObjectWithTag("Player").rigidbody;
	}

	public virtual IEnumerator Start ()
	{
		tf = transform;
		g = (Game)FindObjectOfType(typeof(Game));
		int camPanNum = 0;
		 
		// The mode is checked again only after each 6 second wait, so panning can run up to 6
		// seconds past a mode change.
		while (g.mode == "pan")
		{
			camPanNum ++;
			if (camPanNum > totalPans) camPanNum = 1;
			
			// Needs objects named CamPan1..CamPan{totalPans} in the scene.
			transform.position = GameObject.Find("CamPan" + camPanNum).transform.position;
			print("CamPan:" + transform.position);
			
			yield return new WaitForSeconds(6);
		}
	}

	public virtual void Update ()
	{
    //cam background fog when camera below water surface
    if (g.water != null)
    {
      // The isUnderwater guard applies the fog once per crossing. The return skips the surfacing
      // check in the same frame.
      if (!isUnderwater && tf.position.y < g.water.transform.position.y)
      {
        if (flipWater)
        {
          Quaternion waterRot = g.water.transform.rotation;
          // Replaces the whole rotation with (0, 0, 180). Surfacing later keeps x and y and resets
          // only z, and it does so even when flipWater is false.
          waterRot.eulerAngles = new Vector3(0, 0, 180);
          g.water.transform.rotation = waterRot;
        }
        isUnderwater = true;
        RenderSettings.fogEndDistance = 80;
        RenderSettings.fogColor = new Color(0.2f, 0.25f, 0.3f);
        gameObject.SendMessage("isUnderwater", isUnderwater);
        return;
      }
      if (isUnderwater && tf.position.y > g.water.transform.position.y)
      {
        Quaternion waterRot = g.water.transform.rotation;
        waterRot.eulerAngles = new Vector3(waterRot.eulerAngles.x, waterRot.eulerAngles.y, 0);
        g.water.transform.rotation = waterRot;
        isUnderwater = false;
        RenderSettings.fogEndDistance = fogFar;
        RenderSettings.fogColor = fogClr;
        gameObject.SendMessage("isUnderwater", isUnderwater);
      }
    }
	}

	public virtual void FixedUpdate ()
	{

		if (!g.car)return;

		if (!g.car.isInCar)
		{
			// Out of the car, the field of view and the x/y scale set by the chase branch are put
			// back to their defaults.
			Camera.main.fieldOfView = FOV;

			Vector3 resetScale = Camera.main.transform.localScale;
			resetScale.x = 1;
			Camera.main.transform.localScale = resetScale;

			resetScale = Camera.main.transform.localScale;
			resetScale.y = 1;
			Camera.main.transform.localScale = resetScale;
		}
		else
		{
			if (target == null)	return;

			// Car types 3 and 4 overwrite the public height, distance and speed for good. Other
			// types keep their inspector values.
			if (g.car.carTypeNum == 3)
			{
				height =5f;
				distance = 14f;
				speed = 6f;
			}
			else if (g.car.carTypeNum == 4)
			{
				height = 4f; 
				distance = 15f;
				speed = 17f;
			}

			float spd = speed;
			// During countdown or pan the camera glides slowly, with a lerp factor of 0.1.
			if (g.mode == "countdown" || g.mode == "pan") 	spd = 0.1f;


			Vector3 targetPosition = Vector3.zero;
			Vector3 finishPos = Vector3.zero;
			if (target)
			{
				targetPosition = target.position + (Vector3.up * height);

				// FINISH LINE FOCUS
				finishPos = Vector3.zero;

				if (g.mode == "finish")
				{
					// Before step 110 this falls through to the normal chase. After it, the camera
					// heads for a point 3 × distance ahead of the car and 5 units higher, so 22.5
					// units ahead for distance 7.5. It looks back at the car with its pitch set to
					// zero.
					if (++cFinishDelay > 110)
					{
						finishPos = target.position + (target.transform.forward * distance*3);
						finishPos.y = target.position.y +5;
						spd = 2f;

						transform.position = Vector3.Lerp(transform.position, finishPos, Time.deltaTime * spd);
						transform.LookAt(targetPosition + (Vector3.up * targetHeight));
						Vector3 angles = transform.localEulerAngles;
						angles.x = 0;
						transform.localEulerAngles = angles;
						return;
					}
				}
				else if (Boo.Lang.Runtime.RuntimeServices.ToBool(g.multiplayerMode))
				{
					if (g.mode == "flagCaptured")
					{
						++cFinishDelay;
		
						// One-time setup on the first captured step: the event camera goes 120
						// units along the negative right axis of the winning base, 25 units up,
						// facing the base.
						if (cFinishDelay == 1)
						{
							if (!eventCam) createEventCam();
							eventCam.gameObject.SetActive(true);
							eventCam.transform.position = GameObject.Find("BaseTeam-" + g.winningTeam).transform.position - GameObject.Find("BaseTeam-" + g.winningTeam).transform.right * 120;
							
							Vector3 eventCamPos = eventCam.transform.position;
							eventCamPos.y = eventCam.transform.position.y + 25;
							eventCam.transform.position = eventCamPos;

							eventCam.transform.LookAt(GameObject.Find("BaseTeam-" + g.winningTeam).transform.position);
						}

					}
					else if (g.mode == "resetBattle")
					{
						// The main camera is placed beside the winning base on every step, 30
						// units up. The return skips the gun and chase code.
						if (!string.IsNullOrEmpty(g.winningTeam))
						{
							tf.position = GameObject.Find("BaseTeam-" + g.winningTeam).transform.position - GameObject.Find("BaseTeam-" + g.winningTeam).transform.right * 120;
							
							Vector3 camPos = tf.position;
							camPos.y = tf.position.y + 30;
							tf.position = camPos;
							
							tf.LookAt(GameObject.Find("BaseTeam-" + g.winningTeam).transform.position);
							
							return;
						}
					}
					else
					{
						// Leaving the event modes removes the event camera and resets the counter,
						// so the next capture builds it again.
						if (cFinishDelay > 0)
						{
							if (eventCam) Destroy(eventCam.gameObject);
							cFinishDelay = 0;
						}
					}
				}
			}

			// INSIDE CAR GUN CAM
			if (g.car.gun.isPanning)
			{
				Transform sp = g.car.gun.tf;

				// position behind and above gun
				finishPos = sp.position - (sp.transform.forward * 5) + (sp.transform.up * 1);
				// The gun view follows twice as fast as the chase view.
				tf.position = Vector3.Lerp (tf.position, finishPos, Time.deltaTime * spd *2);

				// match gun rotation
				tf.rotation = sp.rotation;
				
				// zoom camera in
				if (Camera.main.fieldOfView > FOVzoom) Camera.main.fieldOfView -= 0.2f;
			}
			else  // TARGET CAM
			{
				if (Camera.main.fieldOfView < FOV) Camera.main.fieldOfView +=0.2f;
				
				if (g.car.turboActive)
				{
					// The turbo widening limit grows with speed. With FOV 60 and a speed of 40 the
					// limit is 66. The step back toward FOV above can also add 0.2 in the same step, so the field of
					// view can rise by up to 0.4 per step.
					if (Camera.main.fieldOfView < FOV + (g.car.rb.velocity.magnitude*(0.15f)))
					{
						Camera.main.fieldOfView +=0.2f;
						spd *= 1.2f;
					}
				}
				else
				{
					if (Camera.main.fieldOfView > FOV) Camera.main.fieldOfView -=0.2f;
				}

				// Scale x and y follow the field of view divided by 60. For example, a field of
				// view of 66 gives a scale of 1.1.
				float fv = Camera.main.fieldOfView/60;
				Vector3 camScale = Camera.main.transform.localScale;
				camScale.x = fv;
				Camera.main.transform.localScale = camScale;
				camScale = Camera.main.transform.localScale;
				camScale.y = camScale.x;
				Camera.main.transform.localScale = camScale;


				// FOLLOW NORMAL CAM BEHIND CAR
				if (target)
				{
					finishPos = target.position - (target.transform.forward * distance);
					finishPos.y = targetPosition.y;
					
					// If the mode is unchanged the camera glides; if it just changed the camera
					// jumps. When the mode has just become "pan", the position is left as it is.
					if (g.mode == prevMode) tf.position = Vector3.Lerp (tf.position, finishPos, Time.deltaTime * spd);
					
					else if (g.mode != "pan") tf.position = finishPos;
			
					// look at target
					tf.LookAt(targetPosition + (Vector3.up * targetHeight));
				}
			}

			prevMode = g.mode;
		}
	}

	public virtual void Main ()
	{
	}
	
}

/*
 * Runs the race start. In race mode, Start waits for two key presses, hides the menu screens, puts
 * the camera behind the car, optionally plays the flag animation, then steps the three lights with
 * sounds and starts the race on the third step. startCountdown plays the same light and sound
 * sequence without waiting for input or starting the race. FixedUpdate moves the stoplight while
 * the sequence is active, and die removes it when the sequence ends.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Stoplight : MonoBehaviour
{
	private Game g;
	
	public float countTime = 2f;
	public Light redLight;
	public Light yellowLight;
	public Light greenLight;
	public GameObject FlagGirl;
	public GameObject FlagGirlBody;
	public GameObject FlagStick;
	private int cCount;
	public bool isActive;
	public bool isFlagGirlActive;
	public AudioClip snd_ignition;
	public AudioClip snd_Count;
	public AudioClip snd_Go;
	public AudioClip snd_Gunshot;
	private AudioSource snd;
	
	public virtual void  Awake ()
	{
		g = (Game)FindObjectOfType(typeof(Game));
	}
	
	public virtual IEnumerator  Start ()
	{
		if (!object.Equals(g.singleplayerMode, "race"))
		{
			yield break;
		}
		if (g.inAuthoring)
		{
			countTime = 0.5f;
		}
		Light[] lights = new Light[]{redLight, yellowLight, greenLight};
		snd = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		// Each press is waited out as a full press and release, so a key held from before cannot
		// satisfy the next wait.
		while (!Input.anyKey)
		{
			yield return new WaitForSeconds(0.01f);
		}
		while (Input.anyKey)
		{
			yield return new WaitForSeconds(0.01f);
		}
		StartCoroutine_Auto(g.setMode("countdown"));
		g.showChildren(g.screen_inst, true);
		g.showChildren(g.screen_title.gameObject, false);
		while (!Input.anyKey)
		{
			yield return new WaitForSeconds(0.01f);
		}
		while (Input.anyKey)
		{
			yield return new WaitForSeconds(0.01f);
		}
		g.showChildren(g.screen_Continue, false);
		g.showChildren(g.screen_inst, false);
		g.showChildren(g.txt_staticInfo.gameObject, false);
		g.showChildren(g.screen_title.gameObject, false);
		Camera cam = Camera.main;
		Car car = g.car;
		// Boats get a camera 20 units back and 6 above the car; other cars get one 3 back and 4
		// above.
		if (car.type == "boat")
		{
			cam.transform.position = car.transform.position - car.transform.forward * 20;
			float height = car.transform.position.y + 6;
			Vector3 camPos = cam.transform.position;
			camPos.y = height;
			cam.transform.position = camPos;
		}
		else
		{
			cam.transform.position = car.transform.position - car.transform.forward * 3;
			float height = car.transform.position.y + 4;
			Vector3 camPos = cam.transform.position;
			camPos.y = height;
			cam.transform.position = camPos;
		}
		if (FlagGirl != null)
		{
			FlagGirlBody.active = true;
			FlagStick.active = true;
			FlagGirl.animation.Play();
			if (!g.inAuthoring)
			{
				yield return new WaitForSeconds(3);
			}
		}
		else if (!g.inAuthoring)
		{
			yield return new WaitForSeconds(2);
		}
		isActive = true;
		// cCount runs from 1 to 4. Step 1 plays ignition and count with red on, step 2 plays count
		// with yellow replacing red, step 3 plays go and gunshot with green replacing yellow and
		// starts the race, and step 4 only waits. With countTime 2 this takes 8 seconds before
		// die.
		while (cCount++ < 4)
		{
			if (cCount == 1)
			{
				snd.audio.PlayOneShot(snd_ignition);
			}
			if (cCount < 3)
			{
				snd.audio.PlayOneShot(snd_Count);
			}
			else
			{
				if (cCount == 3)
				{
					snd.audio.PlayOneShot(snd_Go);
					snd.audio.PlayOneShot(snd_Gunshot);
					Game game = (Game)FindObjectOfType(typeof(Game));
					game.StartCoroutine(game.startRace());
				}
			}
			if (cCount < 4)
			{
				lights[cCount-1].gameObject.active = true;
				if (cCount > 1)
				{
					lights[cCount-2].gameObject.active = false;
				}
			}
			yield return new WaitForSeconds(countTime);
		}
		die();
	}
	
	public virtual void  startFlagGirl ()
	{
		isFlagGirlActive = true;
		if (FlagGirl != null)
		{
			FlagGirl.animation.Play();
		}
	}
	
	public virtual IEnumerator  startCountdown ()
	{
		print("stoplight:startCountdown!");
		isActive = true;
		Light[] lights = new Light[]{redLight, yellowLight, greenLight};
		snd = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		while (cCount++ < 4)
		{
			print("cCount:"+cCount);
			if (cCount == 1)
			{
				snd.audio.PlayOneShot(snd_ignition);
			}
			if (cCount < 3)
			{
				snd.audio.PlayOneShot(snd_Count);
			}
			else
			{
				if (cCount == 3)
				{
					snd.audio.PlayOneShot(snd_Go);
					snd.audio.PlayOneShot(snd_Gunshot);
				}
			}
			if (cCount < 4)
			{
				lights[cCount-1].gameObject.active = true;
				if (cCount > 1)
				{
					lights[cCount-2].gameObject.active = false;
				}
			}
			yield return new WaitForSeconds(countTime);
		}
		die();
	}
	
	/// <summary>
	/// The flag object is removed a second after the stoplight itself.
	/// </summary>
	public virtual void  die ()
	{
		if (FlagGirl)
		{
			Destroy(FlagGirl.gameObject, 1f);
		}
		Destroy(gameObject);
	}
	
	public virtual void  FixedUpdate ()
	{
		if (!isActive)
		{
			return;
		}
		// Before step 3 the light sinks 0.1 per fixed step until its local y is at most -0.8. From
		// step 3 on, it slides 0.1 along local -z each step until it is destroyed.
		if (cCount >= 3)
		{
			Vector3 pos = transform.localPosition;
			pos.z -= 0.1f;
			transform.localPosition = pos;
		}
		else
		{
			if (transform.localPosition.y > -0.8f)
			{
				Vector3 pos = transform.localPosition;
				pos.y -= 0.1f;
				transform.localPosition = pos;
			}
		}
	}
}

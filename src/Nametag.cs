/*
 * Keeps a team-colored label above its parent Car facing the camera and growing with the car's
 * distance to it; the label is hidden beyond 900 units.
 */
using UnityEngine;


[System.Serializable]
public class Nametag : MonoBehaviour
{
	Transform tf;
	Transform tfCam;
	float sc;
	Car car;


	public virtual void Awake ()
	{
		tf = transform;
	}


	public virtual void Start () 
	{
		tfCam = Camera.main.transform;
		car = (Car)tf.parent.gameObject.GetComponent(typeof(Car));
	}



	public virtual void assignTeam(object teamName)
	{
		if (object.Equals(teamName, "red")) GetComponent<Renderer>().material.color = new Color(1.0f,0.3f,0.3f,0.8f);
		else 
			GetComponent<Renderer>().material.color = new Color(0.3f,0.3f,1.0f,0.8f);
	}
	 
	public virtual void Update () 
	{		
		// When the car is not in front, the renderer keeps whatever state it last had.
		if (!car.isInFront) return;
		if (car.distToCam > 900) GetComponent<Renderer>().enabled = false;
		else {
			GetComponent<Renderer>().enabled = true;
			// At distance 100, sc = 1.2 + 6 = 7.2, and the label sits 8.2 units above the parent.
			sc = 1.2f + car.distToCam * 0.06f;	
			tf.LookAt(Camera.main.transform.position );
			tf.localScale = new Vector3(-sc, sc, sc);
			tf.position = tf.parent.transform.position+new Vector3(0,1+sc,0);
		}
	}
}

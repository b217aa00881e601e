/*
 * Puts the attached rigidbody to sleep as soon as the object wakes.
 */
using UnityEngine;


[System.Serializable]
public class SleepRB : MonoBehaviour
{	
	public virtual void Awake ()
	{
			rigidbody.Sleep ();
	}
}

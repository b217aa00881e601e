/*
 * Destroys its game object lifespan seconds after it starts.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class SelfDestruct : MonoBehaviour
{
	public float lifespan = 0;
	
	public virtual IEnumerator Start ()
	{
			yield return new WaitForSeconds (lifespan);
			Destroy (gameObject);
			
	}
}

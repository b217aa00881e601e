/*
 * Removes its game object six seconds after it starts.
 */
using UnityEngine;


[System.Serializable]
public class BlastTire : MonoBehaviour
{
	public virtual void Start ()
	{
		Destroy(gameObject,6);
			
	}
}

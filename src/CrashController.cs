/*
 * Plays a crash sound with a volume set by impact speed and angle, and spawns a spark at the first
 * contact point. Its references are looked up in Main; until soundController is set, collisions do
 * nothing.
 */
using UnityEngine;

[System.Serializable]
public class CrashController : MonoBehaviour

{
	private SoundController soundController;
	private Car car;
	
	public virtual void  OnCollisionEnter ( Collision collInfo  )
	{
		
		if ( this.enabled && soundController )
		{
			// Relative speed is scaled by 0.01 and clamped, so a speed of 50 gives 0.5 and
			// anything from 100 up gives full volume.
			double crashVol = Mathf.Clamp01( collInfo.relativeVelocity.magnitude * 0.01f );

			// OBJECT WALL CRASH
			if ( collInfo.contacts.Length != 0 )
			{
				// FIX - SKIPS FLOOR/GROUND AND WATER CRASHES 		
				if ((rigidbody.transform.position.y - collInfo.contacts[0].point.y) > 0.5f)return;
				
				// A head-on hit (dot 1) keeps the full volume. A glancing hit (dot 0) keeps only
				// 30% of it.
				crashVol *= Mathf.Clamp01( 0.3f + Mathf.Abs ( Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal )));
				
				// fire spark at collision point
				if ( car.fx_spark != null )		
				{
					GameObject fx =(GameObject)Instantiate(car.fx_spark, collInfo.contacts[0].point, Quaternion.identity);
					Destroy (fx, 1);
				}
			
				soundController.Crash(crashVol);
			}
			
			
		}

	}

	public virtual void Main (){

		soundController = (SoundController)transform.root.GetComponent(typeof(SoundController));
		car = (Car)transform.GetComponent(typeof(Car));		
	}

}

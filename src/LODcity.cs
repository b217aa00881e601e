/*
 * Turns off the renderers of far-away children of the object tagged "city". It checks every 0.2
 * seconds, but only after the camera has moved more than 70 units or forceUpdate is set. The child
 * list is gathered once and rebuilt when a destroyed child turns up.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;


[System.Serializable]
public class LODcity : MonoBehaviour
{
	int minDist = 400;
	Array hideModels; 
	Transform camTf;
	[HideInInspector]
	public bool forceUpdate = false;
	
	public virtual IEnumerator Start()
	{
			camTf = Camera.main.transform;
			updateHideModels ();
			Vector3 lastCamPos = camTf.position;
 			while (true) {
					if (Vector3.Distance(lastCamPos,camTf.position) > 70  ||  forceUpdate == true) { 
							forceUpdate = false;					
							IEnumerator modelIter = hideModels.GetEnumerator();
							while (modelIter.MoveNext()) {
									Transform m = (Transform)modelIter.Current;							
									// A destroyed child means the list is stale, so it is rebuilt
									// and the scan reruns on the next tick.
									if (!m) {
											updateHideModels();
											forceUpdate = true;
											break;
											
									}
									
									// Larger models stay visible farther out; extents magnitude 10
									// gives a cutoff of 400 + 80 = 480 units.
									if (Vector3.Distance(m.position, camTf.position) > minDist+m.renderer.bounds.extents.magnitude * 8) {
											m.renderer.enabled = false;
									}	else {
											m.renderer.enabled = true;
									}
							}
							
					 lastCamPos = camTf.position;
					}
				
					yield return new WaitForSeconds (0.2f);
			}
	}
	
	virtual public void updateHideModels()
	{
			MonoBehaviour.print ("updateHideModels");
			hideModels = new Array ();
			
			if (GameObject.FindGameObjectWithTag("city") == null) return;
			Transform cityTf =  GameObject.FindGameObjectWithTag("city").transform;
		
			for (int i=0;i < cityTf.childCount; i++) {
					hideModels.push(cityTf.GetChild(i));
			}

	}
}

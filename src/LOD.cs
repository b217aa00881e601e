/*
 * Hides renderers under this object that are far from the main camera, checking every 0.2 seconds
 * while the Game mode is battle or race. Start caches the transform, camera and Game, builds the
 * model list through updateHideModels, then loops forever. A pass over the list runs only when the
 * camera has moved more than increment since the last pass, or when forceUpdate is set. A
 * destroyed model makes the list rebuild and forces another pass on the next tick.
 */
using System;
using System.Collections;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class LOD : MonoBehaviour
{
	[NonSerialized]
	private static float threshold = 5f;
		
	private int minDist = 300;
	private int increment = 80;
	private UnityScript.Lang.Array hideModels;
	private Transform tf;
	private Transform camTf;
	[HideInInspector]
	public bool forceUpdate;
	private Game g;
	
	public virtual IEnumerator  Start ()
	{
		g = (Game)FindObjectOfType(typeof(Game));
		tf = transform;
		camTf = Camera.main.transform;
		updateHideModels();
		Vector3 lastCamPos = camTf.position;
		while (true)
		{
			if (g.mode=="battle" || g.mode =="race")
			if (Vector3.Distance(lastCamPos, camTf.position) > increment || forceUpdate)
			{
				forceUpdate=false;
				IEnumerator models = hideModels.GetEnumerator();
				while (models.MoveNext())
				{
					Transform m = (Transform)models.Current;
					if (!m)
					{
						updateHideModels();
						forceUpdate = true;
						break;
					}
					// A model stays visible within minDist plus its bounds extent times threshold,
					// so an extent magnitude of 10 gives 300 + 10 × 5 = 350 units.
					if (Vector3.Distance(m.position, camTf.position) <= this.minDist + m.renderer.bounds.extents.magnitude*LOD.threshold)
					{
						// A body that was asleep is sent back to sleep after its renderer is
						// turned on.
						if (m.gameObject.rigidbody && m.gameObject.rigidbody.IsSleeping())
						{
							m.renderer.enabled = true;
							m.gameObject.rigidbody.Sleep();
						}
						else
						{
							m.renderer.enabled = true;
						}
					}
					else
					{
						m.renderer.enabled = false;
					}
				}
				lastCamPos = camTf.position;
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Rebuilds the list from scratch: this object if it has any renderer, then descendants up to
	/// five levels down whose renderer exists and is enabled right now.
	/// </summary>
	public virtual void  updateHideModels ()
	{
		hideModels = new UnityScript.Lang.Array();
		if (tf.renderer)
		{
			hideModels.push(tf);
		}
		for (int i = 0; i < tf.childCount; i++)
		{
			Transform c = tf.GetChild(i);
			if (c.renderer && c.renderer.enabled)
			{
				hideModels.push(c);
			}
			for (int j = 0; j < c.childCount; j++)
			{
				Transform c2 = c.GetChild(j);
				if (c2.renderer && c2.renderer.enabled)
				{
					hideModels.push(c2);
				}
				for (int k = 0; k < c2.childCount; k++)
				{
					Transform c3 = c2.GetChild(k);
					if (c3.renderer && c3.renderer.enabled)
					{
						hideModels.push(c3);
					}
					for (int l = 0; l < c3.childCount; l++)
					{
						Transform c4 = c3.GetChild(l);
						if (c4.renderer && c4.renderer.enabled)
						{
							hideModels.push(c4);
						}
						for (int m = 0; m < c4.childCount; m++)
						{
							Transform c5 = c4.GetChild(m);
							if (c5.renderer && c5.renderer.enabled)
							{
								hideModels.push(c5);
							}
						}
					}
				}
			}
		}
	}
}

/*
 * Shows an icon over this object while the game is active, only when the main camera is at least
 * 300 units away and the object is in front of it.
 */
using UnityEngine;


[System.Serializable]
public class Basetag : MonoBehaviour
{
	Game g;
	Transform tf;
	Vector2 screenPos;
	public Texture icon;

	public virtual void Awake () 
	{
			g = (Game)FindObjectOfType(typeof(Game));
			tf = transform;
			// Snaps to the parent's origin, then raises the marker 10 world units.
			tf.localPosition = new Vector3(0.0f,0.0f,0.0f);
			Vector3 pos = tf.position;
			pos.y = pos.y+10;
			tf.position = pos;
	}

	public virtual void OnGUI () 
	{
			if (!g.gameActive) return;
			if (Vector3.Distance(tf.position,Camera.main.transform.position) >= 300) 
			{ 
					if (Camera.main.transform.InverseTransformPoint(tf.position).z > 0) 
					{		
							screenPos = Camera.main.WorldToScreenPoint(tf.position);					
							GUI.DrawTexture(new Rect(screenPos.x,Screen.height-screenPos.y-32,22,22),icon);
					}	
			}
	}
}

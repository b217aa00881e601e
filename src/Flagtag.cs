/*
 * Draws a 24-pixel icon above this object while the game is active, the camera is at least 20
 * units away and the object is ahead of it.
 */
using UnityEngine;


[System.Serializable]
public class Flagtag : MonoBehaviour
{
	Game g;
	Transform tf;
	Vector2 screenPos;
	public Texture icon;

	public virtual void Awake () 
	{
			g = (Game)FindObjectOfType(typeof(Game));
			tf = transform;
	}

	public virtual void OnGUI () 
	{
			if (!g.gameActive) return;
			if (Vector3.Distance(tf.position,Camera.main.transform.position) >= 20) 
			{ 
					if (Camera.main.transform.InverseTransformPoint(tf.position).z > 0) 
					{		
							screenPos = Camera.main.WorldToScreenPoint(tf.position);
							// GUI y counts from the top while screen points count from the bottom,
							// hence the flip.
							GUI.DrawTexture(new Rect(screenPos.x,Screen.height-screenPos.y-38,24,24),icon);
					}	
			}
	}
}

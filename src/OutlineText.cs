/*
 * Draws three GUILayout labels with a red outline inside an area whose width shrinks by 16 pixels
 * per second and resets once it drops below 12. stockLastRect records each label's rect on the
 * Repaint pass. On later passes labelOutline uses that rect to draw the text four times, one pixel
 * left, right, up and down, before the real label is drawn over it.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class OutlineText : MonoBehaviour
{
	Rect areaRect = new Rect (0, 0, 128, 256);
	Hashtable rectList = new Hashtable();
	float contentStartWidth;
	public virtual void Start ()
	{
			contentStartWidth = areaRect.width;
	}
	
	public virtual void Update ()
	{
			areaRect.width = areaRect.width - Time.deltaTime * 16;
			// From 128 at 16 per second, the width falls below 12 after about 7.3 seconds and
			// jumps back to 128.
			if (!(areaRect.width >= 12)) areaRect.width = contentStartWidth; 
			
	}
	
	public virtual void OnGUI ()
	{
			int rectID;
			GUIContent contents = null;
			GUILayout.BeginArea (areaRect);
			GUILayout.BeginVertical ();
			rectID = 0;
			contents = new GUIContent ("abcdefg");
			labelOutline (rectID, contents);
			GUILayout.Label (contents);
			stockLastRect (rectID);
			GUILayout.BeginHorizontal ();
			GUILayout.FlexibleSpace ();
			rectID++;
			contents = new GUIContent ("hi");
			labelOutline (rectID, contents);
			GUILayout.Label (contents);
			stockLastRect (rectID);
			GUILayout.EndHorizontal ();
			GUILayout.FlexibleSpace ();
			rectID++;
			contents = new GUIContent ("jklmnopqrstuvwxyz");
			labelOutline (rectID, contents);
			GUILayout.Label (contents);
			stockLastRect (rectID);
			GUILayout.EndVertical ();
			GUILayout.EndArea ();
	}
	
	virtual public void stockLastRect (int id_)
	{
			if (Event.current.type == EventType.Repaint) {
					rectList [id_] = GUILayoutUtility.GetLastRect ();
			}
	}
	
	virtual public void labelOutline (int rectID_, GUIContent contents_)
	{
			// No outline is drawn until an earlier Repaint has stored this label's rect, so the
			// very first frame has none.
			if (!rectList.ContainsKey(rectID_)) return;
			Rect rect = (Rect)rectList [rectID_];
			if (!(rect.width >= 0)) return;
			Color savedColor = GUI.color;
			GUI.color = Color.red;
			rect.x = rect.x - 1;
			drawLayoutText (rect, contents_);
			rect.x = rect.x + 2;
			drawLayoutText (rect, contents_);
			// Recentres x before the vertical offsets, so each of the four copies is shifted on
			// one axis only.
			rect.x = rect.x - 1;
			rect.y = rect.y - 1;
			drawLayoutText (rect, contents_);
			rect.y = rect.y + 2;
			drawLayoutText (rect, contents_);
			GUI.color = savedColor;
	}
	
	private void drawLayoutText (Rect rect_, GUIContent contents_)
	{
			GUILayout.BeginArea (rect_);
			GUILayout.Label (contents_);
			GUILayout.EndArea ();
	}
}

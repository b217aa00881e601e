/*
 * Records the object's path as Point entries: each time it moves more than SepDist from the last
 * saved point, it saves its position and rotation and drops a marker sphere there. Releasing P
 * logs source text that rebuilds the list point by point.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PathRecord :MonoBehaviour
{

	Transform Obj;
	/// <summary>
	/// Distance in world units between saved points. A point is added only when the distance
	/// strictly exceeds 12.
	/// </summary>
	int SepDist = 12;

	public List<Point> points = new List<Point>();

    Point prevPoint;
    
    public virtual void Start ()
    {
		print("START PATH RECORD");

        Obj = transform;
		
		prevPoint = new Point(Obj.transform.position,Obj.transform.rotation);
    }

    public virtual void Update ()
    {
        // DISTANCE FROM LAST VECTOR POINT RECORDED
    	float d = (Obj.transform.position - prevPoint.position).magnitude;
		
        if (d > SepDist)
        {
            points.Add(new Point(Obj.transform.position, Obj.transform.rotation));
            prevPoint = new Point(Obj.transform.position, Obj.transform.rotation);
			GameObject pp = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			// The collider is turned off so the marker spheres do not block or collide with the
			// recorded object.
			pp.collider.enabled = false;
			pp.transform.position = Obj.transform.position;
        }

    	// PRINT CODE SNIPPET TO CONSOLE
        if (Input.GetKeyUp( "p" ))
        {
			string pOut = "";
			foreach (Point p in points)
			{
				// Each line embeds the Vector3 and Quaternion text forms, so the logged values are
				// rounded by their default formatting.
				pOut = pOut + ("points.Push(new Point( Vector3" + p.position + ", Quaternion" + p.rotation + "));\n");
			}

			Debug.Log(pOut);
        }
    }

	public virtual void Main (){

    	
    }

}

/// <summary>
/// A plain pair of a position and a rotation, used by PathRecord.
/// </summary>
[System.Serializable]
public class Point
{

    public Vector3         position = Vector3.zero;

    public Quaternion      rotation;

    public Point( Vector3 _pos, Quaternion _rot )
    {

        position = _pos;
        rotation = _rot;
        
    }

}

using System;
using UnityEngine;
using UnityScript.Lang;

// Each track's path as PathRecord prints it, one Push a point. The example's tracks share one
// layout, so every track from 1 to Game.totalTracks has the same points; other scenes have none.
[Serializable]
public class Paths {

	public UnityScript.Lang.Array points = new UnityScript.Lang.Array();

	public Paths(int trackNum) {
		if (trackNum >= 1 && trackNum <= Game.totalTracks) {
			points.Push(new Point( new Vector3(0.0f, 0.5f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 15.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 30.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 45.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 60.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 75.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 90.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 105.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 120.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 135.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 150.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
			points.Push(new Point( new Vector3(0.0f, 0.5f, 165.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)));
		}
	}
}

using System;
using UnityEngine;

[Serializable]
public class Skidmarks : MonoBehaviour {

	public int maxMarks = 1024;
	public float markWidth = 0.275f;
	public float groundOffset = 0.02f;
	public float minDistance = 0.1f;

	[HideInInspector]
	public MarkSection[] skidmarks;
	[HideInInspector]
	public int numMarks;

	public virtual void Awake() {
		skidmarks = new MarkSection[maxMarks];
	}

	// Adds a mark at pos and returns its index. lastIndex is the wheel's previous mark (-1 for
	// none), so a wheel's marks join into one strip. The oldest marks are overwritten once the
	// ring is full.
	public virtual int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex) {
		if (intensity > 1) intensity = 1.0f;
		if (intensity < 0) return -1;
		MarkSection curr = new MarkSection();
		curr.pos = pos + normal * groundOffset;
		curr.normal = normal;
		curr.intensity = intensity;
		curr.lastIndex = lastIndex;
		if (lastIndex != -1 && skidmarks[lastIndex % maxMarks] != null) {
			MarkSection last = skidmarks[lastIndex % maxMarks];
			Vector3 dir = curr.pos - last.pos;
			Vector3 xDir = Vector3.Cross(dir, normal).normalized;
			curr.posl = curr.pos + xDir * markWidth * 0.5f;
			curr.posr = curr.pos - xDir * markWidth * 0.5f;
		}
		skidmarks[numMarks % maxMarks] = curr;
		return numMarks++;
	}
}

[Serializable]
public class MarkSection {
	public Vector3 pos = Vector3.zero;
	public Vector3 normal = Vector3.zero;
	public Vector3 posl = Vector3.zero;
	public Vector3 posr = Vector3.zero;
	public float intensity;
	public int lastIndex;
}

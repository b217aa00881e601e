/*
 * Names the mouse axes to rotate around: both, X only, Y only.
 */
using System;
using UnityEngine;

[Serializable]
public enum RotationAxes {
	MouseXAndY,
	MouseX,
	MouseY,
}

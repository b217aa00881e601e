/*
 * Exposes one static flag that is shared by the whole program, not kept per instance.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponPickUp : MonoBehaviour {
	[NonSerialized] public static bool isInCar;
}

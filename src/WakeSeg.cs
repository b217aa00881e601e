/*
 * Holds a reference to a Car, set through setParent and hidden from the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class WakeSeg : MonoBehaviour {

	[HideInInspector]
	public Car parentCar;

	public virtual void setParent(Car car) {
		parentCar = car;
	}
}

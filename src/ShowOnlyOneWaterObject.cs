/*
 * Shows the near water renderer while something is inside this trigger and the far one otherwise,
 * so exactly one of them is enabled after each update.
 */
using System;
using UnityEngine;

[Serializable]
public class ShowOnlyOneWaterObject : MonoBehaviour
{
	public GameObject nearWaterObject;
	public GameObject farWaterObject;
	public bool near;
	
	public virtual void  Awake ()
	{
		UpdateVisibility();
	}
	
	public virtual void  OnTriggerEnter ()
	{
		near = true;
		UpdateVisibility();
	}
	
	public virtual void  OnTriggerExit ()
	{
		near = false;
		UpdateVisibility();
	}
	
	public virtual void  UpdateVisibility ()
	{
		nearWaterObject.renderer.enabled = near;
		farWaterObject.renderer.enabled = !near;
	}
	
}

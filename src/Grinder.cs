/*
 * Holds an impact force setting, logs the objects that enter its trigger, and looks up the Car
 * component on anything that collides with it.
 */
using System;
using UnityEngine;

[Serializable]
public class Grinder : MonoBehaviour {

    public float impactForce = 30000;


    public virtual void  Start (){
    }

    public virtual void  onTriggerEnter (Collider col ){
        print(col.gameObject);
    }

    public virtual void  OnCollisionEnter ( Collision col  ){		
        Car otherCar = (Car) col.gameObject.GetComponent(typeof(Car));
    }
}

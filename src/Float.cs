using System;
using UnityEngine;

[Serializable]
public class Float : MonoBehaviour {
    Transform tf;
    Rigidbody rb;

    public virtual void  Awake (){
        tf = transform;
        rb = rigidbody;
    }

    public virtual void  FixedUpdate (){
        // Only colliders on layer 19 count as the water surface.
        int layerMask = 1 << 19;
        RaycastHit hit;
        // Casts down from 10 units above over 20 units, so a surface within 10 units above or
        // below is found.
        if (Physics.Raycast( tf.position + new Vector3(0,10,0),
                            -Vector3.up, out hit, 20, layerMask)){

            float distToPoint = hit.point.y;
            // Force is ten times the depth below the hit point, e.g. 0.5 below gives 5 upward.
            float power = (distToPoint - tf.position.y ) * 10;

            rb.AddForce( new Vector3 ( 0, power, 0 ));
            print(power);
        }
    }
}

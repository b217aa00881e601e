using System;
using UnityEngine;

public partial class Flag {

    public virtual void  Awake (){
        g = (Game)FindObjectOfType(typeof(Game));
        tf = transform;
        startTrans = dupTrans(tf);
        if (winTransObj) winTrans = winTransObj.transform;
        cloth = (InteractiveCloth)GetComponent(typeof(InteractiveCloth));
        tearFactor = cloth.tearFactor;
    }

    // The flag rides on the car that grabbed it (see Update).
    public virtual void  attachTo ( Car car  ){
        ownerCar = car;
        attachedToBase = false;
        renderer.material = carriedMaterial;
    }

    // A captured flag is put on the base (at its win place, where it has one) and stays there
    // until the next round resets it.
    public virtual void  attachTo ( GameObject baseObj  ){
        ownerCar = null;
        attachedToBase = true;
        Transform at = winTrans ? winTrans : baseObj.transform;
        tf.position = at.position;
        tf.rotation = at.rotation;
        renderer.material = defaultMaterial;
    }

    public virtual void  drop (){
        ownerCar = null;
        tf.position = startTrans.position;
        tf.rotation = startTrans.rotation;
        renderer.material = defaultMaterial;
    }
}

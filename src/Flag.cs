/*
 * Makes a cloth flag follow whichever Car owns it and holds its cloth tearFactor. reset calls drop
 * and clears attachedToBase. dupTrans copies a transform into a new standalone GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Flag : MonoBehaviour {
	
    Game g;
    Transform tf;
    Transform startTrans;

    public GameObject winTransObj;
    Transform winTrans;

    [HideInInspector]
    public Car ownerCar;
    [HideInInspector]
    public bool attachedToBase;

    InteractiveCloth cloth;
    float tearFactor;

    public Material defaultMaterial, carriedMaterial;
	
    /// <summary>
    /// Runs every frame. The flag follows its owner only while ownerCar is set.
    /// </summary>
    public virtual void  Update (){
        if(ownerCar){
            tf.position = ownerCar.tf.position;
            tf.rotation = ownerCar.tf.rotation;
            // Translate defaults to local space, so this fixed offset places the flag at the same
            // spot on the car whichever way the car faces.
            tf.Translate (new Vector3(-0.2407185f, 1.113588f, 1.941305f));
        }
        // When the cloth reports a tear, tearFactor is written as 0 and then as the stored field.
        if(cloth.isTeared)
		{
            cloth.tearFactor = 0; // reset
            cloth.tearFactor = tearFactor;
        }
    }

    public virtual void  reset (){
        // drop runs first, and only then is the flag marked as not on its base.
        drop();
        attachedToBase = false;
        print("Flag is now UP FOR GRABS!");
    }

    public virtual Transform  dupTrans ( Transform origTF  ){
        // Each call adds a new GameObject to the scene; the caller owns it and must destroy it.
        Transform newTran = new GameObject().transform;
        newTran.position = origTF.position;
        newTran.rotation = origTF.rotation;
        // The copied localScale equals world scale only when origTF has no scaled parent, because
        // the new object has no parent.
        newTran.localScale = origTF.localScale;
        return newTran;
    }
}

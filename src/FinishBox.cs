/*
 * Shows finish effects. Start finds the Game and hides the four effect objects. Then finish,
 * through activate, plays finishSnd once and shows those objects again.
 */
using System;
using UnityEngine;

[Serializable]
public class FinishBox : MonoBehaviour {

    Game g;

    public AudioClip finishSnd;
    public bool isLanded;

    public GameObject ps1;
    public GameObject ps2;
    public GameObject ps3;
    public GameObject ps4;
    int cTiresLanded;

    public virtual void  Start (){
        g = (Game) FindObjectOfType(typeof(Game));
        // Hiding the effects at start means they appear only after finish is called.
        reset();
    }

    public virtual void  finish (){
        activate();
    }

    public virtual void  reset (){
        ps1.active = false;
        ps2.active = false;
        ps3.active = false;
        ps4.active = false;
    }

    public virtual void  activate (){
        // Uses the AudioSource on this GameObject, which must be present.
        audio.PlayOneShot(finishSnd);
        ps1.active = true;
        ps2.active = true;
        ps3.active = true;
        ps4.active = true;
    }
}

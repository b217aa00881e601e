/*
 * A splash-screen button that starts a fresh game. Releasing it resets the saved unlockLevel and
 * trackNum to 1. It then slides its parent and the main camera's LoadingImg right every 0.04
 * seconds until the image reaches x 0 and Preload reports readyToRun, and loads scene
 * Game.offsetLevelNum. Hover swaps textures and plays a sound with no active check.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class splash_btn_NewGame : MonoBehaviour
{
    private GameObject loadingImg;
    public Texture btnTexture;
    public Texture btnTextureOV;
    public AudioClip soundhover;
    public AudioClip beep;

    public void Awake()
    {
        loadingImg = Camera.main.transform.FindChild("LoadingImg").gameObject;
    }

    public void Start()
    {
        renderer.material.mainTexture = btnTexture;
    }

    public void OnMouseEnter()
    {
        audio.PlayOneShot(soundhover);
        renderer.material.mainTexture = btnTextureOV;
    }

    public void OnMouseExit()
    {
        renderer.material.mainTexture = btnTexture;
    }

    public IEnumerator OnMouseUp()
    {
        audio.PlayOneShot(beep);
        renderer.material.mainTexture = btnTexture;
        // Progress is overwritten before the wait, so it is lost even if the scene load is never
        // reached.
        PlayerPrefs.SetInt("unlockLevel", 1);
        PlayerPrefs.SetInt("trackNum", 1);
        while (true)
        {
            Vector3 parentPos = transform.parent.transform.localPosition;
            // Unlike the Continue button, the parent moves 0.2 per step, the same rate as the
            // loading image.
            parentPos.x += 0.2f;
            transform.parent.transform.localPosition = parentPos;
            if (!(loadingImg.transform.localPosition.x >= 0))
            {
                Vector3 imgPos = loadingImg.transform.localPosition;
                imgPos.x += 0.2f;
                loadingImg.transform.localPosition = imgPos;
            }
            else
            {
                ((Preload)Camera.main.GetComponent(typeof(Preload))).progText.gameObject.active = true;
                if (((Preload)Camera.main.GetComponent(typeof(Preload))).readyToRun)
                {
                    break;
                }
            }
            yield return new WaitForSeconds(0.04f);
        }
        Application.LoadLevel(Game.offsetLevelNum);
    }

    public virtual void Main()
    {
    }
}

/*
 * A splash-screen button that resumes play from saved progress. Start reads unlockLevel and
 * trackNum from PlayerPrefs, sets itself active only when unlockLevel is positive (otherwise
 * tinting grey), and stores trackNum 1 when none is saved. Hover sounds and texture swaps happen
 * only while active. On release a coroutine slides the button's parent and the camera's LoadingImg
 * child right every 0.04 seconds until the image reaches x 0 and the main camera's Preload reports
 * readyToRun, then loads gotoSceneNum or the saved track's scene.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class splash_btn_Continue : MonoBehaviour
{
    public String parentSiteURL = "QuadaRia.com";

    private GameObject loadingImg;
    public Texture btnTexture;
    public Texture btnTextureOV;
    public AudioClip snd_Hover;
    public AudioClip snd_MouseUp;
    public bool isActive;

    public int gotoSceneNum;

    private int unlockLevel;

    private int trackNum = 1;

    public void Awake()
    {
        // LoadingImg must be a direct child of the main camera; if FindChild returns null, reading
        // gameObject throws here.
        loadingImg = Camera.main.transform.FindChild("LoadingImg").gameObject;
    }

    public void Start()
    {
        renderer.material.mainTexture = btnTexture;

        try
        {

            // GetInt returns 0 for a missing key, so on a first run unlockLevel is 0; the value 1
            // applies only when the read throws.
            unlockLevel = PlayerPrefs.GetInt("unlockLevel");
        }

        catch (Exception e)
        {
            print(e.ToString());
            unlockLevel = 1;

        }
        // isActive is set true only here; with unlockLevel 0 it keeps its Inspector value and only
        // the grey tint is applied.
        if (unlockLevel > 0)
        {
            isActive = true;
        }
        else
        {
            renderer.material.color = Color.grey;
        }


        try
        {
            trackNum = PlayerPrefs.GetInt("trackNum");
        }

        catch (Exception e)
        {
            print(e.ToString());
        }

        // 0 means no track was saved, since GetInt defaults to 0; writing 1 back means later
        // reads, including the one before loading, also see 1.
        if (trackNum == 0)
        {
            trackNum = 1;
            PlayerPrefs.SetInt("trackNum", trackNum);
            print("initialize trackNum for first time!");

        }
    }

    public void OnMouseEnter()
    {
        if (!isActive)
        {
            return;
        }
        audio.PlayOneShot(snd_Hover);
        renderer.material.mainTexture = btnTextureOV;
    }

    public void OnMouseExit()
    {
        if (!isActive)
        {
            return;
        }
        renderer.material.mainTexture = btnTexture;
    }

    public IEnumerator OnMouseUp()
    {
        if (!isActive)
        {
            yield break;
        }
        print("ContinueBtn.OnMouseUp:  trackNum=" + trackNum);

        print("ContinueBtn.OnMouseUp:  unlockLevel=" + unlockLevel);


        audio.PlayOneShot(snd_MouseUp);
        renderer.material.mainTexture = btnTexture;
        // Each pass moves the parent 0.4 and the image 0.2 to the right, so an image starting at x
        // -1 needs about five 0.04 s steps before the readiness check begins.
        while (true)
        {
            Vector3 parentPos = transform.parent.transform.localPosition;
            parentPos.x += 0.4f;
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
                // Once the image is in place the progress text is shown, and the loop keeps
                // waiting in 0.04 s steps until Preload sets readyToRun.
                if (((Preload)Camera.main.GetComponent(typeof(Preload))).readyToRun)
                {
                    break;
                }
            }
            yield return new WaitForSeconds(0.04f);
        }
        print("trackNum=" + trackNum);
        print("Preload.offsetLevelNum=" + Game.offsetLevelNum);
        print("LOADING:" + (trackNum + Game.offsetLevelNum));

        // A nonzero gotoSceneNum overrides the saved track and loads that build index directly.
        if (gotoSceneNum != 0)
        {

            Application.LoadLevel(gotoSceneNum);
        }

        else
        {

            // Track scenes follow Game.offsetLevelNum in the build order, e.g. track 3 with an
            // offset of 2 loads scene 5.
            trackNum = PlayerPrefs.GetInt("trackNum");
            Application.LoadLevel(trackNum + Game.offsetLevelNum);

        }
    }

    public virtual void Main()
    {
    }
}

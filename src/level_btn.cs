/*
 * Level select button that is usable only when the saved "unlockLevel" is at least its
 * btnLevelNum, and shows a lock child otherwise. A click runs a coroutine that slides the button's
 * parent away and the camera's loading image into place. It then waits for Preload to report
 * readyToRun, saves the track number and loads the scene at btnLevelNum plus Game.offsetLevelNum.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[Serializable]
public class level_btn : MonoBehaviour
{
public int btnLevelNum;
private GameObject loadingImg;
public AudioClip snd_Hover;
public AudioClip snd_MouseUp;
public bool isActive;
public float br;
private int unlockLevel;
private int trackNum;
private GameObject lockImg;

public level_btn()
{
    btnLevelNum = 1;
    br = 0.5f;
    trackNum = 1;
}

public virtual void Awake()
{
    loadingImg = Camera.main.transform.FindChild("LoadingImg").gameObject;
    lockImg = transform.FindChild("lock").gameObject;
}

public virtual void Start()
{
    renderer.material.color = new Color(br, br, br);
    try {
        // PlayerPrefs.GetInt returns 0 for a missing key, which leaves every button with
        // btnLevelNum 1 or more locked. The fallback of 1 applies only if the call throws.
        unlockLevel = PlayerPrefs.GetInt("unlockLevel");
    }
    catch (Exception e) {
        print(e.ToString());
        unlockLevel = 1;
    }
    if (unlockLevel >= btnLevelNum)
        isActive = true;
    else
        renderer.material.color = new Color(0.2f, 0.2f, 0.2f);
    lockImg.active = !isActive;
}

public virtual void OnMouseEnter()
{
    if (!isActive) return;
    audio.PlayOneShot(snd_Hover);
    renderer.material.color = new Color(0.9f, 0.9f, 0.9f);
}

public virtual void OnMouseExit()
{
    if (!isActive) return;
    renderer.material.color = new Color(br, br, br);
}

public virtual IEnumerator OnMouseUp()
{
    if (!isActive) yield break;
    audio.PlayOneShot(snd_MouseUp);
    renderer.material.color = new Color(br, br, br);
    while (true) {
        Vector3 parentPosition = transform.parent.transform.localPosition;
        parentPosition.x += 0.4f;
        transform.parent.transform.localPosition = parentPosition;
        // Every 0.04 s the parent moves 0.4 and the loading image 0.2 along x until the image
        // reaches x 0. Starting from -1, that takes about 5 steps.
        if (!(loadingImg.transform.localPosition.x >= 0)) {
            Vector3 loadingPosition = loadingImg.transform.localPosition;
            loadingPosition.x += 0.2f;
            loadingImg.transform.localPosition = loadingPosition;
        } else {
            ((Preload)Camera.main.GetComponent(typeof(Preload))).progText.gameObject.active = true;
            if (((Preload)Camera.main.GetComponent(typeof(Preload))).readyToRun) {
                break;
            }
        }
        yield return new WaitForSeconds(0.04f);
    }
    trackNum = btnLevelNum;
    PlayerPrefs.SetInt("trackNum", trackNum);
    print("trackNum=" + trackNum);
    print("Preload.offsetLevelNum=" + Game.offsetLevelNum);
    print("LOADING:" + (trackNum + Game.offsetLevelNum));
    // For example, btnLevelNum 3 with an offset of 2 loads scene index 5.
    Application.LoadLevel(trackNum + Game.offsetLevelNum);
}
}

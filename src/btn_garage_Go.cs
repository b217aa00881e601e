/*
 * Garage "go" button that polls the shared lock flag from btn_garage_Arrow each frame, showing a
 * locked texture and an on-screen message while the chosen car is locked. A click on an unlocked
 * choice tells the "Photon" object to load the chosen map, reveals the garage background and
 * title, and removes the button.
 */
using System;
using UnityEngine;

[Serializable]
public class btn_garage_Go : MonoBehaviour
{
private Game g;
public Texture btnTexture;
public Texture btnTextureOV;
public Texture btnTextureLocked;
public GUISkin customSkin;
private string msg;

public virtual void Start()
{
    renderer.material.mainTexture = btnTexture;
    g = (Game)FindObjectOfType(typeof(Game));
    GameObject.Find("garage_bg").renderer.enabled = false;
}

public virtual void OnMouseEnter() => renderer.material.mainTexture = btnTextureOV;

public virtual void OnMouseExit() => renderer.material.mainTexture = btnTexture;

public virtual void Update()
{
    if (btn_garage_Arrow.curChoiceLocked) {
        renderer.material.mainTexture = btnTextureLocked;
        msg = "Locked Until Level " + Game.reqLevelCars[btn_garage_Arrow.curChosenNum - 1];
        // A required level of 999999 or more marks a car as not yet available rather than
        // level-gated.
        if (Game.reqLevelCars[btn_garage_Arrow.curChosenNum - 1] >= 999999)
            msg = "Coming Soon!";
    }
    else if (renderer.material.mainTexture == btnTextureLocked) {
        renderer.material.mainTexture = btnTexture;
        msg = null;
    }
}

public virtual void OnMouseUp()
{
    if (!btn_garage_Arrow.curChoiceLocked) {
        renderer.material.mainTexture = btnTexture;
        GameObject.Find("Photon").SendMessage("loadChosenMap");
        GameObject.Find("garage_bg").renderer.enabled = true;
        GameObject.Find("screen_title").renderer.enabled = true;
        Destroy(gameObject);
    }
}

public virtual void OnGUI()
{
    if (msg != null) {
        GUI.skin = customSkin;
        GUIStyle style = GUI.skin.GetStyle("huge");
        // The text is drawn three times at 70% of screen height: a dark shadow offset by 4, a pale
        // highlight offset by -2, then the red main text on top. GetStyle returns the skin's own
        // style object, so these colour changes stay on it.
        float top = Screen.height * 0.7f;
        Rect rect = new Rect(4f, top + 4, Screen.width, Screen.height);
        style.normal.textColor = new Color(0.15f, 0.1f, 0.1f);
        GUI.Label(rect, msg, style);
        rect = new Rect(-2f, top - 2, Screen.width, Screen.height);
        style.normal.textColor = new Color(1f, 0.6f, 0.6f);
        GUI.Label(rect, msg, style);
        rect = new Rect(0f, top, Screen.width, Screen.height);
        style.normal.textColor = new Color(1f, 0.2f, 0.2f);
        GUI.Label(rect, msg, style);
    }
}
}

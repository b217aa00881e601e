/*
 * Image button that swaps textures on hover, hides its renderer whenever the screen is already
 * fullscreen, and on click switches to fullscreen at the current screen resolution.
 */
using System;
using UnityEngine;

[Serializable]
public class btn_fullscreen : MonoBehaviour
{
private Game g;
public Texture btnTexture;
public Texture btnTextureOV;

public virtual void Start()
{
    renderer.material.mainTexture = btnTexture;
    g = (Game)FindObjectOfType(typeof(Game));
}

public virtual void OnMouseEnter() => renderer.material.mainTexture = btnTextureOV;

public virtual void OnMouseExit() => renderer.material.mainTexture = btnTexture;

/// <summary>
/// This runs every frame, so the button reappears once fullscreen is left.
/// </summary>
public virtual void Update() => gameObject.renderer.enabled = !Screen.fullScreen;

public virtual void OnMouseUp()
{
    renderer.material.mainTexture = btnTexture;
    Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
}
}

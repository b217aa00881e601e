/*
 * Menu button that swaps to its hover texture with a sound on mouse enter, restores its texture on
 * exit, and on click only plays the click sound.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[Serializable]
public class menu_btn_Continue : MonoBehaviour
{
public Texture btnTexture;
public Texture btnTextureOV;
public AudioClip snd_Hover;
public AudioClip snd_MouseUp;

public virtual void Start() => renderer.material.mainTexture = btnTexture;

public virtual void OnMouseEnter()
{
    audio.PlayOneShot(snd_Hover);
    renderer.material.mainTexture = btnTextureOV;
}

public virtual void OnMouseExit() => renderer.material.mainTexture = btnTexture;

public virtual void OnMouseUp() => audio.PlayOneShot(snd_MouseUp);
}

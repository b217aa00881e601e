/*
 * A button that returns to the previous scene in build order: release plays a beep and loads the
 * current index minus 1. Awake destroys it when isEnabled is false. It dims to br when no hover
 * texture is assigned and brightens to white on hover.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class splash_btn_back : MonoBehaviour
{
    private Game g;

    public bool isEnabled = true;
    public Texture btnTexture;
    public Texture btnTextureOV;
    public AudioClip soundhover;
    public AudioClip beep;

    private float br = 0.8f;

    public void Awake()
    {
        if (!isEnabled)
        {
            Destroy(gameObject);
        }
    }

    public void Start()
    {
        renderer.material.mainTexture = btnTexture;
        g = (Game)FindObjectOfType(typeof(Game));
        if (!btnTextureOV)
        {
            renderer.material.color = new Color(br, br, br);
        }
    }

    public void OnMouseEnter()
    {
        if (soundhover != null)
        {
            audio.PlayOneShot(soundhover);
        }
        if (btnTextureOV)
        {
            renderer.material.mainTexture = btnTextureOV;
        }
        else
        {
            renderer.material.color = new Color(1f, 1f, 1f);
        }
    }

    public void OnMouseExit()
    {
        renderer.material.mainTexture = btnTexture;
        renderer.material.color = new Color(br, br, br);
    }

    public void OnMouseUp()
    {
        audio.PlayOneShot(beep);
        renderer.material.mainTexture = btnTexture;
        // Relies on the previous build index being the screen to go back to; for example, from
        // scene 4 it loads scene 3.
        Application.LoadLevel(Application.loadedLevel - 1);
    }

    public virtual void Main()
    {
    }
}

/*
 * A toggle that pauses and silences all audio through AudioListener, by click or by pressing M.
 * muteLevel mirrors the listener: 1 means playing with btnTexture shown, 0 means paused at volume
 * 0 with btnTexture2. Awake syncs muteLevel and the texture to AudioListener.pause, which is
 * global state that outlives this component.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class splash_btn_mute : MonoBehaviour
{
    public bool isEnabled = true;
    public Texture btnTexture;
    public Texture btnTexture2;
    public AudioClip soundhover;
    public AudioClip beep;

    private int muteLevel = 1;

    private float br = 0.5f;

    public void Awake()
    {
        if (!isEnabled)
        {
            Destroy(gameObject);
        }
        if (AudioListener.pause == false)
        {
            muteLevel = 1;
            renderer.material.mainTexture = btnTexture;
        }
        else
        {
            muteLevel = 0;
            renderer.material.mainTexture = btnTexture2;
        }
    }

    public void Start()
    {
        // The button is dimmed to br at rest and brightened to white only while hovered.
        renderer.material.color = new Color(br, br, br);
    }

    public void OnMouseEnter()
    {
        if (soundhover != null) {
            audio.PlayOneShot(soundhover);
        }
        renderer.material.color = new Color(1f, 1f, 1f);
    }

    public void OnMouseExit()
    {
        renderer.material.color = new Color(br, br, br);
    }

    public void OnMouseUp()
    {
        audio.PlayOneShot(beep);
        // Both pause and volume are set, so unmuting also forces volume back to 1 even if it was
        // changed elsewhere.
        if (muteLevel == 0)
        {
            muteLevel = 1;
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            renderer.material.mainTexture = btnTexture;
        }
        else
        {
            muteLevel = 0;
            AudioListener.pause = true;
            AudioListener.volume = 0f;
            renderer.material.mainTexture = btnTexture2;
        }
    }

    public void Update()
    {
        // The M key runs the same toggle as a click, without the beep and without needing hover;
        // the two copies must be kept in step when either changes.
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (muteLevel == 0)
            {
                muteLevel = 1;
                AudioListener.pause = false;
                AudioListener.volume = 1f;
                renderer.material.mainTexture = btnTexture;
            }
            else
            {
                muteLevel = 0;
                AudioListener.pause = true;
                AudioListener.volume = 0f;
                renderer.material.mainTexture = btnTexture2;
            }
        }
    }

    public virtual void Main()
    {
    }
}

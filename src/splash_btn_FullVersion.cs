/*
 * A link button that opens a site in the browser, with behaviour set by Game's sponsor and link
 * settings. Awake removes it when isEnabled is false; with a sponsor set, the sponsor becomes the
 * target host, the collider is disabled in scene 0 and the button is destroyed in scenes past
 * Game.offsetLevelNum. Hover and click are ignored while the Game found at Start is in "race"
 * mode. Hover swaps textures or brightens the button, and exit restores both texture and tint.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class splash_btn_FullVersion : MonoBehaviour
{
    private String parentSiteURL = "quadaria.com";

    private Game g;

    public bool isEnabled = true;
    public Texture btnTexture;
    public Texture btnTextureOV;
    public String levelToLoad;
    public AudioClip soundhover;
    public AudioClip beep;
    public bool QuitButton;

    private float br = 0.6f;

    public void Awake()
    {
        if (!isEnabled)
        {
            // Destroy takes effect at the end of the frame, so the rest of Awake still runs.
            Destroy(gameObject);
        }
        // Boo truthiness is used here, so a null sponsor keeps the default parentSiteURL.
        if (RuntimeServices.ToBool(Game.sponsor))
        {
            parentSiteURL = Game.sponsor.ToString();
            if (Application.loadedLevel == 0)
            {
                gameObject.collider.enabled = false;
            }
            else if (Application.loadedLevel > Game.offsetLevelNum)
            {
                Destroy(gameObject);
            }
        }
    }

    public void Start()
    {
        renderer.material.mainTexture = btnTexture;
        g = (Game)FindObjectOfType(typeof(Game));
        // Without a hover texture the button is dimmed to br and brightened to 0.9 on hover
        // instead of swapping textures.
        if (!btnTextureOV)
        {
            renderer.material.color = new Color(br, br, br);
        }
    }

    public void OnMouseEnter()
    {
        if (g != null && g.mode == "race")
        {
            return;
        }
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
            renderer.material.color = new Color(0.9f, 0.9f, 0.9f);
        }
    }

    public void OnMouseExit()
    {
        renderer.material.mainTexture = btnTexture;
        renderer.material.color = new Color(br, br, br);
    }

    public void OnMouseUp()
    {
        if (g != null && g.mode == "race")
        {
            return;
        }
        audio.PlayOneShot(beep);
        renderer.material.mainTexture = btnTexture;
        // "openURL" mode opens the page directly; otherwise JavaScript is run in the page, opening
        // a new tab for the "agame.com" sponsor and replacing the top window for every other case.
        if (Game.outgoingLinksVers == "openURL")
        {
            Application.OpenURL("http://" + parentSiteURL);
        }
        else if (object.Equals(Game.sponsor, "agame.com"))
        {
            Application.ExternalEval("window.open('http://" + parentSiteURL + "', '_blank');");
        }
        else
        {
            Application.ExternalEval("window.open('http://" + parentSiteURL + "', '_top');");
        }
    }

    public virtual void Main()
    {
    }
}

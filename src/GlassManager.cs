using UnityEngine;

public struct GlassMark{
    public Color[] markTexture;
	//Kind of texture constructor to help passing info from one script to another
	public GlassMark(Color[] p_markTexture){
        markTexture = p_markTexture;
    }
}

public class GlassManager : MonoBehaviour {	
	
	//Time for the next audio-play
	public static float timeToPlayAudio;
	
	// Use this for initialization
	void Start () {
		timeToPlayAudio = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Static, so each GlassManager instance subtracts every frame; the value keeps falling
		// below zero.
		timeToPlayAudio -= Time.deltaTime;
	}
}

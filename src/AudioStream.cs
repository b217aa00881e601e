using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AudioStream : MonoBehaviour
{
	private string filename;
	[HideInInspector]
	public AudioSource src_audio;
	[HideInInspector]
	public AssetBundleRequest req;
	
	public AudioStream()
	{
		this.filename = string.Empty;
	}
	
	public virtual IEnumerator  Start ()
	{
		this.src_audio = ((AudioSource)(this.gameObject.AddComponent(typeof(AudioSource))));
		// The bundle file and the clip inside it must both be named music_ plus the level name.
		this.filename = "music_" + Application.loadedLevelName;
		WWW www = new WWW("http://assets.example/games/Bundles/" + this.filename + ".unity3d");
		yield return www;
		this.req = www.assetBundle.LoadAsync(this.filename, typeof(AudioClip));
		yield return this.req;
		// Polls every 0.2 seconds in case the request is not ready after the yield; a finished
		// request without the clip ends here.
		while (!this.req.isDone)
		{
			print(this.req.progress);
			yield return new WaitForSeconds(0.2f);
		}
		if (!this.req.asset)
		{
			print(this.req.asset);
			yield break;
		}
		print(this.src_audio + ":" + this.req + ":" + this.req.asset);
		this.src_audio.clip = ((AudioClip)(this.req.asset));
		// The clip stays loaded; the bundle is let go, so the level can load it again.
		www.assetBundle.Unload(false);
		this.src_audio.volume = 0.4f;
		this.src_audio.loop = true;
		print(this.src_audio.isPlaying + ":" + this.src_audio.clip);
		// Starts only a ready clip that is not already playing. Otherwise the clip is assigned but
		// not started here.
		if (!this.src_audio.isPlaying && this.src_audio.clip.isReadyToPlay)
		{
			this.src_audio.Play();
		}
		yield break;
	}
}

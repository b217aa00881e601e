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
		filename = string.Empty;
	}
	
	public virtual IEnumerator  Start ()
	{
		src_audio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		// The bundle file and the clip inside it must both be named music_ plus the level name.
		filename = "music_" + Application.loadedLevelName;
		WWW www = new WWW("http://assets.example/games/Bundles/" + filename + ".unity3d");
		yield return www;
		req = www.assetBundle.LoadAsync(filename, typeof(AudioClip));
		yield return req;
		// Polls every 0.2 seconds in case the request is not ready after the yield; a finished
		// request without the clip ends here.
		while (!req.isDone)
		{
			print(req.progress);
			yield return new WaitForSeconds(0.2f);
		}
		if (!req.asset)
		{
			print(req.asset);
			yield break;
		}
		print(src_audio + ":" + req + ":" + req.asset);
		src_audio.clip = (AudioClip)req.asset;
		// The clip stays loaded; the bundle is let go, so the level can load it again.
		www.assetBundle.Unload(false);
		src_audio.volume = 0.4f;
		src_audio.loop = true;
		print(src_audio.isPlaying + ":" + src_audio.clip);
		// Starts only a ready clip that is not already playing. Otherwise the clip is assigned but
		// not started here.
		if (!src_audio.isPlaying && src_audio.clip.isReadyToPlay)
		{
			src_audio.Play();
		}
		yield break;
	}
}

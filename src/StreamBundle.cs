/*
 * Streams the current level's scene bundle from cache or download. Its main asset replaces the
 * level's object of the same name and is tagged "city", then a music bundle is loaded and looped.
 * OnGUI drives the whole sequence: whenever no download is held, it starts StartDownload, or
 * LoadMusic when loadMusicOnly is set. It shows progress and sets isReady once the current request
 * is done. Both coroutines share the download field, so the progress shown belongs to the most
 * recent request. kill releases everything.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;


[System.Serializable]
public class StreamBundle : MonoBehaviour
{
	public GUISkin customSkin = null;
	public bool loadMusicOnly = false;
	Game g;
	public string versionNum = string.Empty;
	string loadingDescription = string.Empty;
	WWW download;
	AssetBundle assetBundle;
	AssetBundle bundleMusic;
	AudioSource src_audio;
	GameObject instanced;
	[HideInInspector]
	public bool isReady = false;
	[HideInInspector]
	public bool isActive = true;

	public virtual void Awake ()
	{
			g = (Game)FindObjectOfType(typeof(Game));
			isReady = false;
			isActive = true;
	}
	
	public virtual void Start ()
	{
			// With Game.dbNetOff set, the streamer removes itself.
			if (Game.dbNetOff) Destroy (gameObject);
			
	}

	public virtual IEnumerator StartDownload ()
	{			
			loadingDescription = "Scene";
			isActive = true;
			isReady = false;
			string fileUrlStr = Application.loadedLevelName + versionNum + ".unity3d";
			// The file name includes versionNum, so a new versionNum is fetched as a separate
			// cache entry.
			download = WWW.LoadFromCacheOrDownload (fileUrlStr, 1);
			yield return download;
			if (download != null) {
					// A bundle that is already held is kept, and the new download's bundle is not
					// taken.
					if (assetBundle == null) {
							assetBundle = download.assetBundle;
					}	else
						Debug.Log ("Asset Bundle already loaded!  (aborting)");
					if (assetBundle != null) {
							object asset = assetBundle.mainAsset;
							if (asset != null) {
									// The scene object named after the level is destroyed so the
									// streamed copy takes its place.
									Destroy (GameObject.Find (Application.loadedLevelName));
									instanced = (GameObject)Instantiate ((Object)asset);
									instanced.tag = "city";
									// Levels other than "City" get an LOD component if the asset
									// lacks one.
									if (instanced.GetComponent ("LOD") == null && Application.loadedLevelName != "City")
										instanced.AddComponent ("LOD");
											
									// Music loading starts only after the scene asset has been
									// instantiated.
									StartCoroutine_Auto(LoadMusic());
							}	else {
									Debug.Log("Couldnt load resource");
							}
					} else { 
							Debug.Log("Couldnt load resource");
					}
		}
	}
	
	
	public virtual IEnumerator LoadMusic ()
	{
			loadingDescription = "Music";
			isActive = true;
			isReady = false;
			// Each LoadMusic call adds another AudioSource to this object.
			src_audio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			string url = "music_" + Application.loadedLevelName + ".unity3d";
			download = new WWW (url);
			yield return download;
			if (download != null) {
					if (bundleMusic == null) {
							bundleMusic = download.assetBundle;
					}	else
						Debug.Log ("Asset Bundle already loaded!  (aborting)");
					if (bundleMusic != null) {
							string assetName = "music_" + Application.loadedLevelName;
							object asset = bundleMusic.Load (assetName);
							if (asset != null) {
									src_audio.clip = (AudioClip)asset;
									src_audio.volume = 0.4f;
									src_audio.loop = true;
									print (src_audio.isPlaying + ":" + src_audio.clip);							
									if (!src_audio.isPlaying && src_audio.clip.isReadyToPlay) src_audio.Play ();
							}	else {
									Debug.Log("Couldnt load resource");
							}
					} else { 
							Debug.Log("Couldnt load resource");
					}
			}
	}

	
	public virtual void OnGUI ()
	{
			if (!isActive) return;
			GUI.skin = customSkin;
			int progress = 0;
			// StartCoroutine runs the coroutine up to its first yield, so download is already
			// assigned when this call returns.
			if (download == null) {
					if (loadMusicOnly) {
							StartCoroutine_Auto (LoadMusic ());
					}	else {
							StartCoroutine_Auto (StartDownload ());	
					}
			}	else {
					if (download.error == null) {
							progress = UnityBuiltins.parseInt (download.progress * 100);
					}	else {
							print ("Error=" + download.error);
					}
			}
			if (download.isDone) {
					isReady = true;
			}	else {
					GUI.Label (new Rect (Screen.width / 2 - 64, Screen.height - 100, 256, 40), "Loading " + loadingDescription + ": " + progress + "%");
			}
			
	}
	
	public virtual void OnApplicationQuit ()
	{
			kill ();
	}
	
	/// <summary>
	/// Every release is guarded by a null check, so a repeated call only sets isActive again.
	/// </summary>
	public virtual void kill ()
	{
			isActive = false;
			if (instanced != null) Destroy (instanced);
			if (download != null) {
					download.Dispose ();
					download = null;
			}
			if (assetBundle != null) {
					assetBundle.Unload (true);
					assetBundle = null;
			}
			if (bundleMusic != null) {
					bundleMusic.Unload (true);
					bundleMusic = null;
			}
	}
}

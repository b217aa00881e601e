/*
 * On its first GUI pass, starts downloading an asset bundle named after the current level, then
 * loads the "aCity" scene additively once the bundle arrives. While this runs it shows percent
 * progress or the download error.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;


[System.Serializable]
public class StreamAdditiveScene : MonoBehaviour
{
	[HideInInspector]
	public bool ready;
	WWW download;
	AssetBundle assetBundle;
	
	public virtual IEnumerator StartDownload ()
	{
			download = new WWW ("http://bundles.example/games/Bundles/a" + Application.loadedLevelName);
			yield return download;
			assetBundle = download.assetBundle;
			Application.LoadLevelAdditive ("aCity");
			
	}
	
	public virtual void OnGUI ()
	{
			GUILayout.Space (Screen.height / 2);
			GUILayout.BeginHorizontal ();
			if (download == null) {
					StartCoroutine_Auto (StartDownload ());
			}	else {
					if (download.error == null) {
							int percent = UnityBuiltins.parseInt (download.progress * 100);
							GUILayout.Label (percent + "%");
							// The button appears only after the download finishes, and it releases
							// both the request and the bundle's loaded objects.
							if (download.isDone && GUILayout.Button ("Unload Resource")) {
									download.Dispose ();
									// With download null again, the next GUI pass starts a new
									// download.
									download = null;
									assetBundle.Unload (true);
									assetBundle = null;
							}
					}	else {
							GUILayout.Label (download.error);
					}
			}
			GUILayout.EndHorizontal ();
	}
}

/*
 * Drives a running battle with play commands and checks streamed content: the city model that
 * takes the place of the scene's Forest object, its music, the loading label drawn by GUI, and an
 * additive scene that downloads again after an unload.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StreamingTests : WithWebServer {
	[Fact]
	public void TheMapsBundleReplacesItsModelAndItsMusicPlaysUntilKilled() {
		Play play = Play.Battle();
		GameObject city = GameObject.FindGameObjectWithTag("city");
		// The city is an instantiated copy, hence the (Clone) suffix, and no object named Forest
		// is left.
		Assert.Equal("Forest(Clone)", city.name);
		Assert.NotNull(city.GetComponent<LOD>());
		Assert.Null(GameObject.Find("Forest"));
		StreamBundle stream = Play.Find<StreamBundle>("StreamBundle");
		// Flattens the clip names played by every AudioSource on the stream object; music_Forest
		// must be the only one.
		Assert.Equal(new[] { "music_Forest" }, stream.GetComponents(typeof(AudioSource)).Cast<AudioSource>().SelectMany(a => a.played));
		Assert.True(stream.isReady);
		stream.kill();
		play.Do("wait 0.1");
		Assert.False(GameObject.FindGameObjectWithTag("city"));
		Assert.False(stream.isActive);
		// A second StreamBundle on a fresh object starts loading: after 0.02 s the label reads 0%,
		// and after 0.1 s more no loading label remains.
		GameObject again = new GameObject("StreamBundle2");
		again.AddComponent<StreamBundle>();
		play.Do("wait 0.02");
		Assert.Contains("Label: Loading Scene: 0%", GUI.LastPass);
		play.Do("wait 0.1");
		Assert.DoesNotContain(GUI.LastPass, l => l.StartsWith("Label: Loading"));
	}

	[Fact]
	public void AudioStreamPlaysTheLevelsMusicAndTheAdditiveSceneLoadsTheCity() {
		Play play = Play.Battle();
		AudioStream music = new GameObject("music").AddComponent<AudioStream>();
		play.Do("wait 0.5");
		Assert.Equal("music_Forest", music.src_audio.clip.name);
		Assert.True(music.src_audio.isPlaying);
		new GameObject("additive").AddComponent<StreamAdditiveScene>();
		play.Do("wait 0.1");
		Assert.True(GameObject.Find("aCity"));
		Assert.Contains("Label: 100%", GUI.LastPass);
		play.Do("click Unload Resource", "wait 0.1");
		// Unloaded, the next pass downloads it again.
		Assert.Contains("Label: 100%", GUI.LastPass);
		// The reload adds a second aCity instead of replacing the first.
		Assert.Equal(2, Object.FindObjectsOfType(typeof(GameObject)).Count(o => o.name == "aCity"));
		play.NoErrors();
	}
}

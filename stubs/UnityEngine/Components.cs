// Stand-in for the Unity 4 engine: the built-in components and assets the project uses. Nothing is
// drawn or heard: renderers keep their state, an AudioSource records what it was asked to play.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object { public int width = 64, height = 64; }
	public class Texture2D : Texture {}
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() {}
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material mat = new Material();
		public Material material { get { return mat; } set { mat = value != null ? new Material(value) : null; } }
		public Material sharedMaterial { get { return mat; } set { mat = value; } }
		/// <summary>The model's size in its own space (a unit cube when the host sets none).</summary>
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size)); } }
	}
	public class MeshRenderer : Renderer {}

	public class AudioClip : Object { public float length = 1; public bool isReadyToPlay = true; }
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>What it was asked to play, in order (the stand-in plays nothing).</summary>
		public readonly List<string> played = new List<string>();
		public void Play() { isPlaying = clip != null; played.Add(clip ? clip.name : "(none)"); }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { played.Add(c ? c.name : "(none)"); }
	}
	public static class AudioListener {
		public static bool pause;
		public static float volume = 1;
	}

	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1;
	}
	public class LensFlare : Behaviour {
		public bool active { get { return enabled; } set { enabled = value; } }
	}

	public class Animation : Behaviour {
		public bool isPlaying;
		public bool Play() { isPlaying = true; return true; }
	}

	public class TextMesh : Component {
		public string text = "";
	}
	public class GUIElement : Behaviour {}
	public class GUIText : GUIElement {
		public string text = "";
	}

	public class ParticleEmitter : Component {
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 1, maxEnergy = 1, minEmission = 10, maxEmission = 10;
		public Vector3 localVelocity, worldVelocity;
		public int particleCount { get; private set; }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { particleCount++; }
	}

	public class InteractiveCloth : Component {
		public float tearFactor;
		public bool isTeared;
	}
}

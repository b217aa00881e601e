// Stand-in for the Unity 4 engine: the built-in components and assets the project uses. Nothing is
// drawn or heard: renderers keep their state, an AudioSource records what it was asked to play.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object { public int width = 64, height = 64; }
	public class Texture2D : Texture {}
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		public Material() {}
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}
	public class PhysicMaterial : Object {}

	public class Renderer : Component {
		public bool enabled = true;
		Material mat = new Material();
		public Material material { get { return mat; } set { mat = value != null ? new Material(value) : null; } }
		public Material sharedMaterial { get { return mat; } set { mat = value; } }
		public Material[] materials { get { return new[] { mat }; } set { mat = value.Length > 0 ? value[0] : null; } }
		public bool castShadows, receiveShadows;
		/// <summary>The model's size in its own space (a unit cube when the host sets none).</summary>
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size)); } }
		public bool isVisible { get { return enabled; } }
	}
	public class MeshRenderer : Renderer {}
	public class LineRenderer : Renderer {}
	public class TrailRenderer : Renderer { public float time; }
	public class ParticleRenderer : Renderer {}

	public class AudioClip : Object { public float length = 1; public bool isReadyToPlay = true; }
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500, rolloffFactor = 1;
		public bool loop, playOnAwake, mute;
		public bool isPlaying { get; private set; }
		/// <summary>What it was asked to play, in order (the stand-in plays nothing).</summary>
		public readonly List<string> played = new List<string>();
		public void Play() { isPlaying = clip != null; played.Add(clip ? clip.name : "(none)"); }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { played.Add(c ? c.name : "(none)"); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
	}
	public static class AudioListener {
		public static bool pause;
		public static float volume = 1;
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1, range = 10;
		public LightType type = LightType.Point;
	}
	public class LensFlare : Behaviour {
		public float brightness = 1;
		public bool active { get { return enabled; } set { enabled = value; } }
	}
	public class Projector : Behaviour {}
	public class Skybox : Behaviour {}
	public class GUILayer : Behaviour {}
	public class FlareLayer : Behaviour {}

	public class Animation : Behaviour {
		public readonly List<string> playedClips = new List<string>();
		public bool isPlaying;
		public bool Play() { isPlaying = true; playedClips.Add("default"); return true; }
		public bool Play(string clip) { isPlaying = true; playedClips.Add(clip); return true; }
		public void CrossFade(string clip) { Play(clip); }
		public void Stop() { isPlaying = false; }
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1;
		public int fontSize;
	}
	public class GUIElement : Behaviour {}
	public class GUIText : GUIElement {
		public string text = "";
		public Material material = new Material();
		public Vector2 pixelOffset;
		public int fontSize;
	}
	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = Color.white;
		public Rect pixelInset;
	}

	public class ParticleEmitter : Component {
		public bool emit = true, enabled = true, useWorldSpace;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 1, maxEnergy = 1, minEmission = 10, maxEmission = 10;
		public Vector3 localVelocity, worldVelocity, rndVelocity;
		public int particleCount { get; private set; }
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { particleCount++; }
		public void ClearParticles() { particleCount = 0; }
	}
	public class ParticleAnimator : Component { public bool autodestruct; }
	public class EllipsoidParticleEmitter : ParticleEmitter {}

	public class InteractiveCloth : Component {
		public float tearFactor;
		public bool isTeared;
		public bool enabled = true;
	}
}

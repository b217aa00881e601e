/*
 * Plays a car's crash, skid and engine sounds through three AudioSources that init adds. init must
 * run before Crash or Skid, and later calls return early.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundController : MonoBehaviour {

	public AudioClip crashClip;
	public AudioClip skidClip;
	public AudioClip engineClip;

	private AudioSource crashSource;
	private AudioSource skidSource;
	private AudioSource engineSource;

	public virtual void init() {
		if (crashSource) return;
		crashSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		skidSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		skidSource.clip = skidClip;
		skidSource.loop = true;
		// The skid loop starts silent; Skid sets its volume.
		skidSource.volume = 0;
		engineSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		engineSource.clip = engineClip;
		engineSource.loop = true;
		// The engine loop starts only if a clip is set.
		if (engineClip) engineSource.Play();
	}

	public virtual void Crash(double volume) {
		crashSource.PlayOneShot(crashClip, (float)volume);
	}

	// The skid loop plays while the volume is above 0.
	public virtual void Skid(float volume) {
		skidSource.volume = volume;
		if (volume > 0 && !skidSource.isPlaying) skidSource.Play();
		else if (volume <= 0 && skidSource.isPlaying) skidSource.Stop();
	}
}

/*
 * Holds a single fade-time setting, defaulting to 1, and no behavior.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundToggler : MonoBehaviour
{
	public float fadeTime = 1f;
}

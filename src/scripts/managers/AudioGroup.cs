/*
 * Serializable clips that share one volume and one pitch (both default 1), plus a pauseable flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioGroup
{
	public List<AudioClip> clips = new List<AudioClip>();
	public float volume = 1f;
	public float pitch = 1f;
	public bool pauseable;
}

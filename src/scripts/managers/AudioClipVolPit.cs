/*
 * A serializable clip with its volume and pitch, both defaulting to 1.
 */
using UnityEngine;

[System.Serializable]
public class AudioClipVolPit
{
	public AudioClip clip;
	public float volume = 1f;
	public float pitch = 1f;
}

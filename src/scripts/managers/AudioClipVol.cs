/*
 * A serializable clip paired with its volume, which defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class AudioClipVol
{
	public AudioClip clip;
	public float volume = 1f;
}

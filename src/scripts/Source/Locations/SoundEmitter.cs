/*
 * Plays its one sound clip as a sound effect through the session's audio manager each time
 * EmitSound is called.
 */
using UnityEngine;

public class SoundEmitter : MonoBehaviour
{
	public AudioClipVolPit sfx;

	public void EmitSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfx);
	}
}

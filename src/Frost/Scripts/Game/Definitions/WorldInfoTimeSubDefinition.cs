/*
 * Serializable data for one time slot: a music clip and volume, delay and skip settings, and music
 * start, end and fade values in minutes.
 */
using UnityEngine;

[System.Serializable]
public class WorldInfoTimeSubDefinition : SubDefinition
{
	public AudioClip backgroundMusic;
	public float musicVolume = 1f;
	public bool delayable;
	public float skipSecs;
	public int musicStartMins;
	public int musicEndMins;
	public int musicFadeMins;
}

/*
 * Drives one AudioSource: the constructor starts it at the source's volume times the save data's
 * music or sound option (1 without save data), and every change goes through currentVolume and
 * Refresh. VolumeTo and FadeOut set the volume at once or tween it linearly, and FadeOut ends in
 * Stop; IsComplete then tells when Destructor can kill the tween and destroy the source.
 */
using UnityEngine;
using DG.Tweening;

public class AudioLink
{
	public AudioCategory audioCategory;
	public AudioClip audioClip;
	public AudioSource audioSource;
	public bool pauseable;
	public float currentVolume; // volume before the category's volume option

	private Tweener _volumeTweener;
	private bool _paused;
	private bool _stopped;

	public AudioLink(AudioCategory category, AudioClip audioClip, AudioSource audioSource, bool pauseable)
	{
		audioCategory = category;
		this.audioClip = audioClip;
		this.audioSource = audioSource;
		this.pauseable = pauseable;

		// Read before Refresh so the source's own volume becomes the unscaled base: 0.8 with a
		// music option of 0.5 plays at 0.4.
		currentVolume = audioSource.volume;
		Refresh();
		audioSource.Play();
	}

	// re-applies the volume options of the save data
	public void Refresh()
	{
		if (audioSource == null) { return; }

		SaveData saveData = (Game.Persistence != null) ? Game.Persistence.saveData : null;
		float categoryVolume = (saveData == null) ? 1f : (audioCategory == AudioCategory.MUSIC ? saveData.musicVol : saveData.soundVol);
		audioSource.volume = currentVolume * categoryVolume;
	}

	public void VolumeTo(float volume, float duration = 0f)
	{
		TweenUtils.KillTweener(_volumeTweener);
		if (duration <= 0f)
		{
			SetVolume(volume);
			return;
		}
		_volumeTweener = DOTween.To(() => currentVolume, SetVolume, volume, duration).SetEase(Ease.Linear);
	}

	// fades to silence, then stops: AudioManager removes it once complete
	public void FadeOut(float duration = 0f)
	{
		TweenUtils.KillTweener(_volumeTweener);
		if (duration <= 0f)
		{
			Stop();
			return;
		}
		// Stop runs only if this fade finishes; a later VolumeTo kills it, so the clip keeps
		// playing.
		_volumeTweener = DOTween.To(() => currentVolume, SetVolume, 0f, duration).SetEase(Ease.Linear).OnComplete(Stop);
	}

	public void Pause()
	{
		if (!pauseable || _paused || audioSource == null) { return; }
		_paused = true;
		audioSource.Pause();
	}

	public void Unpause()
	{
		if (!_paused) { return; }
		_paused = false;
		if (audioSource != null) { audioSource.UnPause(); }
	}

	public bool IsComplete()
	{
		// _paused keeps a paused source, which is not playing, from counting as finished; a
		// looping source finishes only when stopped or when the source is gone.
		return _stopped || audioSource == null || (!_paused && !audioSource.loop && !audioSource.isPlaying);
	}

	public void Destructor()
	{
		TweenUtils.KillTweener(_volumeTweener);
		_volumeTweener = null;
		if (audioSource != null)
		{
			audioSource.Stop();
			Object.Destroy(audioSource);
		}
		audioSource = null;
	}

	private void SetVolume(float volume)
	{
		currentVolume = volume;
		Refresh();
	}

	private void Stop()
	{
		_stopped = true;
		if (audioSource != null) { audioSource.Stop(); }
	}
}

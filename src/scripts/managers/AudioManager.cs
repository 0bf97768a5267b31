/*
 * Plays sound clips as AudioSource components added to the game camera, wrapping each in an
 * AudioLink that stays in one list until it reports completion. The clip and group Play overloads
 * both end in the clip overload, which is the only place links are created and tracked. Update
 * must be called regularly to destroy finished links. The other calls act on every tracked link:
 * refreshing, fading, or pausing them behind a flag so repeated Pause or Unpause calls have no
 * effect. Destructor ends all links and forgets group history.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager
{
    private bool _paused = false;
    private List<AudioLink> _playingAudio = new List<AudioLink>();

    //to keep track of which clip was last played for a group and picking a diff index
    private Dictionary<AudioGroup, int> _groupLastIndex = new Dictionary<AudioGroup, int>();

    public int playingAudioCount { get { return _playingAudio.Count; } }

    /// <summary>
    /// Returns null for a null clip. Otherwise it configures a new source, wraps it and registers
    /// it for cleanup in Update.
    /// </summary>
    public AudioLink Play(AudioCategory category, AudioClip audioClip, float volume = 1.0f, float pitch = 1.0f, bool pauseable = false, bool loop = false, float skipSecs = 0f)
    {
        if (audioClip == null) { return null; }

        AudioSource source = Game.Session.gameCamera.gameObject.AddComponent<AudioSource>();
        source.clip = audioClip;
        source.playOnAwake = false;
        // MUSIC always loops, whatever the loop argument says.
        source.loop = (loop || (category == AudioCategory.MUSIC));
        source.volume = volume;
        source.pitch = pitch;
        if (skipSecs > 0)
        {
            source.time = skipSecs;
        }

        AudioLink newAudioLink = new AudioLink(category, audioClip, source, pauseable);
        // A sound created while the session is paused gets its pauseable flag cleared, whatever
        // was passed in.
        if (Game.Session.paused) { newAudioLink.pauseable = false; }

        _playingAudio.Add(newAudioLink);
        return newAudioLink;

    }

    /// <summary>
    /// With a non-negative groupIndex it plays that clip. With the default of -1 it picks at
    /// random.
    /// </summary>
    public AudioLink Play(AudioCategory category, AudioGroup audioGroup, int groupIndex = -1)
    {
        if (audioGroup == null || audioGroup.clips.Count == 0) { return null; }

        if (groupIndex >= 0)
        {
            //reset group index to avoid errors
            groupIndex = Mathf.Clamp(groupIndex, 0, audioGroup.clips.Count - 1);
            return Play(category, audioGroup.clips[groupIndex], audioGroup.volume, audioGroup.pitch, audioGroup.pauseable);
        }

        //randomize(and don't repeat the last one)
        List<int> indexList = ListUtils.GetIndexList(audioGroup.clips);
        // This first pick is kept only when the list has one entry. Single-clip groups never
        // record a last index.
        int randomIndex = indexList[Random.Range(0, indexList.Count)];

        //More choices than one
        if (indexList.Count > 1)
        {
            // Remove deletes by value, so if the list holds 0, 1 and 2 and 1 was last, the redraw
            // is between 0 and 2.
            if (_groupLastIndex.ContainsKey(audioGroup)) { indexList.Remove(_groupLastIndex[audioGroup]); }

            randomIndex = indexList[Random.Range(0, indexList.Count)];
            _groupLastIndex[audioGroup] = randomIndex;
        }

        return Play(category, audioGroup.clips[randomIndex], audioGroup.volume, audioGroup.pitch, audioGroup.pauseable);
    }

    public AudioLink Play(AudioCategory category, AudioClipVolPit audioClipVolPit, bool loop = false)
    {
        if (audioClipVolPit == null || audioClipVolPit.clip == null) { return null; }
        return Play(category, audioClipVolPit.clip, audioClipVolPit.volume, audioClipVolPit.pitch, false, loop);
    }

    // Plays all sounds in AudioGroup. Reason for wrapping in AudioLink output is to allow for freezing these sounds.
    public List<AudioLink> PlayAll(AudioCategory category, AudioGroup audioGroup)
    {
        if (audioGroup == null || audioGroup.clips.Count == 0) { return null; }

        List<AudioLink> audioLinks = new List<AudioLink>();
        for (int i = 0; i < audioGroup.clips.Count; i++)
        {
            audioLinks.Add(Play(category, audioGroup, i));
        }
        return audioLinks;
    }

    public void Update()
    {
        if (_playingAudio.Count > 0)
        {
            for (int i = 0; i < _playingAudio.Count; i++)
            {
                if (_playingAudio[i].IsComplete())
                {
                    _playingAudio[i].Destructor();
                    // Stepping i back makes the loop check the element that shifted into the
                    // removed slot instead of skipping it.
                    _playingAudio.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    //refreshes the volume and pitch to adjust to any modifiers
    public void Refresh()
    {
        for (int i = 0; i < _playingAudio.Count; ++i)
        {
            _playingAudio[i].Refresh();
        }
    }

    //changes all playing sounds in category to a target volume
    public void VolumeToCategory(AudioCategory category, float volume, float duration)
    {
        for (int i = 0; i < _playingAudio.Count; ++i)
        {
            if (_playingAudio[i].audioCategory == category)
            {
                _playingAudio[i].VolumeTo(volume, duration);
            }
        }
    }

    //cuts off all audio in the specific category.
    public void FadeOutCategory(AudioCategory category, float duration)
    {
        for (int i = 0; i < _playingAudio.Count; ++i)
        {
            if (_playingAudio[i].audioCategory == category)
            {
                _playingAudio[i].FadeOut(duration);
            }
        }
    }

    //freeze all pausable audio, this happens when the game is paused.
    public void Pause()
    {
        if (_paused) { return; }
        _paused = true;

        for (int i = 0; i < _playingAudio.Count; ++i)
        {
            _playingAudio[i].Pause();
        }
    }

    //unfreeze all paused audio.
    public void Unpause()
    {
        if (!_paused) { return; }
        _paused = false;

        for (int i = 0; i < _playingAudio.Count; ++i)
        {
            _playingAudio[i].Unpause();
        }
    }

    /// <summary>
    /// Ends every tracked link, then empties both the list and the group history.
    /// </summary>
    public void Destructor()
    {
        for (int i = 0; i < _playingAudio.Count; ++i)
        {
            _playingAudio[i].Destructor();
        }
        _playingAudio.Clear();
        _groupLastIndex.Clear();
    }
}

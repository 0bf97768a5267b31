/*
 * Moves the player between Unity scenes and plays each scene's background music according to the
 * in-game time of day. TravelToScene records the destination and may fade a canvas overlay to
 * opaque; then OnTravelBegin starts a timer that Update watches. When the timer runs out, Update
 * advances the game clock, destroys the current World and loads the destination scene additively.
 * SceneArrival, given the new World, unloads the leftover scene, places the player and any
 * followers, restarts music and fades the overlay back out. Tracks live in _backgroundMusic, keyed
 * by their time window, and OnMinuteTick adjusts them every game minute; Destructor undoes the
 * constructor's event subscriptions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections.Generic;
using DG.Tweening;

public class WorldManager
{
    public delegate void WorldDelegate();

    private const float OVERLAY_FADE_DURATION = 0.25f;
    private const float MUSIC_FADE_DURATION = 1.0f;

    public event WorldDelegate SceneDepartEvent;
    public event WorldDelegate SceneArriveEvent;

    /// <summary>
    /// Set by SceneArrival. Update destroys its GameObject when the travel delay ends.
    /// </summary>
    private World _current;

    private WorldInfoDefinition _musicWorldInfo = null;
    /// <summary>
    /// One playing track per time window. Dictionary.Add throws on a duplicate key, so each start
    /// path first makes sure the window is absent, or clears the dictionary.
    /// </summary>
    private Dictionary<WorldInfoTimeSubDefinition, AudioLink> _backgroundMusic = new Dictionary<WorldInfoTimeSubDefinition, AudioLink>();

    /// <summary>
    /// Read once on the next unpause and then set back to null.
    /// </summary>
    private GameAction _reloadSceneGameAction;

    private bool _traveling = false;
    /// <summary>
    /// Where the player stood at departure; SceneArrival uses it when the target name is "*".
    /// </summary>
    private Vector3 _previousScenePosition = Vector2.zero;
    /// <summary>
    /// Read when the manager is created, so before any travel GetCurrentSceneName returns the
    /// starting scene.
    /// </summary>
    private string _destinationSceneName = SceneManager.GetActiveScene().name;
    private string _destinationTargetName = null;
    private bool _overlayOn = false;
    private float _fadeDuration;
    private float _travelDelay;
    /// <summary>
    /// True from OnTravelBegin until the delay runs out; Update does nothing at any other time.
    /// </summary>
    private bool _travelDelayCheck = false;
    private float _travelTimestamp;
    private int _fromClockMins;
    private int _toClockMins;

    /// <summary>
    /// Set when the player arrives through a building flagged musicDelayer. Tracks marked delayable
    /// are then held back until PlayDelayedBackgroundMusic runs.
    /// </summary>
    private bool _musicDelayed = false;

    public AudioClipVolPit _sfxTransition = null;

    private Tweener _overlayTweener;

    public WorldManager()
    {
        Game.Session.GamePauseEvent += new GameSession.GameSessionDelegate(OnGamePause);
        Game.Session.GameUnpauseEvent += new GameSession.GameSessionDelegate(OnGameUnpause);

        Game.Session.Clock.MinuteTickEvent += new ClockManager.ClockDelegate(OnMinuteTick);
    }

    public World current
    {
        get { return _current; }
    }

    public Dictionary<WorldInfoTimeSubDefinition, AudioLink> backgroundMusic
    {
        get { return _backgroundMusic; }
    }

    public GameAction reloadSceneGameAction
    {
        set { _reloadSceneGameAction = value; }
    }

    public bool overlayOn
    {
        set { _overlayOn = value; }
    }

    public float fadeDuration
    {
        set { _fadeDuration = value; }
    }

    public bool traveling
    {
        get { return _traveling; }
    }

    public void Update()
    {
        if (!_travelDelayCheck) { return; }

        if (_fromClockMins != _toClockMins)
        {
            // Moves the clock forward in step with the travel delay. For example, going from 600
            // to 660 minutes with a 2-second delay gives a fraction of 0.5 at 1 second, so the
            // clock shows floor(630) = 630.
            Game.Session.Player.clockMinutesElapsed = Mathf.FloorToInt(Mathf.Lerp(_fromClockMins, _toClockMins, Mathf.Clamp((Game.Session.Lifetime(true) - _travelTimestamp) / _travelDelay, 0.0f, 1.0f)));
        }

        // With a travelDelay of 0, this passes on the first Update after OnTravelBegin.
        if (Game.Session.Lifetime(true) - _travelTimestamp >= _travelDelay)
        {
            _travelDelayCheck = false;
            // The avatar is moved under the session hook before the world is destroyed;
            // Object.Destroy also removes children, so the avatar would otherwise go with the
            // world.
            Game.Session.playerAvatar.transform.SetParent(Game.Session.hook.transform);
            Game.Session.playerAvatar.ClearNearbys();

            if (_fromClockMins != _toClockMins)
            {
                // Sets the exact target, because the floored lerp can stop a minute short.
                Game.Session.Player.clockMinutesElapsed = _toClockMins;
            }

            Object.Destroy(_current.gameObject);
            // Additive loading leaves the old scene loaded, and SceneArrival unloads it.
            SceneManager.LoadScene(_destinationSceneName, LoadSceneMode.Additive);
        }
    }

    private void OnGamePause()
    {
        // do nothing
    }

    private void OnGameUnpause()
    {
        if (_reloadSceneGameAction != null)
        {
            // boolValue clears followers first. In the call below, an empty stringValue reloads
            // the current scene, an empty stringValue2 becomes "*" (stay where the player stood),
            // and the overlay is always on.
            if (_reloadSceneGameAction.boolValue)
            {
                Game.Session.Player.ClearFollowCharacters();
            }

            Game.Session.World.TravelToScene(
                StringUtils.IsEmpty(_reloadSceneGameAction.stringValue) ? Game.Session.World.GetCurrentSceneName() : _reloadSceneGameAction.stringValue,
                StringUtils.IsEmpty(_reloadSceneGameAction.stringValue2) ? "*" : _reloadSceneGameAction.stringValue2,
                _reloadSceneGameAction.boolValue2,
                true,
                _reloadSceneGameAction.floatValue,
                _reloadSceneGameAction.floatValue2,
                _reloadSceneGameAction.intValue,
                _reloadSceneGameAction.audioClipVolPit
            );
            _reloadSceneGameAction = null;
        }
    }

    public void TravelToScene(string sceneName, string targetName, bool fadeBgMusic = false, bool useOverlay = true, float fadeDuration = 0, float travelDelay = 0, int skipMins = 0, AudioClipVolPit sfxTransition = null)
    {
        // Ignored while paused or already traveling, so two trips can never overlap.
        if ((Game.Session.paused) || (_traveling)) { return; }
        // An empty target is rejected, so a caller that wants to keep the player's position must
        // pass "*".
        if ((StringUtils.IsEmpty(sceneName)) || (StringUtils.IsEmpty(targetName))) { return; }

        _traveling = true;
        // The collider stays a trigger until SceneArrival sets it back.
        Game.Session.playerAvatar.character.circleCollider.isTrigger = true;
        _previousScenePosition = Game.Session.playerAvatar.character.transform.position;
        _destinationSceneName = sceneName;
        _destinationTargetName = targetName;
        _overlayOn = useOverlay;
        // A value of 0 selects the default fade of OVERLAY_FADE_DURATION seconds.
        _fadeDuration = fadeDuration == 0 ? OVERLAY_FADE_DURATION : fadeDuration;
        _travelDelay = travelDelay;
        _fromClockMins = Game.Session.Player.clockMinutesElapsed;
        // For example, leaving at 600 minutes with skipMins 30 targets 630; Update then moves the
        // clock across the travel delay.
        _toClockMins = _fromClockMins + skipMins;
        _sfxTransition = sfxTransition;

        if (_overlayOn)
        {
            TweenUtils.KillTweener(_overlayTweener);

            // The overlay first takes the camera's background colour at alpha 0. The tween below
            // then fades it to that colour at alpha 1 and calls OnTravelBegin when it finishes.
            Game.Session.gameCanvas.highOverlay.color = ColorUtils.ColorAlpha(Game.Session.gameCamera.camera.backgroundColor, 0);

            _overlayTweener = DOTween.To(() => Game.Session.gameCanvas.highOverlay.color, x => Game.Session.gameCanvas.highOverlay.color = x, ColorUtils.ColorAlpha(Game.Session.gameCanvas.highOverlay.color, 1), _fadeDuration).SetEase(Ease.Linear).OnComplete(OnTravelBegin);

            if (fadeBgMusic)
            {
                // Music fades over the same time as the overlay. When useOverlay is false,
                // fadeBgMusic has no effect.
                KillBackgroundMusic(_fadeDuration);
            }
        }
        else
        {
            OnTravelBegin();
        }
    }

    private void OnTravelBegin()
    {
        Game.Session.playerAvatar.character.UnliftObject();
        Game.Session.playerAvatar.character.AnimationTrigger("idle");

        _travelDelayCheck = true;
        // Update measures _travelDelay from this moment.
        _travelTimestamp = Game.Session.Lifetime(true);

        if (SceneDepartEvent != null)
        {
            SceneDepartEvent();
        }

        if (_sfxTransition != null)
        {
            Game.Session.Audio.Play(AudioCategory.SOUND, _sfxTransition);
        }
        // Cleared so each transition sound plays only once.
        _sfxTransition = null;
    }

    public void SceneArrival(World world)
    {
        // More than one loaded scene means the additive load left the previous scene behind.
        // Additive loading does not change the active scene, so GetActiveScene still returns the
        // old one.
        if (SceneManager.sceneCount > 1)
        {
            // unload the previous scene that we never unloaded
            SceneManager.UnloadScene(SceneManager.GetActiveScene());
        }

        _current = world;

        Game.Session.Characters.Refresh();

        Game.Session.playerAvatar.transform.SetParent(world.worldObjects.transform);
        Game.Session.playerAvatar.character.SetHorizontalDirection(Game.Session.playerAvatar.character.horizontalDirection, true);
        Game.Session.playerAvatar.character.alpha = 1.0f;
        Game.Session.playerAvatar.character.circleCollider.isTrigger = false;
        Game.Session.playerAvatar.character.UnfreezeMovement();
        Game.Session.playerAvatar.character.ResetAnimationTrigger("idle");

        // Ground that cannot be dug unequips the current item and refreshes the inventory display.
        if (!_current.worldInfoDefinition.digableGround)
        {
            Game.Session.Player.equippedSlotIndex = -1;
            Game.Session.playerAvatar.character.UnequipItem();
            Game.Session.gameCanvas.inventoryContainer.inventory.Refresh(false);
        }

        // where do we end up?
        bool positionFromSave = true;
        // Used only to place followers later; the player is placed by the target's arrival call or
        // set directly.
        Vector3 newPosition = Vector3.zero;

        // The world's debug spawn target is used only when travel gave no target name.
        if (StringUtils.IsEmpty(_destinationTargetName) && (!StringUtils.IsEmpty(world.worldDebug.playerSpawnTarget)))
        {
            _destinationTargetName = world.worldDebug.playerSpawnTarget;
        }

        if (!StringUtils.IsEmpty(_destinationTargetName))
        {
            if (_destinationTargetName == "*")
            {
                // "*" puts the player back where it stood in the scene it left.
                Game.Session.playerAvatar.character.transform.position = _previousScenePosition;
                positionFromSave = false;
                newPosition = _previousScenePosition + (Vector3.up * 0.5f); // height offset
            }
            else
            {
                GameObject targetObject = GameObject.Find(_destinationTargetName);

                if (targetObject != null)
                {
                    SavePointWB savePoint = targetObject.GetComponent<SavePointWB>();
                    Waypoint waypoint = targetObject.GetComponent<Waypoint>();
                    WaypointWB waypointWB = targetObject.GetComponent<WaypointWB>();
                    BuildingWB building = targetObject.GetComponent<BuildingWB>();
                    WarpPadWB warpPad = targetObject.GetComponent<WarpPadWB>();

                    // Components are tried in this order and the first match wins. If none match,
                    // or the object is not found, positionFromSave stays true and the fallback
                    // below runs.
                    if (savePoint != null)
                    {
                        savePoint.CharacterArrival(Game.Session.playerAvatar.character);

                        positionFromSave = false;
                        newPosition = savePoint.GetSpawnPosition(true);
                    }
                    else if (waypoint != null)
                    {
                        waypoint.CharacterArrival(Game.Session.playerAvatar.character);

                        positionFromSave = false;
                        newPosition = waypoint.GetSpawnPosition(true);
                    }
                    else if (waypointWB)
                    {
                        waypointWB.CharacterArrival(Game.Session.playerAvatar.character);

                        positionFromSave = false;
                        newPosition = waypointWB.GetSpawnPosition(true);
                    }
                    else if (building != null)
                    {
                        building.CharacterExit(Game.Session.playerAvatar.character);

                        positionFromSave = false;
                        newPosition = building.GetSpawnPosition(true);

                        // Read later by RefreshBackgroundMusic to hold back delayable tracks.
                        _musicDelayed = building.musicDelayer;
                    }
                    else if (warpPad != null)
                    {
                        warpPad.CharacterWarpIn(Game.Session.playerAvatar.character);

                        positionFromSave = false;
                        newPosition = warpPad.GetSpawnPosition(true);
                    }
                }
            }
        }

        if (positionFromSave)
        {
            SavePointWB savePoint = GameObject.FindObjectOfType<SavePointWB>();
            Waypoint waypoint = world.worldDebug.playerSpawnWaypoint != null ? world.worldDebug.playerSpawnWaypoint : GameObject.FindObjectOfType<Waypoint>();
            WaypointWB waypointWB = GameObject.FindObjectOfType<WaypointWB>();

            // A save point wins unless the world sets a debug spawn waypoint. After that come that
            // waypoint or the first Waypoint found, then a WaypointWB, and finally the origin.
            if ((savePoint != null) && (world.worldDebug.playerSpawnWaypoint == null))
            {
                savePoint.CharacterArrival(Game.Session.playerAvatar.character);
                newPosition = savePoint.GetSpawnPosition(true);
            }
            else if (waypoint != null)
            {
                waypoint.CharacterArrival(Game.Session.playerAvatar.character);
                newPosition = waypoint.GetSpawnPosition(true);
            }
            else if (waypointWB != null)
            {
                waypointWB.CharacterArrival(Game.Session.playerAvatar.character);
                newPosition = waypointWB.GetSpawnPosition(true);
            }
            else
            {
                Game.Session.playerAvatar.character.transform.position = Vector3.zero;
                newPosition = Vector3.zero + (Vector3.up * 0.5f); // height offset
            }
        }

        bool followersAllowed = !_current.worldInfoDefinition.noFollowersAllowed;
        // The toggle flips the world's default. For example, noFollowersAllowed true with the
        // toggle on allows followers.
        if (_current.noFollowersToggle)
        {
            followersAllowed = !followersAllowed;
        }

        if (followersAllowed)
        {
            if (Game.Session.Player.followCharacterDefinitions.Count > 0)
            {
                Character prevFollowChar = null;

                // Followers form a chain: the first follows the player and each later one follows
                // the one before it. All start at newPosition, facing the same way as the player.
                for (int i = 0; i < Game.Session.Player.followCharacterDefinitions.Count; ++i)
                {
                    Character followChar = Game.Session.Characters.GetCharacter(Game.Session.Player.followCharacterDefinitions[i]);
                    followChar.transform.position = newPosition;
                    followChar.SetHorizontalDirection(Game.Session.playerAvatar.character.horizontalDirection, true);
                    followChar.SetVerticalDirection(Game.Session.playerAvatar.character.verticalDirection);

                    if (prevFollowChar == null)
                    {
                        followChar.followCharacter = Game.Session.playerAvatar.character;
                    }
                    else
                    {
                        followChar.followCharacter = prevFollowChar;
                    }
                    prevFollowChar = followChar;
                }
            }
        }
        else if (_current.worldInfoDefinition.clearFollowers)
        {
            Game.Session.Player.ClearFollowCharacters();
        }

        // Music restarts only when this world's info differs from the one already playing.
        RefreshBackgroundMusic(_current.worldInfoDefinition);

        _destinationTargetName = null;
        _traveling = false;

        if (_current.worldInfoDefinition.atmosphereOverlay)
        {
            Game.Session.gameCanvas.atmosphereOverlay.color = _current.worldInfoDefinition.atmosphereOverlayColor;
        }
        else
        {
            Game.Session.gameCanvas.atmosphereOverlay.color = ColorUtils.ColorAlpha(Color.white, 0);
        }

        if (_overlayOn)
        {
            TweenUtils.KillTweener(_overlayTweener);

            // Fades back to alpha 0, with no completion callback.
            _overlayTweener = DOTween.To(() => Game.Session.gameCanvas.highOverlay.color, x => Game.Session.gameCanvas.highOverlay.color = x, ColorUtils.ColorAlpha(Game.Session.gameCanvas.highOverlay.color, 0), _fadeDuration).SetEase(Ease.Linear);
        }
        // Reset so the next trip has to request the overlay again.
        _overlayOn = false;

        if (SceneArriveEvent != null)
        {
            SceneArriveEvent();
        }
    }

    private void RefreshBackgroundMusic(WorldInfoDefinition worldInfoDef)
    {
        // The same world info keeps the current music playing across the scene change.
        if (worldInfoDef == null || worldInfoDef == _musicWorldInfo) { return; }

        // kill the current music first (there might not be any)
        KillBackgroundMusic(MUSIC_FADE_DURATION);

        // Recorded even when the world has no days, so later calls with the same definition still
        // return early.
        _musicWorldInfo = worldInfoDef;

        if (_musicWorldInfo.days.Count <= 0) { return; }

        // Day entries repeat in a cycle. With 3 entries, calendar day 4 gives index 0 and day 5
        // gives index 1.
        WorldInfoDaySubDefinition curDay = _musicWorldInfo.days[((Game.Session.Clock.CalendarDay(0, false) - 1) % _musicWorldInfo.days.Count)];
        int curDayMins = Game.Session.Clock.DayMinutesElapsed(0);

        for (int i = 0; i < curDay.times.Count; ++i)
        {
            WorldInfoTimeSubDefinition curTime = curDay.times[i];

            // check if this song is meant to be delayed
            if (_musicDelayed && curTime.delayable)
            {
                continue; // skip
            }

            float volume = GetMusicTimeVolumeByDayMins(curTime, curDayMins);

            if (volume > 0)
            {
                // Only this first start uses the window's skipSecs; tracks started later begin at
                // 0.
                _backgroundMusic.Add(curTime, Game.Session.Audio.Play(AudioCategory.MUSIC, curTime.backgroundMusic, volume * curTime.musicVolume, 1, false, false, curTime.skipSecs));
            }
        }
    }

    public void PlayDelayedBackgroundMusic()
    {
        // Does nothing unless a building set the delay on arrival.
        if (!_musicDelayed) { return; }

        if (_musicWorldInfo.days.Count > 0)
        {
            WorldInfoDaySubDefinition curDay = _musicWorldInfo.days[((Game.Session.Clock.CalendarDay(0, false) - 1) % _musicWorldInfo.days.Count)];
            int curDayMins = Game.Session.Clock.DayMinutesElapsed(0);

            for (int i = 0; i < curDay.times.Count; ++i)
            {
                WorldInfoTimeSubDefinition curTime = curDay.times[i];

                // check if this song was meant to be delayed
                if (!curTime.delayable)
                {
                    continue; // skip
                }

                float volume = GetMusicTimeVolumeByDayMins(curTime, curDayMins);

                if (volume > 0)
                {
                    _backgroundMusic.Add(curTime, Game.Session.Audio.Play(AudioCategory.MUSIC, curTime.backgroundMusic, volume * curTime.musicVolume, 1, false, false, 0));
                }
            }
        }

        // Cleared even when the world has no days, so the delay lasts for one arrival only.
        _musicDelayed = false;
    }

    private void OnMinuteTick()
    {
        if (_musicWorldInfo == null || _musicWorldInfo.days.Count <= 0) { return; }

        WorldInfoDaySubDefinition curDay = _musicWorldInfo.days[((Game.Session.Clock.CalendarDay(0, false) - 1) % _musicWorldInfo.days.Count)];
        int curDayMins = Game.Session.Clock.DayMinutesElapsed(0);

        // play new songs when there's a time change

        List<AudioClip> currentlyPlayingClips = new List<AudioClip>();

        // Clips already playing are gathered so that a window sharing a clip with an active track
        // does not start a second copy.
        foreach (AudioLink activeBG in _backgroundMusic.Values)
        {
            currentlyPlayingClips.Add(activeBG.audioClip);
        }

        for (int i = 0; i < curDay.times.Count; ++i)
        {
            WorldInfoTimeSubDefinition curTime = curDay.times[i];

            // Skips windows already playing, windows whose clip is playing, and delayable windows
            // while music is held back.
            if ((_backgroundMusic.ContainsKey(curTime)) || (currentlyPlayingClips.Contains(curTime.backgroundMusic)) || (_musicDelayed && curTime.delayable))
            {
                continue; // skip
            }

            float volume = GetMusicTimeVolumeByDayMins(curTime, curDayMins);

            if (volume > 0)
            {
                _backgroundMusic.Add(curTime, Game.Session.Audio.Play(AudioCategory.MUSIC, curTime.backgroundMusic, volume * curTime.musicVolume, 1, false, false, 0));
            }
        }

        // get rid of songs we don't want no more

        // clone the dictionary keys so we can iterate over the clone and not worry about updating the dictionary-in-play
        List<WorldInfoTimeSubDefinition> musicTimeKeys = ListUtils.DictionaryKeysToList(_backgroundMusic);

        foreach (WorldInfoTimeSubDefinition curMusicTime in musicTimeKeys)
        {
            // Each active track is checked again: it keeps playing at the newly computed volume,
            // or it is faded out and removed.
            float volume = GetMusicTimeVolumeByDayMins(curMusicTime, curDayMins);

            if (volume > 0)
            {
                _backgroundMusic[curMusicTime].VolumeTo(volume * curMusicTime.musicVolume, 0);
            }
            else
            {
                _backgroundMusic[curMusicTime].FadeOut(0);
                _backgroundMusic.Remove(curMusicTime);
            }
        }
    }

    public void KillBackgroundMusic(float fadeDuration = MUSIC_FADE_DURATION)
    {
        if (_musicWorldInfo == null) { return; }

        foreach (AudioLink music in _backgroundMusic.Values)
        {
            music.FadeOut(fadeDuration);
        }
        _backgroundMusic.Clear();
        // Clearing this lets the next RefreshBackgroundMusic restart music even for the same
        // world.
        _musicWorldInfo = null;
    }

    private float GetMusicTimeVolumeByDayMins(WorldInfoTimeSubDefinition musicTime, int dayMins)
    {
        float volume = 0.0f;
        // Full volume from start up to, but not including, end. When start is after end, the
        // window wraps past midnight; for example, start 1320 and end 360 cover both 1400 and 100.
        // Equal start and end give silence.
        if ((musicTime.musicStartMins <= musicTime.musicEndMins) && (dayMins >= musicTime.musicStartMins) && (dayMins < musicTime.musicEndMins))
        {
            volume = 1.0f;
        }
        else if (musicTime.musicStartMins > musicTime.musicEndMins)
        {
            if ((dayMins >= musicTime.musicStartMins) || (dayMins < musicTime.musicEndMins))
            {
                volume = 1.0f;
            }
        }

        // Volume rises in a straight line over the first musicFadeMins and falls over the last.
        // For example, with start 480, end 720 and fade 30, minute 490 gives 10/30 ≈ 0.33 and
        // minute 705 gives 15/30 = 0.5. If the window is shorter than two fades, the rising ramp
        // is checked first and takes priority.
        if (volume != 0.0f && musicTime.musicFadeMins > 0)
        {
            if ((dayMins >= musicTime.musicStartMins) && (dayMins - musicTime.musicStartMins < musicTime.musicFadeMins))
            {
                volume = (float)(dayMins - musicTime.musicStartMins) / musicTime.musicFadeMins;
            }
            else if ((dayMins < musicTime.musicEndMins) && (musicTime.musicEndMins - dayMins < musicTime.musicFadeMins))
            {
                volume = (float)(musicTime.musicEndMins - dayMins) / musicTime.musicFadeMins;
            }
        }

        return volume;
    }

    public string GetCurrentSceneName()
    {
        // Set when travel starts, so during a trip this is already the destination scene.
        return _destinationSceneName;
    }

    public void Destructor()
    {
        // The new delegate instances below still remove the handlers, because delegates compare
        // equal when their target and method match.
        TweenUtils.KillTweener(_overlayTweener);

        Game.Session.Clock.MinuteTickEvent -= new ClockManager.ClockDelegate(OnMinuteTick);

        Game.Session.GamePauseEvent -= new GameSession.GameSessionDelegate(OnGamePause);
        Game.Session.GameUnpauseEvent -= new GameSession.GameSessionDelegate(OnGameUnpause);
    }
}
